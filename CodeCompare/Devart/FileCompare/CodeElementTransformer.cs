/*
 * Aligns two parsed code element trees and produces StructureResult pairs of source and target
 * line ranges. Transform builds an instance whose constructor starts Recursion at the two file
 * elements. For each pair, Recursion records the header and tail ranges and recurses into the
 * children that CodeElementMap pairs. It sends each unpaired child through CreateCodeElementLinks,
 * which matches it against a zero-length point on the other side. Leading comment and blank lines
 * of children are collected per level in a SegmentPair and paired only after all siblings are
 * handled. Each range goes into mergedResults, and also into the owning elements' StructureData
 * when owners are given.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  internal sealed class CodeElementTransformer
  {
    //leading lines of a code element
    private sealed class LineSpan : IComparable<LineSpan>
    {
      public readonly CodeElement Element;
      public readonly int StartLine;
      public readonly int EndLine;
      /// <summary>
      /// The line on the other side where these lines attach if nothing pairs with them;
      /// AddViewScope passes the counterpart's HeaderEnd.
      /// </summary>
      public readonly int BodyEnd;
      public readonly bool IsBlank;

      public LineSpan(CodeElement element, int scopeStartLine, int scopeEndLine, int mappedLine, string[] lines)
      {
        Element = element;
        StartLine = scopeStartLine;
        // Clamping keeps an inverted range empty at StartLine instead of negative.
        EndLine = Math.Max(scopeStartLine, scopeEndLine);
        BodyEnd = mappedLine;
        IsBlank = true;
        // Only [start, end) is scanned, so the header line itself is not checked; Trim makes
        // whitespace-only lines count as blank, and an empty range stays blank.
        for (int i = scopeStartLine; i < scopeEndLine; i++)
        {
          if (lines[i].Trim().Length > 0)
          {
            IsBlank = false;
            break;
          }
        }
      }

      /// <summary>
      /// Orders by start line, then end line, so Sort puts spans in file order before pairing.
      /// </summary>
      public int CompareTo(LineSpan a)
      {
        int result = this.StartLine.CompareTo(a.StartLine);
        if (result == 0)
          result = this.EndLine.CompareTo(a.EndLine);
        return result;
      }
    }

    //element scope with leading, header, body and trailing bounds
    private sealed class ElementBounds
    {
      /// <summary>
      /// LeadStart..HeaderEnd covers leading blank and comment lines, HeaderEnd..BodyStart covers
      /// code before the element's scope, such as attributes, and BodyStart..TrailEnd covers the
      /// element itself.
      /// </summary>
      public readonly CodeElement Element;
      public readonly int LeadStart;
      public readonly int HeaderEnd;
      public readonly int BodyStart;
      public readonly int TrailEnd;

      public ElementBounds(CodeElement element, int leadStart, int headerEnd, int bodyStart, int trailEnd)
      {
        Element = element;
        LeadStart = leadStart;
        HeaderEnd = headerEnd;
        BodyStart = bodyStart;
        TrailEnd = trailEnd;
      }

      /// <summary>
      /// Zero-length bounds with no element mark the line where a deleted or inserted element meets
      /// the other side.
      /// </summary>
      public ElementBounds(int mappedLine)
      {
        Element = null;
        LeadStart = mappedLine;
        HeaderEnd = mappedLine;
        BodyStart = mappedLine;
        TrailEnd = mappedLine;
      }
    }

    //limit lines mapping variables
    [System.Reflection.DefaultMember("Item")]
    private sealed class SegmentCollection
    {
      /// <summary>
      /// The list keeps order for index-based pairing, and the dictionary finds a span by its
      /// element.
      /// </summary>
      private readonly List<LineSpan> limits;
      private readonly Dictionary<CodeElement, LineSpan> limitsMap;

      public SegmentCollection()
      {
        limits = new List<LineSpan>();
        limitsMap = new Dictionary<CodeElement, LineSpan>();
      }

      public int Count()
      {
        return limits.Count;
      }

      public LineSpan GetAt(int index)
      {
        return limits[index];
      }

      public LineSpan FindByElement(CodeElement element)
      {
        if (element == null)
          return null;
        LineSpan limit;
        limitsMap.TryGetValue(element, out limit);
        return limit;
      }

      /// <summary>
      /// RemoveItem removes by reference and RemoveAtIndex by position; both also drop the element
      /// key.
      /// </summary>
      public void RemoveItem(LineSpan limit)
      {
        CodeElement element = limit.Element;
        if (element != null)
          limitsMap.Remove(element);
        limits.Remove(limit);
      }

      public void RemoveAtIndex(int index)
      {
        CodeElement element = limits[index].Element;
        if (element != null)
          limitsMap.Remove(element);
        limits.RemoveAt(index);
      }

      /// <summary>
      /// Dictionary.Add throws if a second span is added for the same element.
      /// </summary>
      public void Add2(LineSpan limit)
      {
        limits.Add(limit);
        if (limit.Element != null)
          limitsMap.Add(limit.Element, limit);
      }

      public void Sort()
      {
        // Only the list is reordered; the map is keyed by element and needs no update.
        limits.Sort();
      }
    }

    //common recursion variables
    private sealed class SegmentPair
    {
      /// <summary>
      /// Left holds source-side spans and Right target-side spans, collected for the siblings of
      /// one level.
      /// </summary>
      public readonly SegmentCollection Left;
      public readonly SegmentCollection Right;

      public SegmentPair()
      {
        Left = new SegmentCollection();
        Right = new SegmentCollection();
      }
    }

    //recursion links variables
    private readonly CodeElementMap map;
    /// <summary>
    /// Every emitted StructureResult; Transform sorts it before returning it.
    /// </summary>
    private readonly List<StructureResult> mergedResults;
    private readonly string[] sourceLines;
    private readonly string[] targetLines;

    //constructor
    private CodeElementTransformer(CodeElement sourceFile, CodeElement targetFile, string[] sourceLines, string[] targetLines, CodeElementMap map)
    {
      this.map = map;
      this.sourceLines = sourceLines;
      this.targetLines = targetLines;
      this.mergedResults = new List<StructureResult>();
      SegmentPair recursion = new SegmentPair();
      Recursion(
        new ElementBounds(sourceFile, 0, 0, 0, sourceFile.Scope.EndLine),
        new ElementBounds(targetFile, 0, 0, 0, targetFile.Scope.EndLine),
        recursion);
      //check EOF and add it's mapping data, if some deleted/new lines exist at the end of file
      if (recursion.Left.Count() > 0 && recursion.Right.Count() > 0)
      {
        AddLimits(recursion.Left.GetAt(0), recursion.Right.GetAt(0));
      }
      mergedResults.Sort(delegate(StructureResult a, StructureResult b)
      {
        int result = a.SourceScope.StartLine.CompareTo(b.SourceScope.StartLine);
        if (result == 0)
        {
          result = a.SourceScope.EndLine.CompareTo(b.SourceScope.EndLine);
          if (result == 0)
            result = a.TargetScope.StartLine.CompareTo(b.TargetScope.StartLine);
        }
        return result;
      });
    }

    //public method
    public static List<StructureResult> Transform(CodeElement sourceFile, CodeElement targetFile,
      string[] sourceLines, string[] targetLines, CodeElementMap map)
    {
      CodeElementTransformer transformer = new CodeElementTransformer(sourceFile, targetFile,
        sourceLines, targetLines, map);
      // The final order comes from BlockScope.CompareTo on the source scope, with the target scope
      // breaking ties.
      transformer.mergedResults.Sort(delegate(StructureResult a, StructureResult b)
      {
        int result = a.SourceScope.CompareTo(b.SourceScope);
        if (result == 0)
          result = a.TargetScope.CompareTo(b.TargetScope);
        return result;
      });
      return transformer.mergedResults;
    }

    //helper methods
    private int GetElementIndex(CodeElement element)
    {
      // Returns -1 for a missing element.
      if (element == null)
        return -1;
      return element.Index;
    }

    private List<ElementBounds> GetCodeElementViews(IList<CodeElement> children, string[] lines, int startLine)
    {
      List<ElementBounds> limits = new List<ElementBounds>(children.Count);
      int prevEnd = startLine;
      //primary scopes construction
      foreach (CodeElement element in children)
      {
        int firstInit = prevEnd;
        int lastInit = Math.Max(firstInit, element.Scope.EndLine);
        int firstExt = element.Scope.StartLine;
        int lastExt = firstExt;
        for (int i = firstInit; i < firstExt; i++)
        {
          string s = lines[i].Trim();
          if (s.Length > 0 && (!s.StartsWith("//")))
          {
            lastExt = i; //code found
            break;
          }
        }
        limits.Add(new ElementBounds(element, firstInit, lastExt, firstExt, lastInit));
        prevEnd = lastInit;
      }
      return limits;
    }

    /// <summary>
    /// Finds the nearest following sibling that the map pairs with an element on the other side,
    /// and returns that sibling and its counterpart. Moved counterparts are passed over while the
    /// search looks for an unmoved one; the first found is kept if none is unmoved. The search also
    /// ends at the list end or at an index found in element_source_map, which then supplies the
    /// counterpart with no sibling. sourcesRef is indexed with the parent's child indexes, so it
    /// must be that parent's children list.
    /// </summary>
    private void GetMapping(bool asSrc, IList<CodeElement> sourcesRef, IList<CodeElement> targetsRef, CodeElement nextElSrc,
      Dictionary<int, CodeElement> element_source_map, out CodeElement foundElSrc, out CodeElement nextElTrg)
    {
      foundElSrc = null;
      nextElTrg = null;
      if ((nextElSrc == null) || (nextElSrc.Parent == null))
        return;
      int srcCount = nextElSrc.Parent.Children.Count;
      if (srcCount < 2)
        return;
      int idxSrc = GetElementIndex(nextElSrc);
      while (idxSrc < srcCount)
      {
        idxSrc += 1;
        if ((element_source_map != null && element_source_map.TryGetValue(idxSrc, out nextElTrg)) || idxSrc >= srcCount)
          break;
        nextElSrc = sourcesRef[idxSrc];
        CodeElement map = this.map.GetMappedElement(nextElSrc, asSrc);
        if (map != null)
        {
          if ((nextElTrg == null) || (!map.IsMoved))
          {
            nextElTrg = map;
            foundElSrc = nextElSrc;
          }
          if (!nextElTrg.IsMoved)
            break;
        }
      }
      // Steps back over moved target siblings just before the counterpart, as long as their
      // counterparts lie at or after the anchor's index, so the anchor shifts to the start of that
      // run of moved elements.
      if (nextElTrg != null)
      {
        idxSrc = GetElementIndex(this.map.GetMappedElement(nextElTrg, !asSrc));
        int idxTrg = GetElementIndex(nextElTrg) - 1;
        while (idxTrg >= 0)
        {
          CodeElement nextMoved = targetsRef[idxTrg];
          if (!nextMoved.IsMoved)
            break;
          CodeElement map = this.map.GetMappedElement(nextMoved, !asSrc);
          if ((map == null) || (GetElementIndex(map) < idxSrc))
            break;
          nextElTrg = nextMoved;
          foundElSrc = map;
          idxTrg--;
        }
      }
    }

    /// <summary>
    /// Mirrors GetMapping. It searches preceding siblings, and the second loop extends the anchor
    /// forward over moved target siblings whose counterparts lie at or before its index.
    /// </summary>
    private void GetMappingReverse(bool asSrc, IList<CodeElement> sourcesRef, IList<CodeElement> targetsRef, CodeElement nextElSrc,
      Dictionary<int, CodeElement> element_source_map, out CodeElement foundElSrc, out CodeElement nextElTrg)
    {
      foundElSrc = null;
      nextElTrg = null;
      int idxSrc = GetElementIndex(nextElSrc);
      while (idxSrc >= 0)
      {
        idxSrc -= 1;
        if ((element_source_map != null && (element_source_map.TryGetValue(idxSrc, out nextElTrg))) || idxSrc < 0)
          break;
        nextElSrc = sourcesRef[idxSrc];
        CodeElement map = this.map.GetMappedElement(nextElSrc, asSrc);
        if (map != null)
        {
          if ((nextElTrg == null) || (!map.IsMoved))
          {
            nextElTrg = map;
            foundElSrc = nextElSrc;
          }
          if (!nextElTrg.IsMoved)
            break;
        }
      }
      if (nextElTrg != null)
      {
        idxSrc = GetElementIndex(this.map.GetMappedElement(nextElTrg, !asSrc));
        int idxTrg = GetElementIndex(nextElTrg) + 1;
        while (idxTrg < targetsRef.Count)
        {
          CodeElement nextMoved = targetsRef[idxTrg];
          if (!nextMoved.IsMoved)
            break;
          CodeElement map = this.map.GetMappedElement(nextMoved, !asSrc);
          if ((map == null) || (GetElementIndex(map) > idxSrc))
            break;
          nextElTrg = nextMoved;
          foundElSrc = map;
          idxTrg++;
        }
      }
    }

    /// <summary>
    /// Returns the element's start line and the inner range its children occupy. With children, the
    /// inner start is the first child's start, pulled earlier to the body start if the description
    /// gives one after the scope start, and the inner end is the last child's end. Without
    /// children, both inner lines are the scope end, or the body start if that is smaller; for
    /// example, scope 5..20 with body start 7 gives 7 and 7.
    /// </summary>
    private void GetCodeElementHeaderScope(CodeElement element, out int elementStartLine, out int innerStartLine, out int innerEndLine)
    {
      elementStartLine = element.Scope.StartLine;
      IList<CodeElement> children = element.Children;
      int bodyStartLine = -1;
      IBodyContainer container = element.Description as IBodyContainer;
      if ((container != null) && (container.BodyStartLine > element.Scope.StartLine))
        bodyStartLine = container.BodyStartLine;
      if (children.Count == 0)
      {
        innerEndLine = element.Scope.EndLine;
        if (bodyStartLine >= 0)
          innerEndLine = Math.Min(bodyStartLine, innerEndLine);
        innerStartLine = innerEndLine;
        return;
      }
      innerStartLine = children[0].Scope.StartLine;
      if (bodyStartLine >= 0)
        innerStartLine = Math.Min(bodyStartLine, innerStartLine);
      innerEndLine = children[children.Count - 1].Scope.EndLine;
    }

    /// <summary>
    /// Inverted ranges are clamped to empty. A pair is dropped only when both sides are empty, so a
    /// one-sided range still records a deletion or insertion against a point. The owners'
    /// StructureData and mergedResults share the same StructureResult object.
    /// </summary>
    private void AddMergedResult(int sourceRegionStartLine, int sourceRegionEndLine, int targetRegionStartLine,
      int targetRegionEndLine, CodeElement sourceOwner, CodeElement targetOwner)
    {
      if (sourceRegionStartLine > sourceRegionEndLine)
        sourceRegionEndLine = sourceRegionStartLine;
      if (targetRegionStartLine > targetRegionEndLine)
        targetRegionEndLine = targetRegionStartLine;
      if ((sourceRegionStartLine != sourceRegionEndLine) || (targetRegionStartLine != targetRegionEndLine))
      {
        StructureResult data = new StructureResult(
          new BlockScope(sourceRegionStartLine, sourceRegionEndLine),
          new BlockScope(targetRegionStartLine, targetRegionEndLine));
        if (sourceOwner != null)
          sourceOwner.StructureData.Add(data);
        if (targetOwner != null)
          targetOwner.StructureData.Add(data);
        this.mergedResults.Add(data);
      }
    }

    private void AddLimits(LineSpan sourceLimit, LineSpan targetLimit)
    {
      AddMergedResult(sourceLimit.StartLine, sourceLimit.EndLine, targetLimit.StartLine, targetLimit.EndLine, null, null);
    }

    /// <summary>
    /// Emits the header range and the body range of a pair, then queues any non-empty leading range
    /// for later pairing, tagged with the other side's HeaderEnd as its fallback attach line.
    /// </summary>
    private void AddViewScope(ElementBounds source, ElementBounds target, SegmentPair recursion)
    {
      AddMergedResult(source.HeaderEnd, source.BodyStart, target.HeaderEnd, target.BodyStart, source.Element, target.Element);
      AddMergedResult(source.BodyStart, source.TrailEnd, target.BodyStart, target.TrailEnd, source.Element, target.Element);
      if ((source.Element != null) && (source.LeadStart != source.HeaderEnd))
        recursion.Left.Add2(new LineSpan(source.Element,
          source.LeadStart, source.HeaderEnd, target.HeaderEnd, sourceLines));
      if ((target.Element != null) && (target.LeadStart != target.HeaderEnd))
        recursion.Right.Add2(new LineSpan(target.Element,
          target.LeadStart, target.HeaderEnd, source.HeaderEnd, targetLines));
    }

    /// <summary>
    /// For each unpaired child, finds the closest mapped siblings before and after it and derives
    /// an insertion line, nullValue, among the other side's children. It then recurses against
    /// zero-length bounds at that line. The forward pass handles source children and records in
    /// srcElements the target index each child was placed at. The backward pass handles target
    /// children with the sides swapped and passes that record to the mapping search, which stops at
    /// those slots.
    /// </summary>
    private void CreateCodeElementLinks(bool fwdPass, List<ElementBounds> views,
      Dictionary<CodeElement, ElementBounds> element_scope_map, SegmentPair recursion,
      ElementBounds source, ElementBounds target,
      int optimalRegionEnd, int optimalRegionStart, Dictionary<int, CodeElement> srcElements, bool src)
    {
      int nullValue, leftTopRegionBoundary;
      CodeElement prevElSrc, prevElTrg, nextElSrc, nextElTrg;
      foreach (ElementBounds view in views)
      {
        // The default applies when there is no anchor and the other side has no children: the
        // forward pass uses the target's inner end, and the backward pass uses the source's inner
        // start.
        nullValue = src ? optimalRegionEnd : optimalRegionStart;
        leftTopRegionBoundary = -1;
        GetMappingReverse(fwdPass, source.Element.Children, target.Element.Children, view.Element, fwdPass ? null : srcElements, out prevElSrc, out prevElTrg);
        GetMapping(fwdPass, source.Element.Children, target.Element.Children, view.Element, fwdPass ? null : srcElements, out nextElSrc, out nextElTrg);
        // When there are anchors on both sides, the one nearer by sibling index wins, and ties go
        // to the following one. An anchor taken from srcElements has no sibling and loses to the
        // other.
        if ((prevElTrg != null) && (nextElTrg != null))
        {
          if ((prevElSrc != null) && (nextElSrc != null))
          {
            int item = view.Element.Index;
            if (Math.Abs(prevElSrc.Index - item) < Math.Abs(nextElSrc.Index - item))
              nextElTrg = null;
          }
          else if (nextElSrc == null)
          {
            nextElTrg = null;
          }
          else
          {
            prevElTrg = null;
          }
        }
        // Places the element before the following anchor: in the backward pass after the element
        // preceding the anchor, otherwise at the anchor's lead start.
        if (nextElTrg != null)
        {
          leftTopRegionBoundary = nextElTrg.Index;
          if ((src) && (nextElTrg.Index - 1 >= 0)) //previous element
            nullValue = element_scope_map[target.Element.Children[leftTopRegionBoundary - 1]].TrailEnd;
          else
            nullValue = element_scope_map[nextElTrg].LeadStart;
        }
        else if (prevElTrg != null)
        {
          // Places the element after the preceding anchor: in the forward pass at the lead start
          // of the element after the anchor, otherwise at the anchor's trail end.
          leftTopRegionBoundary = prevElTrg.Index;
          if ((!src) && (leftTopRegionBoundary + 1 < target.Element.Children.Count)) //next element
            nullValue = element_scope_map[target.Element.Children[leftTopRegionBoundary + 1]].LeadStart;
          else
            nullValue = element_scope_map[prevElTrg].TrailEnd;
        }
        else if (target.Element.Children.Count > 0)
        {
          // With no anchor, the backward pass uses the last child's header end and the forward
          // pass the first child's trail end.
          if (src)
            nullValue = element_scope_map[target.Element.Children[target.Element.Children.Count - 1]].HeaderEnd;
          else
            nullValue = element_scope_map[target.Element.Children[0]].TrailEnd;
        }
        // Index -1 is stored when no anchor was found; a later element placed at the same index
        // overwrites the earlier one.
        if (fwdPass)
          srcElements[leftTopRegionBoundary] = view.Element;
        if (fwdPass)
          Recursion(view, new ElementBounds(nullValue), recursion);
        else
          Recursion(new ElementBounds(nullValue), view, recursion);
      }
    }

    //main link element search method
    private void Recursion(ElementBounds source, ElementBounds target, SegmentPair recursion)
    {
      ThreadCanceler.CheckCancel();
      // A pair with a missing side, or with no children on either side, is a leaf: only its
      // header, body and leading lines are recorded.
      if ((target.Element == null) || (source.Element == null) ||
        (source.Element.Children.Count == 0 && target.Element.Children.Count == 0))
      {
        AddViewScope(source, target, recursion);
        return;
      }
      int optimalRegionStart, optimalRegionEnd;
      // For each side, the second out value is where the children or body begin and the third is
      // where the last child ends.
      GetCodeElementHeaderScope(source.Element, out optimalRegionStart, out optimalRegionEnd, out int endInit);
      GetCodeElementHeaderScope(target.Element, out int targetStart, out int interCodeSart, out int interCodeEnd);
      List<ElementBounds> views = GetCodeElementViews(source.Element.Children, sourceLines, optimalRegionEnd);
      List<ElementBounds> views2 = GetCodeElementViews(target.Element.Children, targetLines, interCodeSart);
      // refmap holds both sides' children, so a mapped element must be a child of target.Element
      // or the lookup below throws.
      var refmap = new Dictionary<CodeElement, ElementBounds>(views2.Count);
      foreach (ElementBounds view in views)
      {
        refmap.Add(view.Element, view);
      }
      foreach (ElementBounds view in views2)
      {
        refmap.Add(view.Element, view);
      }
      //outer code
      AddViewScope(new ElementBounds(source.Element, source.LeadStart, source.HeaderEnd, source.BodyStart, optimalRegionEnd),
        new ElementBounds(target.Element, target.LeadStart, target.HeaderEnd, target.BodyStart, interCodeSart), recursion);
      //inner code
      AddMergedResult(endInit, source.TrailEnd, interCodeEnd, target.TrailEnd, source.Element, target.Element);
      //elements
      SegmentPair subrecursion = new SegmentPair();
      // Mapped children recurse with their counterparts into subrecursion and are removed from
      // both lists, leaving only unpaired children for the two link passes.
      int i = 0;
      while (i < views.Count) //mapped elements
      {
        ElementBounds current = views[i];
        CodeElement mapcode = map.GetMappedElement(current.Element, true);
        if (mapcode != null)
        {
          ElementBounds mapped = refmap[mapcode];
          Recursion(current, mapped, subrecursion);
          views.RemoveAt(i);
          views2.Remove(mapped);
          continue;
        }
        i++;
      }
      Dictionary<int, CodeElement> element_source_map = new Dictionary<int, CodeElement>();
      CreateCodeElementLinks(true, views, refmap, subrecursion,
        source, target, interCodeSart, interCodeEnd, element_source_map, false);
      CreateCodeElementLinks(false, views2, refmap, subrecursion,
        target, source, optimalRegionEnd, endInit, element_source_map, true);
      subrecursion.Left.Sort(); //sorting due moved limits
      subrecursion.Right.Sort();
      // Leading spans are paired in order. Blank spans are skipped, and a span is also skipped
      // while its element index does not pass the counterpart of the latest span examined on the
      // other side.
      int srcIndex = 0, trgIndex = 0;
      CodeElement lastEl = null, nextEl = null;
      while ((srcIndex < subrecursion.Left.Count()) && (trgIndex < subrecursion.Right.Count()))
      {
        LineSpan source2 = subrecursion.Left.GetAt(srcIndex);
        if (source2.IsBlank)
        {
          srcIndex++;
          continue;
        }
        CodeElement mapped2 = map.GetMappedElement(source2.Element, true) ?? nextEl;
        if ((lastEl != null) && (source2.Element.Index <= lastEl.Index))
        {
          nextEl = mapped2;
          srcIndex++;
          continue;
        }
        LineSpan target2 = subrecursion.Right.GetAt(trgIndex);
        if (target2.IsBlank)
        {
          trgIndex++;
          continue;
        }
        lastEl = map.GetMappedElement(target2.Element, false) ?? lastEl;
        if (target2.IsBlank || (nextEl != null && target2.Element.Index <= nextEl.Index))
        {
          trgIndex++;
          continue;
        }
        nextEl = mapped2;
        AddLimits(source2, target2);
        subrecursion.Left.RemoveAtIndex(srcIndex);
        subrecursion.Right.RemoveAtIndex(trgIndex);
      }
      // Each remaining source span is paired with its element counterpart's span, if that span is
      // still unpaired.
      srcIndex = 0;
      while (srcIndex < subrecursion.Left.Count())
      {
        LineSpan restSource = subrecursion.Left.GetAt(srcIndex);
        LineSpan restTarget = subrecursion.Right.FindByElement(map.GetMappedElement(restSource.Element, true));
        if (restTarget != null)
        {
          AddLimits(restSource, restTarget);
          subrecursion.Left.RemoveAtIndex(srcIndex);
          subrecursion.Right.RemoveItem(restTarget);
          continue;
        }
        srcIndex++;
      }
      // Any spans still left on both sides pair in order, first with first.
      while ((subrecursion.Left.Count() > 0) && (subrecursion.Right.Count() > 0))
      {
        AddLimits(subrecursion.Left.GetAt(0), subrecursion.Right.GetAt(0));
        subrecursion.Left.RemoveAtIndex(0);
        subrecursion.Right.RemoveAtIndex(0);
      }
      // Unpaired source spans become deletions against the single target line BodyEnd; the next
      // loop records unpaired target spans as insertions the same way.
      for (srcIndex = 0; srcIndex < subrecursion.Left.Count(); srcIndex++)
      {
        LineSpan deleted = subrecursion.Left.GetAt(srcIndex);
        AddMergedResult(deleted.StartLine, deleted.EndLine, deleted.BodyEnd, deleted.BodyEnd, null, null);
      }
      for (trgIndex = 0; trgIndex < subrecursion.Right.Count(); trgIndex++)
      {
        LineSpan inserted = subrecursion.Right.GetAt(trgIndex);
        AddMergedResult(inserted.BodyEnd, inserted.BodyEnd, inserted.StartLine, inserted.EndLine, null, null);
      }
    }
  }
}
