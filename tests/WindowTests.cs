using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Studio;
using Xunit;

public class WindowTests
{
    internal class Doc : Document
    {
        public Doc(string name) : base(null, null, name) { }
    }

    // Closing the selected tab selects its left neighbour (the right one for the first tab) before
    // the tab goes, and that window becomes the active one.
    [Fact]
    public void ClosingTheSelectedTabActivatesItsNeighbour()
    {
        using (var form = new Form())
        {
            var tabs = new TabControl();
            form.Controls.Add(tabs);
            form.Show();
            var windows = new WindowService(form, tabs);
            DocumentWindow first = windows.CreateWindow(new Doc("1")), second = windows.CreateWindow(new Doc("2")), third = windows.CreateWindow(new Doc("3"));
            second.Activate();
            windows.RemoveWindow(second);
            Assert.Same(first, windows.ActiveWindow);
            windows.RemoveWindow(first);
            Assert.Same(third, windows.ActiveWindow);
            windows.RemoveWindow(third);
            Assert.Null(windows.ActiveWindow);
            Assert.Equal(0, tabs.TabCount);
        }
    }
}
