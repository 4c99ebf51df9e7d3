using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A node of the grammar graph: a symbol or a rule. Edges run from the node that refers to
  /// another node, so the in-edges of a node lead to everything that uses it.
  /// </summary>
  public abstract class GrammarNode
  {
    /// <summary>
    /// Line of the grammar file the node comes from; 0 when unknown.
    /// </summary>
    public int SourceLine { get; set; }

    public abstract List<GrammarEdge> GetInEdges();
  }
}
