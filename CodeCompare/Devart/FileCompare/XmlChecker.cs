using System.IO;
using System.Xml;

namespace Devart.FileCompare
{
	/// <summary>Tells whether a file holds XML, whatever its extension.</summary>
	public static class XmlChecker
	{
		/// <summary>True when the file exists and its first element can be read as XML.</summary>
		public static bool IsContentXmlFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return false;
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(path, settings))
					return reader.MoveToContent() == XmlNodeType.Element;
			}
			catch (XmlException)
			{
				return false;
			}
		}
	}
}
