/*
 * Starts a file comparison seeded from the active document. It is enabled only for a saved
 * IDependedDocument, and it puts that document's moniker on the left with an empty right side that
 * borrows the left file's extension as its language.
 */
using Devart.Shell;
using Devart.Shell.Studio;

using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Studio
{
 public class StudioCreateFromExistingAction : StudioCreateFileCompareAction
 {
  public StudioCreateFromExistingAction() : base() { }

  public override bool Enabled
  {
   get { return ServiceManager.Documents.ActiveDocument is IDependedDocument && !ServiceManager.Documents.ActiveDocument.IsNew; }
  }

  protected override ComparedArgs CreateDefaultArgs()
  {
   ComparedFile leftFile = new ComparedFile();
   ComparedFile rightSource = new ComparedFile();

   leftFile.File = ServiceManager.Documents.ActiveDocument.Moniker;
   // The right side gets no path, only LanguageExt, e.g. ".sql" taken from a moniker ending in
   // ".sql".
   rightSource.LanguageExt = System.IO.Path.GetExtension(leftFile.File);

   ComparedFile[] sources = new ComparedFile[] { leftFile, rightSource };
   return new ComparedArgs(null, string.Empty, ComparisonLayout.SplitHorizontally, sources);
  }
 }
}
