/*
 * Builds a chain of parsing levels for one nonterminal and emits the parser functions for them.
 * Each addLevel call appends a complex level, links the previous last level to it, and points the
 * new level at the shared simple level, so the chain always ends at the simple level.
 * generateParsers writes an entry function, then one function per complex level in order, then the
 * simple level's function. The entry function's body forwards to the first level, which is the
 * simple level when no complex level was added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;

namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  public class MultilevelParserGenerator
  {
    /// <summary>
    /// Complex levels in insertion order, without the simple level; this same list instance is
    /// handed to the simple level, so levels added later are visible to it.
    /// </summary>
    private readonly List<ParsingLevel> myLevels;
    private readonly Nonterminal myNonterminal;
    private readonly MyParserBodyGenerator myParserBodyGenerator;
    private readonly SimpleParsingLevel mySimpleParsingLevel;

    public MultilevelParserGenerator(Nonterminal nonterminal)
    {
      myParserBodyGenerator = new MyParserBodyGenerator(this);
      myNonterminal = nonterminal;
      myLevels = new List<ParsingLevel>();
      // Gives the nonterminal a back-reference to the generator that owns its levels.
      myNonterminal.MultilevelParserGenerator = this;
      mySimpleParsingLevel = new SimpleParsingLevel(myNonterminal, myLevels);
    }

    /// <summary>
    /// Rewires the chain on every call: after adding A and then B, A points to B and B points to
    /// the simple level.
    /// </summary>
    public void addLevel(string name, LevelElement[] elements)
    {
      ParsingLevel prev = null;
      if (myLevels.Any())
      {
        prev = myLevels[myLevels.Count - 1];
      }
      ParsingLevel level = new ComplexParsingLevel(myNonterminal, name, elements);
      myLevels.Add(level);
      level.SetNext(mySimpleParsingLevel);
      if (prev != null)
      {
        prev.SetNext(level);
      }
    }

    /// <summary>
    /// Returns a copy with the simple level appended last, so index 0 is the first complex level,
    /// or the simple level if the list is empty.
    /// </summary>
    public ParsingLevel[] getLevels()
    {
      List<ParsingLevel> result = new List<ParsingLevel>(myLevels);
      result.Add(mySimpleParsingLevel);
      return result.ToArray();
    }

    public string generateParsers(IGeneratorHelper helper, CodeWriter printer)
    {
      StringBuilder buffer = new StringBuilder();
      buffer.Append(myNonterminal.GenerateParserFunction(myParserBodyGenerator, true, helper, printer));
      for (int i = 0; i < myLevels.Count(); i++)
      {
        ParsingLevel level = myLevels[i];
        // Complex levels are the only functions generated with false for the second argument; the
        // entry and simple functions pass true.
        buffer.Append(myNonterminal.GenerateParserFunction(level.GetParserBodyGenerator(), false, helper, printer));
      }
      buffer.Append(myNonterminal.GenerateParserFunction(mySimpleParsingLevel.GetParserBodyGenerator(), true, helper, printer));
      return buffer.ToString();
    }

    private class MyParserBodyGenerator : IParserBodyGenerator
    {
      private MultilevelParserGenerator myMultilevelParserGenerator;

      public MyParserBodyGenerator(MultilevelParserGenerator multilevelParserGenerator)
      {
        MultilevelParserGenerator = multilevelParserGenerator;
      }

      public MultilevelParserGenerator MultilevelParserGenerator { get => myMultilevelParserGenerator; private set => myMultilevelParserGenerator = value; }

      public string GetParsingFunctionName()
      {
        return MultilevelParserGenerator.myNonterminal.GetParserFunctionName();
      }

      /// <summary>
      /// Builds a rule that parses the nonterminal itself, passing each of its parameter names
      /// through as an argument and skipping the node in the tree. The wrapping helper then renames
      /// the call target to level 0's function, so the entry function just forwards to the first
      /// level.
      /// </summary>
      public string GenerateParserBody(IGeneratorHelper helper, CodeWriter printer)
      {
        string delegateGenerationName = MultilevelParserGenerator.getLevels()[0].GetParserBodyGenerator().
                                                                  GetParsingFunctionName();

        NonterminalParameter[] ntParameters = MultilevelParserGenerator.myNonterminal.Parameters;
        List<string> delegationArguments = new List<string>();
        foreach (var nonterminalParameter in ntParameters)
        {
          delegationArguments.Add(nonterminalParameter.getName());
        }
        NonterminalRule parseNonterminal =
          new NonterminalRule(MultilevelParserGenerator.myNonterminal, null, delegationArguments.ToArray(), null, null);
        parseNonterminal.setSkipInTree(true);

        return parseNonterminal.generateParser(
          new MyDelegatingGeneratorHelper(helper, this, delegateGenerationName), printer);
      }

      /// <summary>
      /// Changes only the parser name looked up for this generator's own nonterminal; lookups for
      /// every other nonterminal go to the wrapped helper.
      /// </summary>
      private class MyDelegatingGeneratorHelper : DelegatingGeneratorHelper
      {
        private readonly MyParserBodyGenerator myParserBodyGenerator;
        private readonly string myParsingFunctionName;

        public MyDelegatingGeneratorHelper(IGeneratorHelper helper, MyParserBodyGenerator parserBodyGenerator,
                                           string parsingFunctionName) : base(helper)
        {
          myParserBodyGenerator = parserBodyGenerator;
          myParsingFunctionName = parsingFunctionName;
        }


        public override string GenerateNonterminalParserName(Nonterminal nt, CodeWriter printer)
        {
          if (!myParserBodyGenerator.MultilevelParserGenerator.myNonterminal.Equals(nt))
          {
            return base.GenerateNonterminalParserName(nt, printer);
          }
          return myParsingFunctionName;
        }
      }
    }
  }
}
