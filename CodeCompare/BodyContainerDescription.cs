/*
 * Describes a brace-delimited code element for structure comparison and scores how closely two
 * such descriptions match. After construction, builders call SetContainerName, AddOverload and
 * AddChild to give it a scope name, name/value attributes and up to seven children. GetRelevance
 * reads all three and gets matched and total attribute counts from ComparedAttributesCount.
 * DisplayName shows the scope if there is one, else the first attribute added, else the base
 * display name.
 */
using System;
using System.Collections.Generic;
using Devart.FileCompare;
using Devart.Shell.TextCompare;

/// <summary>
/// Represents Cpp element description.
/// </summary>
sealed class BodyContainerDescription : ElementDescriptionBase, IBodyContainer
{		
	/// <summary>
	/// Created by the first AddOverload call; while it is null, AttributesCount reports 0.
	/// </summary>
	private Dictionary<string, string> m_attributes;
    /// <summary>
    /// Stays null until the first AddChild call; HasChildren treats null and empty the same way.
    /// </summary>
    private List<BodyContainerDescription> m_Children;

    /// <summary>
    /// Key of the first attribute added; DisplayName shows it with its value when there is no
    /// scope.
    /// </summary>
    private string m_mostImportAttributeName;

    /// <summary>
    /// DisplayName shows this text with "::" replaced by ".", and GetRelevance compares it exactly.
    /// </summary>
    private string m_scope;
    
    private bool m_bDeclared = false;
    private int m_BodyStartLine = 0;


    /// <summary>
    /// Every new description starts as declared, so two fresh descriptions qualify for the 5-point
    /// bonus in GetRelevance.
    /// </summary>
    public BodyContainerDescription(string name, int bodyStartLine)
        : base(name)
    {
        SetDeclared(true);
        BodyStartLine = bodyStartLine;
    }


    /// <summary>
    /// Gets the display name.
    /// </summary>
    /// <value>The display name.</value>
    public override string DisplayName
    {
        get
        {
            // Example: Name "class" with scope "A::B" gives "class: A.B"; TrimStart strips only
            // leading whitespace.
            if (!String.IsNullOrEmpty(GetContainerName()))
                return string.Format(@"{0}: {1}", this.Name, GetContainerName().Replace(@"::", ".").TrimStart());
            else
                if (AttributesCount > 0)
                return string.Format(@"{0}: {1}={2}", this.Name, m_mostImportAttributeName, m_attributes[m_mostImportAttributeName]);
            else
                return base.DisplayName;
        }
    }

    public bool HasChildren()
    {
        return m_Children != null && m_Children.Count > 0;
    }

    public string GetContainerName()
    {
        return m_scope;
    }

    public void SetContainerName(string scope)
    {
       m_scope = scope;
    }

    public bool IsDeclared()
    {
        return m_bDeclared;
    }

    public void SetDeclared(bool bDefine)
    {
        m_bDeclared = bDefine;
    }

    /// <summary>
    /// Gets the type.
    /// </summary>
    /// <value>The type.</value>
    public override ElementType Type
    {
        get
        {
            return ElementType.Other;
        }
    }
    
    /// <summary>
    /// Скобочная структура
    /// </summary>
    public int BodyStartLine
    {
        get { return m_BodyStartLine; }
        set { m_BodyStartLine = value; }
    }

    private int AttributesCount
    {
        get
        {
            if (m_attributes == null)
                return 0;
            return m_attributes.Count;
        }
    }

    /// <summary>
    /// The first name added becomes the display attribute; Dictionary.Add throws ArgumentException
    /// if the same name is added twice.
    /// </summary>
    public void AddOverload(string name, string value)
    {				
			if (m_attributes == null)
            { 
                m_attributes = new Dictionary<string,string>();								
			    m_mostImportAttributeName = name;
            }
            m_attributes.Add(name, value);
    }

    public void AddChild(BodyContainerDescription child)
    {
            if (m_Children == null)		    
                m_Children = new List<BodyContainerDescription>();
            
            // Children past the seventh are dropped without notice, so GetRelevance compares at
            // most seven children per side.
            if( m_Children.Count < 7 )		
                m_Children.Add(child);
    }

	#region GetRelevance Members

	/// <summary>
	/// Gets a relative weight of this description.
	/// </summary>
	/// <param name="e">Description to compare.</param>
	/// <returns>Relevance level from 0 to 100.</returns>
	public override int GetRelevance(ElementDescriptionBase e)
	{	
		int nRelevance = 0;			
		int matchCount, maxCount;
		BodyContainerDescription se =  e as BodyContainerDescription;
		if (se == null)
        {
            return 0;			    
        }

        nRelevance = 0;

        // A different Name returns 0, whatever the scopes, attributes or children.
        if ( Name != e.Name )
			return nRelevance; //make different clasess not matching by defaylt

        nRelevance += 10;//name same

		// matchCount is the number of attributes with equal key and value, and maxCount is the
		// larger side's attribute count.
		matchCount = ComparedAttributesCount( se, out maxCount );

		if( !HasChildren( ) && !se.HasChildren( )  ) 					
		{ 				
            // For two childless elements that both have scopes, the score is 10, plus 60 for an
            // equal scope, plus up to 30 for attributes. Example: equal scope and 2 of 4
            // attributes matching gives 10+60+15=85.
            if( !String.IsNullOrEmpty(GetContainerName()) && !String.IsNullOrEmpty(se.GetContainerName()) )
            {
                if (GetContainerName() == se.GetContainerName())
                    nRelevance += 60;
                if (maxCount > 0)
                    nRelevance += (int)(((double)matchCount / (double)maxCount) * 30);
            }
            else if (maxCount > 0)
			{ 
                // Without both scopes, attributes alone add up to 90; 3 of 3 matching gives 100.
                nRelevance += (int)((((double)matchCount / (double)maxCount)) * 90);
			}
		}
        else if( this.HasChildren() && se.HasChildren( ) )
		{ 				
			int childMatchCount = 0;
			int childCount = Math.Min( m_Children.Count, se.m_Children.Count );
			for (int i = 0; i < childCount; i++)
			{
				// An se child matches when the names are equal and either that se child has no
				// scope or its scope is equal. The same se child can be matched by several
				// children of this element.
				BodyContainerDescription found = se.m_Children.Find(
					delegate( BodyContainerDescription elementDesc ) 
					{								
                       return elementDesc.Name == m_Children[i].Name &&
							     (String.IsNullOrEmpty(elementDesc.GetContainerName()) || elementDesc.GetContainerName() == m_Children[i].GetContainerName());
					}
				);
				if( found != null )
				    childMatchCount++;
			}
			// Scores only when the matched count is at least the unmatched count. Example:
			// maxCount 2, 3 vs 4 children, matchCount 1, childMatchCount 2 gives 3 >= 2+4-3, so
			// the score is 10+30+22=62; otherwise it stays 10.
			if ( ( matchCount + childMatchCount >= maxCount + Math.Max(m_Children.Count, se.m_Children.Count) - ( matchCount + childMatchCount ) ) )
			{ 
				nRelevance += (int)( ((double)childMatchCount / (double)childCount) * 45 );
				if (maxCount > 0)
					nRelevance += (int)( ( (double)matchCount / (double)maxCount) * 45 );				
			}
		}
        else if (maxCount > 0)
		{ //not taking in acount child relevance only base
			// When only one side has children, only attributes count, up to 45.
			nRelevance += (int)( ((double)matchCount / (double)maxCount) * 45);					
		}

        // A name-only match between two declared elements scores 15 instead of 10.
        if (nRelevance == 10 && IsDeclared() && se.IsDeclared())
            nRelevance += 5;

		return nRelevance;
	}
	
	/// <summary>
	/// e1 is the side with fewer attributes (on a tie it is second), and maxCount is e2's count.
	/// Example: {a=1,b=2} against {a=1,b=3,c=4} gives maxCount 3 and a return of 1.
	/// </summary>
	private int ComparedAttributesCount( BodyContainerDescription second, out int maxCount )
	{
		
		BodyContainerDescription e1, e2;
        if (AttributesCount < second.AttributesCount)
		{ 
			e1 = this;
            e2 = second;
		}
		else
		{
            e1 = second;
			e2 = this;
		}

		int matchCount = 0;
		
		
		if (e2.AttributesCount > 0)
			maxCount = e2.m_attributes.Count;
		else
			maxCount = 0;

        if (e1.AttributesCount > 0)
		{
		    foreach (string key in e1.m_attributes.Keys)
            {                    
                string val;									
                if( e2.m_attributes.TryGetValue(key, out val) && e1.m_attributes[key] == val )		                    
					matchCount++;
            }
		}
	
		return matchCount;
	}

	#endregion

}
