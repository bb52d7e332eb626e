/*
 * Finds mapped code elements whose order changed between source and target and turns them into
 * moved line blocks. DetectMoves works depth first over paired children. At each level it keeps
 * the heaviest chain whose target start lines never decrease and flags every other paired child,
 * and its counterpart, with IsMoved. CompareMovedBlocks reads those flags, builds source and
 * target block lists, sorts them and merges them with ComparedBlocks.CombineResults. So
 * DetectMoves must run first.
 */
using System;
using System.Collections.Generic;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

sealed class MovedBlockDetector
{
    private readonly CodeElement m_el;
    /// <summary>
    /// GetMappedElement(x, true) returning null is treated as "x has no counterpart".
    /// </summary>
    private readonly CodeElementMap m_eMap;

    private MovedBlockDetector(CodeElement element, CodeElementMap map)
	{
        m_el = element;
        m_eMap = map;
	}

    public static void DetectMoves(CodeElement el, CodeElementMap map)
    {
        MovedBlockDetector codeSetInstance = new MovedBlockDetector(el, map);
        codeSetInstance.StructureJump( el );
    }

    public static void CompareMovedBlocks(CodeElement el, CodeElementMap map, out IComparedBlocks sourceBlocks, out IComparedBlocks targetBlocks)
    {
        MovedBlockDetector codeSetInstance = new MovedBlockDetector(el, map);

        sourceBlocks = new ComparedBlocks();
        targetBlocks = new ComparedBlocks();
        codeSetInstance.CombineBlocks(el, sourceBlocks, targetBlocks);
        sourceBlocks.Sort();
        targetBlocks.Sort();

        ComparedBlocks.CombineResults(ref sourceBlocks, ref targetBlocks);

        return;
    }


    /// <summary>
    /// Recurses into children first, so moves inside a child are found whatever happens at this
    /// level.
    /// </summary>
    private void StructureJump(CodeElement sourceElement )
    {
        List<CodeElement> sources;
        List<CodeElement> targets;

        FindPairedElements(sourceElement, out sources, out targets);
        if (sources.Count == 0)
            return;

        foreach( CodeElement child in sources )
        {
            StructureJump(child);
        }
        
        MoveCandidate[] ns = new MoveCandidate[sources.Count];
        MoveCandidate bestNode = null;
        for (int i = 0; i < sources.Count; i++)
        {
            ThreadCanceler.CheckCancel();
            CodeElement current = sources[i];

            // Never null here, because FindPairedElements kept only children that have a mapped
            // element.
            CodeElement targetElement = m_eMap.GetMappedElement( current, true );
            MoveCandidate bestParentNode = null;
            // Links to the heaviest earlier candidate whose target starts at or before this one's.
            // Example: targets start at 30, 10, 20 with equal costs 25. C links to B for 50 and
            // becomes the best, so B and C are kept and A is flagged as moved.
            for (int k = 0; k < i; k++)
            {
                MoveCandidate pNode = ns[k];
                if (pNode.Target().Scope.StartLine <= targetElement.Scope.StartLine)
                {
                    if (bestParentNode == null || pNode.Weight() > bestParentNode.Weight())
                    {
                        bestParentNode = pNode;
                    }
                }
            }               
            ns[i] = new MoveCandidate(current, targetElement, bestParentNode);

            if (bestNode == null || ns[i].Weight() > bestNode.Weight())
            {
                bestNode = ns[i];
            }
        }

        // Walking back from the heaviest candidate removes its whole chain; the elements left are
        // the ones out of order.
        for (MoveCandidate node = bestNode; node != null; node = node.Previous())
        {
            sources.Remove(node.Element());
        }

        foreach (CodeElement source in sources)
        {                
            source.IsMoved = true;
            // The counterpart is flagged too, so both sides show the move.
            m_eMap.GetMappedElement(source, true).IsMoved = true;
        }
        return;

    }

    /// <summary>
    /// Works through the whole tree depth first. Each moved child with results adds one source
    /// block and one target block. A moved child with an empty result list adds nothing.
    /// </summary>
    private void CombineBlocks(CodeElement el, IComparedBlocks sourceBlocks, IComparedBlocks targetBlocks)
    {
        foreach (CodeElement child in el.Children)
        {
            CombineBlocks(child, sourceBlocks, targetBlocks);
            if (child.IsMoved)
            {
                List<StructureResult> comRes = child.kl();
                if (comRes.Count > 0)
                {                       
                    int i;
                    int sourceMin = comRes[0].SourceScope.StartLine;
                    int sourceMax = sourceMin;
                    int targetMin = comRes[0].TargetScope.StartLine;
                    int targetMax = targetMin;
                    for (i = 0; i < comRes.Count; ++i)
                    {
                        // An entry extends the block only if it starts exactly where the block
                        // currently ends, scanning in list order. Example: source scopes (5,8),
                        // (8,12), (20,25) give block 5..12.
                        if (comRes[i].SourceScope.StartLine == sourceMax)
                            sourceMax = comRes[i].SourceScope.EndLine;
                        if (comRes[i].TargetScope.StartLine == targetMax)
                            targetMax = comRes[i].TargetScope.EndLine;
                    }
                    // The source block and the target block share one result object, which pairs
                    // them.
                    IComparedBlockResult commonResult = new ComparedBlockResult(ComparisonState.Moved);
                    sourceBlocks.Add(new ComparedBlock(new BlockScope(sourceMin, sourceMax), commonResult));
                    targetBlocks.Add(new ComparedBlock(new BlockScope(targetMin, targetMax), commonResult));
                }
            }
        }
    }

    private void FindPairedElements(CodeElement parent, out List<CodeElement> sources, out List<CodeElement> targets)
    {
        sources = new List<CodeElement>();
        targets = new List<CodeElement>();

        // If parent isn't paired return
        if (m_eMap.GetMappedElement(parent, true) == null)
            return;

        foreach (CodeElement child in parent.Children)
        {
            CodeElement pair = m_eMap.GetMappedElement(child, true);
            if (pair != null)
            {
                sources.Add(child);
                targets.Add(pair);
            }
        }
    }
    

    /// <summary>
    /// One node in a chain of candidates that keep their order. Its cost adds up the cost of every
    /// node from the chain's start to here.
    /// </summary>
    private sealed class MoveCandidate
    {
        private readonly int cost;
        private readonly MoveCandidate parent;
        private readonly CodeElement sourceElement;
        private readonly CodeElement targetElement;

        public MoveCandidate(CodeElement sourceElement, CodeElement targetElement, MoveCandidate parent)
        {
            this.sourceElement = sourceElement;
            this.targetElement = targetElement;
            this.parent = parent;

            // Elements other than delegates, fields and imports get a base of 20, so they outweigh
            // one-line entries.
            if( sourceElement.Description.Type != ElementType.Delegate &&
                sourceElement.Description.Type != ElementType.Field &&
                sourceElement.Description.Type != ElementType.Import )
                cost = 20;

            cost += sourceElement.Scope.EndLine - sourceElement.Scope.StartLine +
                    targetElement.Scope.EndLine - targetElement.Scope.StartLine;
            if (parent != null)
                cost += parent.cost;
        }

        public CodeElement Element()
        {
            return sourceElement;
        }

        public CodeElement Target()
        {
            return targetElement;
        }

        public int Weight()
        {
            return cost;
        }

        public MoveCandidate Previous()
        {
            return parent;
        }
    }
}
