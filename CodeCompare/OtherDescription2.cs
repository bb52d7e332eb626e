/*
 * Description that displays as "Name: text" and scores 100 only against another OtherDescription2
 * with the same name; anything else scores 0.
 */
using System;
using Devart.FileCompare;

sealed class OtherDescription2 : ElementDescriptionBase
{
    public OtherDescription2(string sName, string sDisplayName )
        : base( sName )
    {
        // The text is kept as the base display name, and the override reads it back behind the
        // name prefix.
        base.DisplayName = sDisplayName;
    }

    public override string DisplayName
    {
        get
        {
            return string.Format(@"{0}: {1}", Name, base.DisplayName);
        }
    }

    public override ElementType Type
    {
        get
        {
            return ElementType.Other;
        }
    }

    public override int GetRelevance(ElementDescriptionBase e)
    {
        if (e is OtherDescription2 && Name == e.Name)
            return 100;
        return 0;
    }
}
