/*
 * Builds a tree of code elements from XML text. The reader starts on the first node, and Analyze
 * then walks one depth level per call. Nodes at the starting depth become children of the given
 * parent, deeper content recurses into the last element added, and a shallower node ends the call.
 * Malformed XML replaces the tree with a warning and no children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Devart.FileCompare;
using Devart.FileCompare.Resources;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

internal sealed class XmlStructureParser : StructureParserBase
{
	public XmlStructureParser(string text, FileCompareControl compareControl, FileCompareUnit compareUnit)
		: base(text, compareControl, compareUnit)
	{
	}

	protected override void DoGetStructure(CodeElement currentCodeElement)
	{
		try
		{
			using (StringReader sr = new StringReader(GetSourceText()))
			using (XmlTextReader xr = new XmlTextReader(sr))
			{
				// With no resolver, external entities and DTDs referenced by the text are not
				// fetched.
				xr.XmlResolver = null;
				xr.Read();

				Analyze(xr, currentCodeElement);
			}//using

			ClearWarnings();
		}
		catch (XmlException)
		{
			ReportWarning(Devart.FileCompare.Resources.Strings.NotWellFormedXmlStructureWarningText);
			currentCodeElement.Children.Clear();
		}
	}

	static CodeElement AddElement(XmlTextReader reader, CodeElement parent)
	{
		BlockScope scope = new BlockScope(reader.LineNumber - 1, reader.LineNumber);

		ElementDescriptionBase description;
		if (reader.NodeType == XmlNodeType.Element)
			description = new BodyContainerDescription(reader.Name, reader.LineNumber);
		else if (reader.NodeType == XmlNodeType.Attribute)
			description = new OtherDescription2(reader.Name, reader.Value);
		else
			description = new XmlNodeDescription(reader.NodeType, reader.Value);

		CodeElement element = new CodeElement(parent, description, scope);
		parent.Children.Add(element);
		return element;
	}

	static void UpdateEndLine(XmlTextReader reader, CodeElement element)
	{
		if (element != null)
		{
			BlockScope scope = element.Scope;
			// Called before the next node at the same depth is handled, so the previous sibling's
			// scope extends to the line the reader has reached.
			scope.EndLine = reader.LineNumber;
			element.Scope = scope;
		}
	}

	void Analyze(XmlTextReader reader, CodeElement parent)
	{
		// Names of elements seen at this depth; when a name repeats, the first and every later
		// duplicate are marked as not declared, so <a/><b/><a/> marks both a elements.
		Dictionary<string, BodyContainerDescription> definedElementNodes = null;
		CodeElement element = null;

		int startDepth = reader.Depth;
		while (!reader.EOF)
		{
			if (startDepth == reader.Depth)
			{
				UpdateEndLine(reader, element);

				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						{
							element = AddElement(reader, parent);
							BodyContainerDescription node = (BodyContainerDescription)element.Description;
							if (definedElementNodes == null)
								definedElementNodes = new Dictionary<string, BodyContainerDescription>();

							BodyContainerDescription definedNode;
							if (definedElementNodes.TryGetValue(node.Name, out definedNode))
							{
								definedNode.SetDeclared(false);
								node.SetDeclared(false);
							}
							else
							{
								definedElementNodes.Add(node.Name, node);
							}

							BodyContainerDescription parentNode = parent.Description as BodyContainerDescription;
							if (parentNode != null)
								parentNode.AddChild(node);

							int nodeStartTag = element.Scope.StartLine;
							if (reader.MoveToFirstAttribute())
								do
								{
									node.AddOverload(reader.Name, reader.Value);

									if (reader.LineNumber - 1 > nodeStartTag)
									{
										AddElement(reader, element);
										nodeStartTag = reader.LineNumber - 1;
									}
								} while (reader.MoveToNextAttribute());
						}
						break;
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.EndElement:
						// Clearing the element stops later nodes from moving its end line and
						// makes deeper content with no owner fail below.
						element = null;
						break;
					default:
						element = AddElement(reader, parent);
						break;
				}//switch
			}//if
			else
			{
				if (startDepth < reader.Depth)
				{
					if (element == null)
						throw new InvalidDataException(Strings.InvalidCodeStructure);

					if (reader.NodeType == XmlNodeType.Text)
					{
						((BodyContainerDescription)element.Description).SetContainerName(reader.Value);
						reader.Read();

						if (reader.NodeType == XmlNodeType.EndElement)
						{
							UpdateEndLine(reader, element);
							element = null; // needed since we are not analyzing children
						}
						else
						{
							Analyze(reader, element);
						}
					}
					else
					{
						Analyze(reader, element);
					}
				}
				else
				{
					// Returns with the reader still on the shallower node; the caller's loop then
					// performs its Read.
					return;
				}
			}//else

			reader.Read();
		}//while !EOF

		// At end of input, the last open element is stretched to the final line read.
		UpdateEndLine(reader, element);
	}
}
