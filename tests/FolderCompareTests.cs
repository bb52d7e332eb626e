/*
 * Compares two temp folders, left and right, with FolderComparisonEngine run on the calling
 * thread. The tests check the state given to each file and folder, the text content rules, the
 * masks, the ordering, and copy and delete through the controller. FolderCompareOptions comes from
 * the global options storage, so tests that change it rely on Dispose to set back the values the
 * other tests assume. Write stamps each file with one fixed time unless told otherwise, so files
 * are not told apart by date alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Xunit;

public class FolderCompareTests : IDisposable
{
	private readonly string root = Path.Combine(Path.GetTempPath(), "fc-tests-" + Guid.NewGuid().ToString("N"));
	private readonly string left;
	private readonly string right;
	/// <summary>
	/// Shared with every other user of the options storage; each setting this class changes is set
	/// back in Dispose.
	/// </summary>
	private readonly FolderCompareOptions options = GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>();

	public FolderCompareTests()
	{
		left = Directory.CreateDirectory(Path.Combine(root, "left")).FullName;
		right = Directory.CreateDirectory(Path.Combine(root, "right")).FullName;
	}

	public void Dispose()
	{
		options.CompareContentIfSizesAndDatesEqual = true;
		options.CompareContentRulesBasedIgnoreCase = false;
		options.CompareContentRulesBasedIgnoreSpaces = false;
		options.CompareContentRulesBasedIgnoreLineBreaks = false;
		Directory.Delete(root, true);
	}

	private static void Write(string folder, string name, string text, DateTime? time = null)
	{
		string path = Path.Combine(folder, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
		// A common timestamp keeps files that are otherwise alike from differing by date.
		File.SetLastWriteTime(path, time ?? new DateTime(2020, 1, 1, 12, 0, 0));
	}

	private static FolderCompareControl CreateControl(string source, string target)
	{
		IocServiceProvider provider = new IocServiceProvider();
		provider.AddService(typeof(IActionService), new ActionService(provider));
		// Only an action service is registered, and each side's ComparedFolder is given the same
		// path twice.
		return new FolderCompareControl(provider, new ComparedArgs(null, new ComparedFolder(source, source), new ComparedFolder(target, target)));
	}

	/// <summary>Runs the comparison engine the control works with, on this thread.</summary>
	private FolderComparerResult Compare(FolderCompareControl control)
	{
		FolderComparisonEngine engine = new FolderComparisonEngine(control,
			DiffLogProviders.CreateTreeProvider(left), DiffLogProviders.CreateTreeProvider(right),
			DiffLogProviders.CreateFileSystemOperations(left), DiffLogProviders.CreateFileSystemOperations(right));
		FolderComparerResult result = null;
		// The handler stores the completed root; asserting it is non-null right after
		// StartComparison checks that the comparison finished on this thread.
		engine.AddCompareCompletedHandler((sender, e) => result = e.Root);
		engine.StartComparison();
		Assert.NotNull(result);
		return result;
	}

	private static FolderComparerResult Find(FolderComparerResult parent, string name)
	{
		foreach (FolderComparerResult child in parent)
		{
			// A result present on one side only has a null node on the other, so the name comes
			// from whichever node exists.
			CompareNode node = child.SourceNode ?? child.TargetNode;
			if (node.Name == name)
				return child;
		}
		return null;
	}

	private FolderComparerResult CompareFile(string name)
	{
		// Each call builds a new control and runs a fresh comparison, so option changes made
		// between calls take effect.
		using (FolderCompareControl control = CreateControl(left, right))
			return Find(Compare(control), name);
	}

	[Fact]
	public void ComparingTwoFoldersMarksEachFile()
	{
		Write(left, "same.txt", "one");
		Write(right, "same.txt", "one");
		Write(left, "changed.txt", "old");
		Write(right, "changed.txt", "new text");
		Write(left, "sub/left.txt", "l");
		Write(right, "right.txt", "r");

		using (FolderCompareControl control = CreateControl(left, right))
		{
			FolderComparerResult result = Compare(control);
			Assert.Equal(ComparisonState.Identical, Find(result, "same.txt").State);
			Assert.Equal(ComparisonState.Modified, Find(result, "changed.txt").State);
			Assert.Equal(ComparisonState.OnlyInTarget, Find(result, "right.txt").State);
			FolderComparerResult sub = Find(result, "sub");
			Assert.Equal(ComparisonState.OnlyInSource, sub.State);
			Assert.Equal(ComparisonState.OnlyInSource, Find(sub, "left.txt").State);
			// The root reports Modified because its children are not all identical.
			Assert.Equal(ComparisonState.Modified, result.State);
		}
	}

	[Fact]
	public void TextContentRulesIgnoreCaseSpacesAndBlankLines()
	{
		Write(left, "a.txt", "Hello  World\r\n\r\nend");
		Write(right, "a.txt", "hello world\nend", new DateTime(2021, 1, 1));
		Assert.Equal(ComparisonState.Modified, CompareFile("a.txt").State);

		options.CompareContentRulesBasedIgnoreCase = true;
		options.CompareContentRulesBasedIgnoreSpaces = true;
		// Ignoring case and spaces is not enough here; the blank line keeps the files different
		// until line breaks are ignored too.
		Assert.Equal(ComparisonState.Modified, CompareFile("a.txt").State);
		options.CompareContentRulesBasedIgnoreLineBreaks = true;
		Assert.Equal(ComparisonState.Identical, CompareFile("a.txt").State);
	}

	[Fact]
	public void EqualSizeAndDateSkipContentUnlessAsked()
	{
		Write(left, "a.txt", "abc");
		Write(right, "a.txt", "xyz");
		// One second apart counts as the same date.
		File.SetLastWriteTime(Path.Combine(right, "a.txt"), new DateTime(2020, 1, 1, 12, 0, 1));
		// Size matches and dates one second apart count as equal, yet content is still compared by
		// default and the files differ; with that option off, they are reported Identical.
		Assert.Equal(ComparisonState.Modified, CompareFile("a.txt").State);
		options.CompareContentIfSizesAndDatesEqual = false;
		Assert.Equal(ComparisonState.Identical, CompareFile("a.txt").State);
	}

	[Fact]
	public void MasksFilterFilesAndFolders()
	{
		Write(left, "keep.cs", "x");
		Write(left, "skip.txt", "x");
		Write(left, "keep.Designer.cs", "x");
		Write(left, "obj/inner.cs", "x");
		Write(left, "src/inner.cs", "x");
		FolderCompareOptions filter = new FolderCompareOptions();
		filter.IncludeFileFilter = "*.cs";
		filter.ExcludeFileFilter = "*.Designer.cs";
		filter.ExcludeFolderFilter = "obj;bin";

		IFolderNode tree = (IFolderNode)DiffLogProviders.CreateTreeProvider(left).PrepareTree(filter);
		List<string> names = new List<string>();
		foreach (CompareNode node in tree.Children)
			names.Add(node.Name);
		// skip.txt fails the include mask, keep.Designer.cs fails the exclude mask, and obj fails
		// the folder mask; the folder src is listed before the file.
		Assert.Equal(new[] { "src", "keep.cs" }, names.ToArray());
	}

	[Fact]
	public void PairsByNameIgnoringCasePairsFirstThenLogicalOrder()
	{
		Write(left, "file10.txt", "x");
		Write(left, "file2.txt", "x");
		Write(left, "README.md", "x");
		Write(right, "readme.MD", "x");
		Directory.CreateDirectory(Path.Combine(left, "zdir"));
		Directory.CreateDirectory(Path.Combine(right, "zdir"));
		using (FolderCompareControl control = CreateControl(left, right))
		{
			List<string> names = new List<string>();
			foreach (FolderComparerResult child in Compare(control))
				names.Add((child.SourceNode ?? child.TargetNode).Name + ":" + child.State);
			// README.md and readme.MD pair despite their case. Folders come first, then paired
			// entries, then the rest in logical order, where file2 precedes file10.
			Assert.Equal(new[] { "zdir:Identical", "README.md:Identical", "file2.txt:OnlyInSource", "file10.txt:OnlyInSource" }, names.ToArray());
		}
	}

	[Fact]
	public void CopyToRightAndDeleteGoThroughTheFileSystem()
	{
		Write(left, "new.txt", "content");
		Write(right, "old.txt", "gone");
		// Deleted files are expected under this data folder's Trash, so it is pointed into the
		// temp root.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
		using (FolderCompareControl control = CreateControl(left, right))
		{
			FolderComparerResult result = Compare(control);
			List<ComparisonResultView> copy = new List<ComparisonResultView> { new ComparisonResultView(Find(result, "new.txt"), true) };
			Assert.True(control.Controller.Merge(copy, true));
			Assert.Equal("content", File.ReadAllText(Path.Combine(right, "new.txt")));
			// Merge copies new.txt into the right folder, and a fresh comparison then finds the
			// two copies Identical.
			Assert.Equal(ComparisonState.Identical, Find(Compare(control), "new.txt").State);

			List<ComparisonResultView> delete = new List<ComparisonResultView> { new ComparisonResultView(Find(result, "old.txt"), false) };
			Assert.True(control.Controller.DeleteNodes(delete, false));
			Assert.False(File.Exists(Path.Combine(right, "old.txt")));
			// DeleteNodes moves the file into Trash/files under the data folder rather than
			// removing it outright.
			Assert.True(File.Exists(Path.Combine(root, "data/Trash/files/old.txt")));
			Assert.Null(Find(Compare(control), "old.txt"));
		}
	}
}
