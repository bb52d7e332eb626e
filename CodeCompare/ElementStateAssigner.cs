/*
 * Gives each code element one comparison state and pushes it down the tree, depth first. An
 * element whose results all share a state takes that state. Mixed results give Some, and no
 * results means the element inherits the parent's state. The result list is then cleared.
 */
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

static class ElementStateAssigner
{
    public static void AssignState(CodeElement root, ComparisonState state)
    {
        ComparisonState elementState = ComparisonState.None;
        foreach (StructureResult res in root.kl())
        {
            // Results in state None are passed over until a real state appears; the first later
            // difference ends the scan with Some.
            if (res.State != elementState && elementState != ComparisonState.None)
            {
                elementState = ComparisonState.Some;
                break;
            }
            else
                elementState = res.State;
        }
        if (elementState == ComparisonState.None)
            elementState = state;
        root.kk(elementState);
        root.kl().Clear();
        foreach (CodeElement child in root.Children)
            AssignState(child, elementState);
    }
}
