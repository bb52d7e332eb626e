/*
 * Tests of the file comparison control: structure comparison of C# members, a linker run on large
 * classes with nothing alike, the navigator tree, collapsing unchanged regions, and showing the
 * base file of a merge with and without a licence. Each test writes its files into a private temp
 * folder through File and opens them with Open, which keeps the control in a field. The
 * constructor puts a granting global licence checker in place, and Dispose pumps pending messages,
 * disposes the control, restores the earlier checker and deletes the folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;
using Devart.Shell.TextCompare;
using Devart.Shell.TextEditor;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor and Dispose run around every test,
/// and each test gets its own folder.
/// </summary>
public class StructureTests : IDisposable
{
    // One() changes and moves below Two(); OnlyLeft() and OnlyRight() are on one side each.
    const string Left = "class A\n{\n    void One()\n    {\n        int x = 1;\n    }\n\n    void Two()\n    {\n        Go(2);\n        Go(3);\n    }\n\n    void OnlyLeft()\n    {\n    }\n}";
    const string Right = "class A\n{\n    void Two()\n    {\n        Go(2);\n        Go(3);\n    }\n\n    void One()\n    {\n        int x = 5;\n    }\n\n    void OnlyRight()\n    {\n    }\n}";
    readonly string folder = Path.Combine(Path.GetTempPath(), "structure-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The checker registered before this test, put back by Dispose.
    /// </summary>
    readonly ILicenseChecker previous;
    /// <summary>
    /// Set by Open or by the unlicensed test, and null if a test opens nothing, hence the null
    /// check in Dispose.
    /// </summary>
    FileCompareControl control;

    // Behind the check for these tests only: the global checker grants until Dispose puts back the
    // previous one (the shared options are made first, so they keep the previous checker).
    public StructureTests()
    {
        Directory.CreateDirectory(folder);
        // So that previous always resolves, a MergeTests.Licence made without Granted is
        // registered when there is no checker yet.
        if (!GlobalServices.ServiceProvider.CanResolve(typeof(ILicenseChecker)))
            GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), new MergeTests.Licence());
        previous = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
        GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
        GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), new MergeTests.Licence { Granted = true });
    }

    public void Dispose()
    {
        // done is always false, so this runs all 8 rounds, about 200 ms of sleep, letting queued
        // background work reach the window before it goes.
        Pump(() => false, 8);
        control?.Dispose();
        GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), previous);
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Writes the text to the test's folder and wraps it as a compared file of the given type, a
    /// plain File unless a merge role is passed.
    /// </summary>
    ComparedFile File(string name, string text, ComparedItemType type = ComparedItemType.File)
    {
        string path = Path.Combine(folder, name);
        System.IO.File.WriteAllText(path, text);
        return new ComparedFile(path, name, string.Empty, type, false);
    }

    /// <summary>
    /// Reading Handle creates the control's window, which the navigator needs in order to show its
    /// tree.
    /// </summary>
    FileCompareControl Open(params ComparedFile[] files)
    {
        var provider = FileCompareTests.Services();
        control = new FileCompareControl(provider, new ComparedArgs(null, string.Empty, ComparisonLayout.ThreeWay, files));
        Assert.NotEqual(IntPtr.Zero, control.Handle);
        return control;
    }

    // The navigator's tree is built on a thread of its own and shown through the control's window.
    static void Pump(Func<bool> done, int times = 40)
    {
        // Stops as soon as done returns true or after the set number of rounds. The default 40
        // gives about one second, and a caller that times out simply finds its condition still
        // false.
        for (int i = 0; i < times && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(25);
        }
    }

    CompareUnit LeftUnit => control.UnitsContainer[UnitIndex.Left];
    CompareUnit RightUnit => control.UnitsContainer[UnitIndex.Right];

    /// <summary>
    /// The root's single child is class A. Single throws unless exactly one member's name starts
    /// with the given text, and "One" does not match "OnlyLeft".
    /// </summary>
    static CodeElement Member(CodeElement root, string name) => root.Children.Single().Children.Single(e => e.Description.DisplayName.StartsWith(name));

    [Fact]
    public void PickingCSharpComparesByStructureAndLinksTheChangedAndMovedMembers()
    {
        Open(File("a.cs", Left), File("b.cs", Right));
        new ChooseLanguageAction(control).Execute(LanguageCatalog.GetLanguageName(LanguageTypes.CSharp));
        Assert.True(control.ActionService.ExecuteAction<StructureComparisonAction>());

        // After the structure action, the current result for the two units is a structure result,
        // so this cast holds.
        var result = (FileCompareControl.StructureCompareResult)control.ComparerManager.GetCurrentCompareCompletedResult(LeftUnit, RightUnit);
        CodeElement one = Member(result.GetSourceElement(), "One"), two = Member(result.GetSourceElement(), "Two");
        Assert.Same(Member(result.GetTargetElement(), "One"), result.GetElementMap().GetMappedElement(one, true));
        Assert.Equal(ComparisonState.Modified, one.ComparisonState);
        Assert.True(one.IsMoved);
        Assert.Equal(ComparisonState.Identical, two.ComparisonState);
        // OnlyLeft has no counterpart on the right, so the map gives null.
        Assert.Null(result.GetElementMap().GetMappedElement(Member(result.GetSourceElement(), "OnlyLeft"), true));
        // The moved member is marked in both panes and joined with where it went.
        ComparedBlock[] moved = Assert.Single(control.GetMovedBlocks(LeftUnit, RightUnit));
        Assert.Equal(2, moved[0].Scope.StartLine);
        Assert.Equal(8, moved[1].Scope.StartLine);
    }

    [Fact]
    public void LinkingClassesLargerThanTheWindowWithNoMemberAlikeEnds()
    {
        // More members a side than the linker's window (the default quality gives 150), and none
        // alike, so no window yields a match.
        string fields = string.Concat(Enumerable.Range(0, 160).Select(i => "    int f" + i + ";\n"));
        string methods = string.Concat(Enumerable.Range(0, 160).Select(i => "    void M" + i + "() { }\n"));
        Open(File("a.cs", "class A\n{\n" + fields + "}"), File("b.cs", "class A\n{\n" + methods + "}"));
        CodeElement left = new CSharpStructureParser(LeftUnit.Editor.Text, control, (FileCompareUnit)LeftUnit).GetCodeTree();
        CodeElement right = new CSharpStructureParser(RightUnit.Editor.Text, control, (FileCompareUnit)RightUnit).GetCodeTree();

        // A background thread keeps a hanging Link from holding the process open. Join returns
        // false after 20 seconds, so the test fails instead of hanging.
        var link = new Thread(() => new ElementLinker(150).Link(left, right)) { IsBackground = true };
        link.Start();
        Assert.True(link.Join(TimeSpan.FromSeconds(20)));
    }

    [Fact]
    public void TheNavigatorTreeOfTheFirstComparisonShowsLeftOnlyAndRightOnlyMembers()
    {
        var options = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
        // The option is on only while Open runs, so the first comparison is done by structure.
        // finally restores the saved value even if Open throws.
        bool structure = options.EnableStructureComparison;
        options.EnableStructureComparison = true;
        try
        {
            string cs = LanguageCatalog.GetDefaultExtension(LanguageCatalog.GetLanguageName(LanguageTypes.CSharp));
            ComparedFile left = File("a.cs", Left), right = File("b.cs", Right);
            // Setting the C# extension makes the control compare as C# without running
            // ChooseLanguageAction.
            left.LanguageExt = right.LanguageExt = cs;
            Open(left, right);
        }
        finally
        {
            options.EnableStructureComparison = structure;
        }

        var tree = control.StructureNavigator.Control.Controls.OfType<SNTreeListView>().Single();
        Pump(() => tree.Nodes.Count > 0);
        // The tree's single root is class A, and each child is keyed by its text up to '(', so
        // "One()" becomes "One".
        var members = tree.Nodes.Single().Nodes.Select(n => (NavigateItem)n.Tag).ToDictionary(item => item.Text.Substring(0, item.Text.IndexOf('(')));
        Assert.Equal(ComparisonState.LeftOnly, members["OnlyLeft"].State);
        Assert.Equal(ComparisonState.RightOnly, members["OnlyRight"].State);
        Assert.True(members["One"].IsMoved);
    }

    [Fact]
    public void CollapsingHidesTheUnchangedRegionsAndExpandingShowsThemAgain()
    {
        string same = string.Join("\n", Enumerable.Range(1, 10));
        Open(File("a.txt", same + "\nleft\n" + same), File("b.txt", same + "\nright\n" + same));
        var toggle = control.ActionService.GetAction<ToggleUnchangedRegionsAction>();
        var editor = ((PaneTextEditor)LeftUnit.Editor).EditControl;

        Assert.True(toggle.Execute());

        Assert.True(toggle.Latched);
        Assert.Equal(new[] { new BlockScope(0, 10), new BlockScope(11, 21) }, editor.HiddenRanges);
        // Collapsed, the ten hidden lines take up the height of a single line.
        Assert.Equal(editor.LineHeight, LeftUnit.Editor.GetLineTop(10) - LeftUnit.Editor.GetLineTop(0));

        Assert.True(toggle.Execute());

        Assert.Empty(editor.HiddenRanges);
        Assert.Equal(10 * editor.LineHeight, LeftUnit.Editor.GetLineTop(10) - LeftUnit.Editor.GetLineTop(0));
    }

    [Fact]
    public void ShowBaseInAMergeShowsTheBaseFile()
    {
        Open(File("mine.txt", "1\nM", ComparedItemType.MyFile), File("theirs.txt", "1\nT", ComparedItemType.TheirFile),
            File("base.txt", "1\nB", ComparedItemType.BaseFile), File("result.txt", "1\nR", ComparedItemType.ResultFile));

        Assert.True(control.ActionService.ExecuteAction<ShowBaseFileAction>());

        // The base file is placed in the fourth unit.
        var shown = (FileCompareUnit)control.UnitsContainer[UnitIndex.Forth];
        Assert.Contains(shown, control.UnitsContainer.VisibleUnits);
        Assert.Equal(ComparedItemType.BaseFile, shown.ComparedFile.Type);
        // The editor may hold CRLF line ends, so they are made LF before comparing.
        Assert.Equal("1\nB", shown.Editor.Text.Replace("\r\n", "\n"));
    }

    [Fact]
    public void ShowBaseWithoutTheLicenceKeepsTwoPanesAndASecondClickBringsThemBack()
    {
        // Unlicensed, as the app is: the test's own checker refuses, and so do the view modes.
        CancelEventHandler refuse = (sender, e) => e.Cancel = true;
        // The event is static, so it is removed in finally to keep it from reaching other tests.
        ViewModeAction.ViewModeChanger += refuse;
        try
        {
            var provider = FileCompareTests.Services();
            // A refusing checker is registered in the control's own provider, next to the granting
            // global one.
            provider.Add(typeof(ILicenseChecker), new MergeTests.Licence());
            control = new FileCompareControl(provider, new ComparedArgs(null, string.Empty, ComparisonLayout.ThreeWay,
                File("mine.txt", "1\nM", ComparedItemType.MyFile), File("theirs.txt", "1\nT", ComparedItemType.TheirFile),
                File("base.txt", "1\nB", ComparedItemType.BaseFile), File("result.txt", "1\nR", ComparedItemType.ResultFile)));
            var before = control.UnitsContainer.VisibleUnits.ToList();

            Assert.True(control.ActionService.ExecuteAction<ShowBaseFileAction>());
            // The action reports success, but only two panes stay visible.
            Assert.Equal(2, control.UnitsContainer.VisibleCount);

            Assert.True(control.ActionService.ExecuteAction<ShowBaseFileAction>());
            // The same units come back, in the same order.
            Assert.Equal(before, control.UnitsContainer.VisibleUnits);
        }
        finally
        {
            ViewModeAction.ViewModeChanger -= refuse;
        }
    }
}
