/*
 * Builds compare documents for the shell's document system: the abstract base matches a file by
 * its extension and owns loading and cleanup, while each sealed subclass supplies the extension to
 * accept and the document class to construct. Both public CreateDocument overloads end in the
 * seven-argument one.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell;

/// <summary>
/// Class that is used to create compare document.
/// </summary>
abstract class CompareDocumentFactoryBase : IDocumentFactory
{
  protected abstract IDocument CreateCodeCompareDocument(string file, IHierarchy hierarchy, INode node, string collectionPath);
  protected abstract string DocumentType { get; }

  public IDocument CreateDocument(string file, ref string textEncodingName, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node)
  {
    return CreateDocument(file, ref textEncodingName, createNew, encoding, hierarchy, node, false);
  }

  public IDocument CreateDocument(string file, ref string textEncodingName, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node, bool isCollection)
  {
    string documentTypeGuid = String.Empty;
    // Example: a file document path ending in Sample.TXT yields TXT after trimming the dot and txt
    // after ToLower; for a non-file document the value stays empty.
    if (ServiceManager.Documents.IsFileDocument(file))
      documentTypeGuid = Path.GetExtension(file).TrimStart(new[] { '.' }).ToLower();

    IDocument document = null;
    try
    {
      if (documentTypeGuid == DocumentType)
      {
        // The default encoding name is written back through the ref parameter, so the caller sees
        // what was used; it reaches the subclass as the fourth constructor argument.
        if (String.IsNullOrEmpty(textEncodingName))
          textEncodingName = StringLookup.hn(-326492001);

        document = CreateCodeCompareDocument(file, hierarchy, node, textEncodingName);
        // A new document (createNew) has no file to load yet; any other is loaded here.
        if (!createNew)
          document.Load(file);
      }
      else
        return null;
    }
    catch
    {
      // Only a document that was already constructed is disposed; throw; keeps the original stack
      // trace for the caller.
      if (document is IDisposable)
        ((IDisposable) document).Dispose();

      throw;
    }

    return document;
  }

  public bool IsDocumentViewSupported(string filePath, string viewTypeId)
  {
    return false;
  }
}

[Guid("BA25DEBB-AD09-49ad-8208-81EB3073AC14")]
sealed class TextCompareDocumentFactory : CompareDocumentFactoryBase
{
  protected override IDocument CreateCodeCompareDocument(string file, IHierarchy hierarchy, INode node, string collectionPath)
  {
    return new FolderCompareEditor(file, hierarchy, node, collectionPath);
  }

  protected override string DocumentType
  {
    get { return StringLookup.hn(-326490764); }
  }
}

[Guid("2F9C544F-5F1F-44c2-B70F-C2A61624AB24")]
sealed class FileCompareDocumentFactory : CompareDocumentFactoryBase
{
  protected override IDocument CreateCodeCompareDocument(string file, IHierarchy hierarchy, INode node, string collectionPath)
  {
    return new FileCompareDocument(file, hierarchy, node, collectionPath);
  }

  protected override string DocumentType
  {
    get { return StringLookup.hn(-326490787); }
  }
}
