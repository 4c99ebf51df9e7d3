/*
 * Forms the last level in a multilevel chain and handles the nonterminals that extend the base
 * nonterminal but are not claimed by any complex level. Its function name is the base parser
 * function name with "Simple" appended. Its FIRST set is the union of those nonterminals' FIRST
 * sets and is computed once. The generated body is an OR over the same nonterminals.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;

namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  public class SimpleParsingLevel : ParsingLevel
  {
    private readonly Nonterminal myNonterminal;
    /// <summary>
    /// Live list owned by the multilevel generator, so the filtering below sees levels added after
    /// construction.
    /// </summary>
    private readonly List<ParsingLevel> myOtherLevels;
    private readonly IParserBodyGenerator myParserBodyGenerator;
    private readonly string myParsingFunctionName;

    /// <summary>
    /// Filled on the first GetFirst call and never recomputed, even if levels are added afterwards.
    /// </summary>
    private HashSet<TerminalOccurence> myCachedFirst;

    public SimpleParsingLevel(Nonterminal nonterminal, List<ParsingLevel> otherLevels)
    {
      myParserBodyGenerator = new MyParserBodyGenerator(this);
      myNonterminal = nonterminal;
      myOtherLevels = otherLevels;
      myParsingFunctionName = myNonterminal.GetParserFunctionName() + "Simple";
    }

    public override HashSet<TerminalOccurence> GetFirst()
    {
      if (myCachedFirst == null)
      {
        myCachedFirst = new HashSet<TerminalOccurence>();
        foreach (Nonterminal nonterminal in getSimpleNonterminals())
        {
          nonterminal.First(myCachedFirst);
        }
      }
      return myCachedFirst;
    }

    public override IParserBodyGenerator GetParserBodyGenerator()
    {
      return myParserBodyGenerator;
    }

    public override string GetParsingFunctionName()
    {
      return myParsingFunctionName;
    }

    /// <summary>
    /// Keeps an extending nonterminal only if no complex level in the list contains it, and
    /// preserves the order of GetExtendingNonterminals.
    /// </summary>
    private Nonterminal[] getSimpleNonterminals()
    {
      Nonterminal[] nonterminals = myNonterminal.GetExtendingNonterminals();
      List<Nonterminal> result = new List<Nonterminal>();
      foreach (var extendingNonterminal in nonterminals)
      {
        if (myOtherLevels.OfType<ComplexParsingLevel>().Any(x => x.contains(extendingNonterminal))) continue;
        result.Add(extendingNonterminal);
      }
      return result.ToArray();
    }

    private class MyParserBodyGenerator : IParserBodyGenerator
    {
      private readonly SimpleParsingLevel mySimpleParsingLevel;

      public MyParserBodyGenerator(SimpleParsingLevel simpleParsingLevel)
      {
        mySimpleParsingLevel = simpleParsingLevel;
      }

      public string GetParsingFunctionName()
      {
        return mySimpleParsingLevel.myParsingFunctionName;
      }

      public string GenerateParserBody(IGeneratorHelper helper, CodeWriter printer)
      {
        Nonterminal[] nonterminals = mySimpleParsingLevel.getSimpleNonterminals();
        List<Rule> rules = new List<Rule>();
        foreach (Nonterminal nonterminal in nonterminals)
        {
          rules.Add(new NonterminalRule(nonterminal));
        }
        // The OR node is skipped in the tree and owned by the base nonterminal, so each
        // alternative is parsed as part of that nonterminal.
        OrRule orRule = new OrRule(rules.ToArray());
        orRule.setSkipInTree(true);
        orRule.Owner = mySimpleParsingLevel.myNonterminal;

        return orRule.generateParser(helper, printer);
      }
    }
  }
}
