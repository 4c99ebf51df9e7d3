using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  /// <summary>
  /// One level of binary operators. Its function parses the next level and then, while the
  /// lookahead can continue one of the level's elements after the element's leading operand, wraps
  /// what was parsed so far into that element and parses the rest of it. Inside that rest the
  /// multilevel nonterminal is parsed by the next level for a left-associative element (the loop
  /// takes the following operators) and by this level again for a right-associative one.
  /// </summary>
  public class ComplexParsingLevel : ParsingLevel
  {
    private readonly Nonterminal myNonterminal;
    private readonly string myName;
    private readonly LevelElement[] myElements;
    private readonly IParserBodyGenerator myParserBodyGenerator;

    public ComplexParsingLevel(Nonterminal nonterminal, string name, LevelElement[] elements)
    {
      myNonterminal = nonterminal;
      myName = name;
      myElements = elements;
      myParserBodyGenerator = new MyParserBodyGenerator(this);
    }

    public bool contains(Nonterminal nt)
    {
      return myElements.Any(element => element.Nonterminal.Equals(nt));
    }

    /// <summary>
    /// Every expression of this level starts with an operand of the next one.
    /// </summary>
    public override HashSet<TerminalOccurence> GetFirst()
    {
      return Next.GetFirst();
    }

    public override IParserBodyGenerator GetParserBodyGenerator()
    {
      return myParserBodyGenerator;
    }

    /// <summary>
    /// The nonterminal's parser name followed by the level's name, e.g. parseExpressionAdditive.
    /// </summary>
    public override string GetParsingFunctionName()
    {
      return myNonterminal.GetParserFunctionName() + myName.FirstUpper();
    }

    private class MyParserBodyGenerator : IParserBodyGenerator
    {
      private readonly ComplexParsingLevel myLevel;

      public MyParserBodyGenerator(ComplexParsingLevel level)
      {
        myLevel = level;
      }

      public string GetParsingFunctionName()
      {
        return myLevel.GetParsingFunctionName();
      }

      public string GenerateParserBody(IGeneratorHelper helper, CodeWriter printer)
      {
        Nonterminal nonterminal = myLevel.myNonterminal;
        string nextName = myLevel.Next.GetParsingFunctionName();

        // The leading operand: the nonterminal with its own parameters, parsed by the next level
        // and kept out of the tree.
        var arguments = nonterminal.Parameters.Select(parameter => parameter.getName()).ToArray();
        var operand = new NonterminalRule(nonterminal, null, arguments, null, null);
        operand.setSkipInTree(true);

        var sb = new StringBuilder();
        sb.Append(operand.generateParser(new RenamingGeneratorHelper(helper, nonterminal, nextName), printer)).Append("\n");
        sb.Append("result = (CompositeElement) tempParsingResult;\n");

        var alternatives = new List<Rule>();
        bool loop = false;
        foreach (LevelElement element in myLevel.myElements)
        {
          bool rightAssociative = element.Associativity == LevelElement.RIGHTA;
          string operandName = rightAssociative ? myLevel.GetParsingFunctionName() : nextName;
          alternatives.Add(new ElementRestRule(element.Nonterminal, nonterminal, operandName));
          loop = loop || !rightAssociative;
        }

        var chain = new StringBuilder();
        bool none = OrRule.GenerateAlternatives(alternatives, chain, new HashSet<Symbol>(), helper, printer,
                                                nonterminal.Grammar, true);
        if (none)
          return sb.ToString();

        // Right-associative elements take the rest of the expression through the recursion, so
        // only a level with a left-associative element loops.
        if (loop)
        {
          sb.Append("while (true) {\n");
          sb.Append(chain);
          sb.Append(" else {\nbreak;\n}\n");
          sb.Append("}\n");
        }
        else
        {
          sb.Append(chain).Append("\n");
        }
        return sb.ToString();
      }
    }

    /// <summary>
    /// Calls to one nonterminal's parser go to another function; everything else is unchanged.
    /// </summary>
    private class RenamingGeneratorHelper : DelegatingGeneratorHelper
    {
      private readonly Nonterminal myNonterminal;
      private readonly string myName;

      public RenamingGeneratorHelper(IGeneratorHelper helper, Nonterminal nonterminal, string name)
        : base(helper)
      {
        myNonterminal = nonterminal;
        myName = name;
      }

      public override string GenerateNonterminalParserName(Nonterminal nt, CodeWriter printer)
      {
        if (!myNonterminal.Equals(nt))
          return base.GenerateNonterminalParserName(nt, printer);
        return myName;
      }
    }

    /// <summary>
    /// The part of a level element's rule after its leading operand, as one alternative of the
    /// level's loop. Its parser wraps the current result into a new element of the level element,
    /// parses the rest into it and leaves the new element in tempParsingResult. The element's own
    /// sub-rules are only read, never re-parented.
    /// </summary>
    private class ElementRestRule : Rule
    {
      private readonly Nonterminal myElement;
      private readonly Nonterminal myMultilevel;
      private readonly string myOperandFunctionName;

      public ElementRestRule(Nonterminal element, Nonterminal multilevel, string operandFunctionName)
      {
        myElement = element;
        myMultilevel = multilevel;
        myOperandFunctionName = operandFunctionName;
        Owner = element;
      }

      /// <summary>
      /// The leading operand and what comes after it in the element's rule.
      /// </summary>
      private Rule GetLeadingRule()
      {
        Rule rule = myElement.Rule;
        return rule is SequenceRule && rule.SubRules.Any() ? rule.SubRules[0] : rule;
      }

      /// <summary>
      /// A private nonterminal in the rest is inlined (into a copy), so that the multilevel
      /// nonterminal inside it is parsed by the level too.
      /// </summary>
      private List<Rule> GetRest()
      {
        Rule rule = myElement.Rule;
        var result = new List<Rule>();
        if (!(rule is SequenceRule))
          return result;
        foreach (Rule subRule in rule.SubRules.Skip(1))
        {
          var nonterminalRule = subRule as NonterminalRule;
          if (nonterminalRule == null || !nonterminalRule.GetNonterminal().IsPrivate)
          {
            result.Add(subRule);
            continue;
          }
          Rule expanded = subRule.expandPrivateNonterminals(new ParameterBinding(), new Stack<NonterminalRule>());
          if (expanded != null)
            result.Add(expanded);
        }
        return result;
      }

      public override bool firstHasEpsilon()
      {
        return GetRest().All(rule => rule.firstHasEpsilon());
      }

      public override string[] getPhantoms()
      {
        return new string[0];
      }

      public override void First(HashSet<TerminalOccurence> result)
      {
        foreach (Rule rule in getFirstSubRules())
          rule.First(result);
      }

      public override void firstK(int k, HashSet<KSeq> result)
      {
      }

      public override bool psiFirstHasEpsilon()
      {
        return false;
      }

      public override void PsiFirst(HashSet<Symbol> result)
      {
      }

      public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
      {
        return "";
      }

      public override string generateGetChildRole(CodeWriter printer)
      {
        return "";
      }

      public override void print(StringBuilder buffer)
      {
        foreach (Rule rule in GetRest())
        {
          buffer.Append(" ");
          rule.print(buffer);
        }
      }

      public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
      {
      }

      public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
      {
        var sb = new StringBuilder();
        sb.Append("tempParsingResult = result;\n");
        sb.Append(myElement.GenerateElementCreation(printer)).Append("\n");
        var leadingLabels = new List<Label>();
        GetLeadingRule().labels(leadingLabels);
        foreach (Label label in leadingLabels)
          sb.Append(generateLabel(label, printer)).Append("\n");
        sb.Append(generateTreeAdd(printer)).Append("\n");
        IGeneratorHelper operandHelper = new RenamingGeneratorHelper(helper, myMultilevel, myOperandFunctionName);
        foreach (Rule rule in GetRest())
          sb.Append(rule.generateParser(operandHelper, printer)).Append("\n");
        sb.Append("tempParsingResult = result;\n");
        return sb.ToString();
      }

      public override Rule[] getFirstSubRules()
      {
        var result = new List<Rule>();
        foreach (Rule rule in GetRest())
        {
          result.Add(rule);
          if (!rule.firstHasEpsilon())
            break;
        }
        return result.ToArray();
      }
    }
  }
}
