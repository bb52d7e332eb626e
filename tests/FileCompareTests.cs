/*
 * Drives FileCompareControl end to end on two files written to a per-instance temp folder. The
 * control is built from a provider holding the services a file comparison resolves, and the tests
 * read its left and right units and run merge actions through its ActionService. Each test keeps
 * its control in one field, which Dispose releases before deleting the folder. SelectDifference
 * makes a unit active and selects the lines of one difference; the merge actions then act on that
 * block.
 */
using System;
using System.IO;
using System.Linq;
using Devart.CodeCompare;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Xunit;

public class FileCompareTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "fc-tests-" + Guid.NewGuid().ToString("N"));
    FileCompareControl control;

    public FileCompareTests()
    {
        Directory.CreateDirectory(folder);
        // The global provider is shared across tests, so a licence checker is added only when none
        // can be resolved yet.
        if (!GlobalServices.ServiceProvider.CanResolve(typeof(ILicenseChecker)))
            GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), new MergeTests.Licence());
    }

    public void Dispose()
    {
        control?.Dispose();
        Directory.Delete(folder, true);
    }

    // The services a file comparison asks its container for, as the app's module registers them.
    internal static IocServiceProvider Services()
    {
        // Chained to the global provider, where the constructor registers the licence checker.
        var provider = new IocServiceProvider(GlobalServices.ServiceProvider);
        provider.Add(typeof(IComparableHostFactory), typeof(ComparableHostFactory));
        provider.Add(typeof(IFileObserver), typeof(StudioFileObserver));
        provider.Add(typeof(ILanguageObtainService), typeof(LanguageParserResolver));
        provider.Add(typeof(IStudioFilesHelper), typeof(StudioFilesHelper));
        return provider;
    }

    FileCompareControl Open(string left, string right)
    {
        string a = Path.Combine(folder, "a.txt"), b = Path.Combine(folder, "b.txt");
        // A null left text leaves a.txt unwritten, so the left side points at a missing file.
        if (left != null)
            File.WriteAllText(a, left);
        File.WriteAllText(b, right);
        var provider = Services();
        var args = new ComparedArgs(null, string.Empty, ComparisonLayout.Auto, new[]
        {
            new ComparedFile { File = a },
            new ComparedFile { File = b },
        });
        control = new FileCompareControl(provider, args);
        return control;
    }

    CompareUnit Left => control.UnitsContainer[UnitIndex.Left];
    CompareUnit Right => control.UnitsContainer[UnitIndex.Right];

    string[] Lines(CompareUnit unit) => Enumerable.Range(0, unit.Editor.LinesCount).Select(unit.Editor.GetLine).ToArray();

    void SelectDifference(CompareUnit unit, int index)
    {
        control.ActiveUnit = unit;
        // Each difference is a pair indexed [0] for the given unit and [1] for its counterpart;
        // only the unit's own side is selected.
        var pair = control.GetDifferences(unit, control.GetCounterpart(unit))[index];
        unit.Editor.SelectLines(pair[0].Scope.StartLine, pair[0].Scope.LineCount);
    }

    [Fact]
    public void TwoFilesInGiveTheChangedBlocks()
    {
        Open("one\ntwo\nthree\nfour\nfive", "one\nTWO\nthree\nfour\nfour and a half\nfive");

        var differences = control.GetDifferences(Left, Right);
        Assert.Equal(2, differences.Count);
        Assert.Equal(1, differences[0][0].Scope.StartLine);
        Assert.Equal(1, differences[0][1].Scope.LineCount);
        // The added line: nothing on the left, one line on the right.
        Assert.Equal(0, differences[1][0].Scope.LineCount);
        Assert.Equal(4, differences[1][1].Scope.StartLine);
        Assert.Equal(1, differences[1][1].Scope.LineCount);
    }

    [Fact]
    public void ReplaceToRightCopiesTheBlockAndSaveWritesIt()
    {
        Open("a\nb\nc", "a\nX\nc");
        SelectDifference(Left, 0);

        Assert.True(control.ActionService.ExecuteAction<MergeReplaceToRightAction>());

        Assert.Equal(new[] { "a", "b", "c" }, Lines(Right));
        Assert.Empty(control.GetDifferences(Left, Right));
        // Save(false) writes the edited right text back to b.txt, as the file read that follows
        // shows.
        Assert.True(((ISavableEditor)Right.Editor).Save(false));
        Assert.Equal("a\nb\nc", File.ReadAllText(Path.Combine(folder, "b.txt")));
    }

    [Fact]
    public void InsertBeforeAndAfterKeepTheTargetBlock()
    {
        Open("a\nb\nc", "a\nX\nc");
        SelectDifference(Left, 0);
        Assert.True(control.ActionService.ExecuteAction<MergeInsertBeforeToRightAction>());
        // Insert-before places the left block above the right block and keeps X; below,
        // insert-after from the right places X under b on the left.
        Assert.Equal(new[] { "a", "b", "X", "c" }, Lines(Right));

        Open("a\nb\nc", "a\nX\nc");
        SelectDifference(Right, 0);
        Assert.True(control.ActionService.ExecuteAction<MergeInsertAfterToLeftAction>());
        Assert.Equal(new[] { "a", "b", "X", "c" }, Lines(Left));
    }

    [Fact]
    public void RemoveBlockDeletesTheActivePanesLinesUpToTheEnd()
    {
        Open("a\nb", "a\nb\nc\nd");
        SelectDifference(Right, 0);

        Assert.True(control.ActionService.ExecuteAction<MergeRemoveCurrentBlockAction>());

        // The right side runs past the left's end, so removing the block drops c and d; afterwards
        // no block remains and the action is disabled.
        Assert.Equal(new[] { "a", "b" }, Lines(Right));
        Assert.False(control.ActionService.GetAction<MergeRemoveCurrentBlockAction>().Enabled);
    }

    [Fact]
    public void MissingFileShowsAnEmptyPaneWithTheFileNotFoundWarning()
    {
        Open(null, "a\nb");

        var warnings = ((IWarningProvider)Left.Editor).GetWarnings();
        Assert.Contains(warnings, w => w is FileNotFoundWarning);
        // The missing file loads as empty text, and its whole absence counts as a single
        // difference.
        Assert.Equal(0, Left.Editor.TextLength);
        Assert.Single(control.GetDifferences(Left, Right));
    }

    [Fact]
    public void CommentsAreIgnoredOnceTheChosenLanguageLexerKnowsThem()
    {
        Open("int a = 1; // one\n", "int a = 1; // uno\n");
        control.Options.IgnoreComments = true;
        // Plain text has no comments.
        Assert.Single(control.GetDifferences(Left, Right));

        // Choosing C# switches the lexer, after which the differing '// one' and '// uno' comments
        // are ignored and no difference remains.
        new Devart.CodeCompare.Studio.ChooseLanguageAction(control).Execute(LanguageCatalog.GetLanguageName(Devart.Shell.LanguageTypes.CSharp));

        Assert.Empty(control.GetDifferences(Left, Right));
    }
}
