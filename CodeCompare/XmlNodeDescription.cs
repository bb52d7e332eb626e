/*
 * Describes an XML node for structure comparison. The name is the node type. The display text is
 * the trimmed value, cut to 100 characters plus " ..." when longer, with line breaks turned into
 * spaces, and wrapped in comment markers for comments. A match scores 100 only when both type and
 * display text are equal.
 */
using System;
using System.Xml;
using System.Text;
using Devart.FileCompare;

sealed class XmlNodeDescription : ElementDescriptionBase
{
    private const int DisplayNameCapacity = 112;
    private const int MaxDisplayedVauleLength = 100;

    public XmlNodeDescription(XmlNodeType nodeType, string nodeValue)
        : base(nodeType.ToString())
    {
        StringBuilder tmp = new StringBuilder(DisplayNameCapacity);

        if (nodeType == XmlNodeType.Comment)
            tmp.Append(@"<!-- ");

        // Throws on a null value. Example: a 150-character comment displays as "<!-- ", its first
        // 100 characters, then " ... -->".
        nodeValue = nodeValue.Trim();
        if (nodeValue.Length > MaxDisplayedVauleLength)
        {
            tmp.Append(nodeValue.Substring(0, MaxDisplayedVauleLength));
            tmp.Append(@" ...");
        }
        else
        {
            tmp.Append(nodeValue);
        }

        tmp.Replace('\r', ' ');
        // "\r\n" becomes two spaces.
        tmp.Replace('\n', ' ');

        if (nodeType == XmlNodeType.Comment)
            tmp.Append(@" -->");

        this.DisplayName = tmp.ToString();
    }

    public override ElementType Type
    {
        get { return ElementType.Other; }
    }

    public override int GetRelevance(ElementDescriptionBase e)
    {
        // Compares the shortened text, so values that differ only after 100 characters still score
        // 100.
        if (e is XmlNodeDescription && this.Name == e.Name && this.DisplayName == e.DisplayName)
            return 100;
        return 0;
    }
}
