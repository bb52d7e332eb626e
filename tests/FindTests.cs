/*
 * Runs a folder comparison inside the shell and checks that the view's search target finds and
 * selects matching rows. Find matches names without regard to case by default, and Find Next wraps
 * back to the first match. FindAll with MatchCase returns only the exact-case match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Xunit;

public class FindTests
{
    [Fact]
    public void FindInAFolderComparisonSelectsTheMatchingRowsInTurn()
    {
        string root = Path.Combine(Path.GetTempPath(), "find-tests-" + Guid.NewGuid().ToString("N"));
        string left = Directory.CreateDirectory(Path.Combine(root, "left")).FullName;
        string right = Directory.CreateDirectory(Path.Combine(root, "right")).FullName;
        File.WriteAllText(Path.Combine(left, "a.txt"), "a");
        File.WriteAllText(Path.Combine(left, "Match1.txt"), "m");
        File.WriteAllText(Path.Combine(right, "match2.txt"), "m");
        try
        {
            StartTests.RunInShell(shell =>
            {
                Assert.True(GlobalServices.ServiceProvider.Resolve<IFolderCompareService>().Compare(null, left, right, left, right));
                Control view = ServiceManager.Documents.ActiveDocument.Window.ActiveView.Control;
                var control = (FolderCompareControl)view.Controls[0];
                // Comparison finishes asynchronously, so messages are pumped until the control is
                // idle and has a result; after twenty seconds the loop stops waiting and the
                // asserts run anyway.
                for (DateTime end = DateTime.Now.AddSeconds(20); (control.IsBusy || control.CompareResult == null) && DateTime.Now < end; )
                    Application.DoEvents();
                ITextSearchProvider target = ((ISearchable)view).SearchTarget;

                // Names match without case unless MatchCase is asked; Find Next wraps to the first.
                Assert.True(target.Find("match", TextSearchOptions.None, null));
                Assert.Equal("Match1.txt", control.SelectedNode.SourceNode.Name);
                Assert.True(target.FindNext());
                // match2.txt exists only on the right, so its name is read from TargetNode.
                Assert.Equal("match2.txt", control.SelectedNode.TargetNode.Name);
                Assert.True(target.FindNext());
                Assert.Equal("Match1.txt", control.SelectedNode.SourceNode.Name);
                var results = new List<ISearchResult>();
                // With MatchCase, only 'match2.txt' contains lowercase 'match', so a single result
                // comes back.
                Assert.True(target.FindAll("match", TextSearchOptions.MatchCase, null, results));
                Assert.Single(results);
            });
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
