/*
 * Opens a three-way merge of mine, theirs and a nine-line base, with an optional result file, and
 * checks the merge blocks, conflict navigation, Accept Mine, and the conflict blocks carried on
 * mine. Open registers a licence checker that grants access, plus a Document whose CloseSilently
 * disposes the control. The closed callback records the result path it reports. The nested Licence
 * also serves the other test classes as the global checker, where Granted stays false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Devart.CodeCompare;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Xunit;

public class MergeTests : IDisposable
{
    // A test's own licence checker: it grants only where the test says so.
    internal class Licence : ILicenseChecker
    {
        public bool Granted;
        /// <summary>
        /// Both checks return Granted, which is false unless set.
        /// </summary>
        public bool CheckLicense(ProFeature feature) => Granted;
        public bool CheckLicenseUpdate() => Granted;
    }

    class Document : IFileCompareDocument
    {
        public FileCompareControl Control;
        public bool CloseSilently()
        {
            Control.Dispose();
            return true;
        }
    }

    const string Base = "1\n2\n3\n4\n5\n6\n7\n8\n9";
    readonly string folder = Path.Combine(Path.GetTempPath(), "merge-tests-" + Guid.NewGuid().ToString("N"));
    FileCompareControl control;
    /// <summary>
    /// Set by the closed callback passed to ComparedArgs in Open.
    /// </summary>
    string closedWith;

    public MergeTests()
    {
        Directory.CreateDirectory(folder);
        if (!GlobalServices.ServiceProvider.CanResolve(typeof(ILicenseChecker)))
            GlobalServices.ServiceProvider.Add(typeof(ILicenseChecker), new Licence());
    }

    public void Dispose()
    {
        control?.Dispose();
        Directory.Delete(folder, true);
    }

    ComparedFile File(string name, string text, ComparedItemType type)
    {
        string path = Path.Combine(folder, name);
        System.IO.File.WriteAllText(path, text);
        return new ComparedFile(path, name, string.Empty, type, false);
    }

    // Mine, theirs and the base in the three-pane layout; a fourth file is the result.
    FileCompareControl Open(ComparedFile mine, string theirs, string result = null)
    {
        var provider = FileCompareTests.Services();
        provider.Add(typeof(ILicenseChecker), new Licence { Granted = true });
        var document = new Document();
        provider.Add(typeof(IFileCompareDocument), document);
        // Files are ordered mine, theirs, base, then the optional result; base always holds the
        // Base text.
        var files = new[] { mine, File("theirs.txt", theirs, ComparedItemType.TheirFile), File("base.txt", Base, ComparedItemType.BaseFile) };
        if (result != null)
            files = files.Concat(new[] { File("result.txt", result, ComparedItemType.ResultFile) }).ToArray();
        var args = new ComparedArgs((s, e) => closedWith = e.ResultFilePath, string.Empty, ComparisonLayout.ThreeWay, files);
        control = document.Control = new FileCompareControl(provider, args);
        return control;
    }

    [Fact]
    public void ThreeFilesInGiveConflictsAndOneSidedChangesAndAcceptMineWritesTheResult()
    {
        // Mine changes 2, theirs adds a line after 3, both change 6 the same way and 8 differently.
        const string mine = "1\nM2\n3\n4\n5\nS6\n7\nM8\n9", theirs = "1\n2\n3\nT\n4\n5\nS6\n7\nT8\n9";
        Open(File("mine.txt", mine, ComparedItemType.MyFile), theirs, Base);

        Assert.Equal(3, control.UnitsContainer.VisibleCount);
        // Scopes print as mine, base, theirs. Theirs' insertion after 3 shifts its later ranges
        // down by one, so the conflict on 8 is [8, 9) in theirs.
        Assert.Equal("MineOnly[1, 2)[1, 2)[1, 2) TheirsOnly[3, 3)[3, 3)[3, 4) BothSame[5, 6)[5, 6)[6, 7) Conflict[7, 8)[7, 8)[8, 9)",
            string.Join(" ", control.MergeBlocks.Select(b => b.Kind + b.MineScope.ToString() + b.BaseScope.ToString() + b.TheirsScope.ToString())));
        Assert.True(control.ActionService.ExecuteAction<NavigateToNextConflictAction>());
        Assert.Equal(7, control.UnitsContainer[UnitIndex.Left].Editor.Selection.Y);
        Assert.False(control.ActionService.GetAction<NavigateToNextConflictAction>().Enabled);

        Assert.True(control.ActionService.ExecuteAction<AcceptMineAction>());

        Assert.Equal(mine, System.IO.File.ReadAllText(Path.Combine(folder, "result.txt")));
        Assert.Equal(Path.Combine(folder, "mine.txt"), closedWith);
        // Accept Mine closes the document, which already disposed the control, so the field is
        // cleared to keep Dispose from disposing it again.
        control = null;
    }

    [Fact]
    public void ConflictBlocksMarkTheChangesInsideAndKeepTheirIdsAcrossEdits()
    {
        ComparedFile mine = File("mine.txt", "1\n2\nM3\n4\n5\n6\nM7\n8\n9", ComparedItemType.MyFile);
        mine.ConflictBlocks.Add(new ConflictBlock(7, 2, 2, 42));
        Open(mine, Base);
        var unit = (FileCompareUnit)control.UnitsContainer[UnitIndex.Left];
        // Of mine's changes against the base, the one inside the conflict block is a conflict.
        Assert.Equal(new[] { true, false }, unit.RightResultsContainer.Blocks.Select(b => b.Result.IsConflict));

        unit.Editor.ReplaceText(Point.Empty, Point.Empty, "0a\n0b\n");
        unit.Editor.ReplaceText(new Point(0, 5), new Point(0, 5), "inside\n");

        ConflictBlock block = Assert.Single(unit.ExtractConflictBlocks(false));
        Assert.Equal(7, block.Id);
        Assert.Equal(4, block.StartLine);
        Assert.Equal(3, block.LineCount);
        Assert.Equal(42, block.Hash);
    }
}
