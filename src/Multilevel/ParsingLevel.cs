using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  /// <summary>
  /// One parsing function of a multilevel nonterminal; levels are chained, each falling through to
  /// the next one.
  /// </summary>
  public abstract class ParsingLevel
  {
    protected ParsingLevel Next { get; private set; }

    public void SetNext(ParsingLevel next)
    {
      Next = next;
    }

    public abstract HashSet<TerminalOccurence> GetFirst();

    public abstract IParserBodyGenerator GetParserBodyGenerator();

    public abstract string GetParsingFunctionName();
  }
}
