namespace JetBrains.MelbeTra.PsiGen
{
  public class GrammarEdge
  {
    private readonly GrammarNode myStart;
    private readonly GrammarNode myEnd;

    public GrammarEdge(GrammarNode start, GrammarNode end)
    {
      myStart = start;
      myEnd = end;
    }

    public GrammarNode getStart()
    {
      return myStart;
    }

    /// <summary>
    /// Edges are compared by their nodes, so an edge built again for the same pair is found in a
    /// derivation stack.
    /// </summary>
    public override bool Equals(object o)
    {
      GrammarEdge other = o as GrammarEdge;
      return other != null && Equals(myStart, other.myStart) && Equals(myEnd, other.myEnd);
    }

    public override int GetHashCode()
    {
      return (myStart == null ? 0 : myStart.GetHashCode()) * 31 + (myEnd == null ? 0 : myEnd.GetHashCode());
    }
  }
}
