using System;
using System.Xml;

namespace Devart.Shell
{
	/// <summary>The control that shows a document view.</summary>
	public interface IDocumentViewControl
	{
		event EventHandler Changed;

		IDocument Document { get; set; }

		bool HasDataToSerialize { get; }

		bool Modified { get; set; }

		void LoadFromXml(XmlReader reader);

		void SaveToXml(XmlWriter writer);
	}
}
