/*
 * Builds a two-file comparison whose hosts come from a wrapping factory, so the test can hand the
 * right host a recording renderer and inspect the blocks drawn through it. RenderingHost forwards
 * editor access, parenting and disposal to an ordinary host, and raises its Render event with the
 * renderer it is given. Recorder keeps the top, bottom and state of each DrawBlock call. The two
 * files differ in one changed line and in one line present only on the right.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Devart.CodeCompare;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

// A pane whose host hands a renderer (as Visual Studio's editor host does) gets its differences drawn through it.
public class DiffRendererTests
{
    class RenderingHost : IComparableHost, IDiffRendererSupport
    {
        public IComparableHost Inner;
        public event RenderEventHandler Render;
        public ITextEditorEx GetEditor() => Inner.GetEditor();
        public void SetParent(IServiceProvider serviceProvider, Control parent) => Inner.SetParent(serviceProvider, parent);
        public void Dispose() => Inner.Dispose();
        /// <summary>
        /// Render is raised directly, so a subscriber must already be attached, as the compare
        /// control is expected to do while building the pane.
        /// </summary>
        public void Draw(IDiffEditorRenderer renderer) => Render(this, new RenderEventArgs(renderer));
    }

    class HostFactory : IComparableHostFactory
    {
        public readonly List<RenderingHost> Hosts = new List<RenderingHost>();
        public IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit unit)
        {
            // Hosts are recorded in creation order, and the test takes index 1 as the right-hand
            // pane.
            var host = new RenderingHost { Inner = new ComparableHostFactory().CreateHost(serviceProvider, unit) };
            Hosts.Add(host);
            return host;
        }
    }

    class Recorder : IDiffEditorRenderer
    {
        public readonly List<Tuple<int, int, ComparisonState>> Blocks = new List<Tuple<int, int, ComparisonState>>();
        public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
            => Blocks.Add(Tuple.Create(y1, y2, state));
    }

    [Fact]
    public void HostRendererDrawsTheChangedAndTheOneSidedBlocks()
    {
        // The global provider is shared across tests, so a licence checker is added only when none
        // can be resolved yet.
        if (!GlobalServices.ServiceProvider.CanResolve(typeof(ILicenseChecker)))
            GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), new MergeTests.Licence());
        string folder = Path.Combine(Path.GetTempPath(), "dr-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string a = Path.Combine(folder, "a.txt"), b = Path.Combine(folder, "b.txt");
        File.WriteAllText(a, "one\ntwo\nthree");
        File.WriteAllText(b, "one\nTWO\nthree\nfour");
        var factory = new HostFactory();
        var provider = FileCompareTests.Services();
        provider.Add(typeof(IComparableHostFactory), factory);
        var control = new FileCompareControl(provider, new ComparedArgs(null, string.Empty, ComparisonLayout.Auto,
            new[] { new ComparedFile { File = a }, new ComparedFile { File = b } }));
        try
        {
            var right = new Recorder();
            factory.Hosts[1].Draw(right);
            ITextEditorEx editor = control.UnitsContainer[UnitIndex.Right].Editor;
            Assert.Equal(2, right.Blocks.Count);
            Assert.Equal(Tuple.Create(editor.GetLineTop(1), editor.GetLineTop(2)), Tuple.Create(right.Blocks[0].Item1, right.Blocks[0].Item2));
            Assert.True(right.Blocks[0].Item2 > right.Blocks[0].Item1);
            // "four" is only on the right.
            Assert.Equal(ComparisonState.RightOnly, right.Blocks[1].Item3);
            Assert.Equal(editor.GetLineTop(3), right.Blocks[1].Item1);
        }
        finally
        {
            control.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
