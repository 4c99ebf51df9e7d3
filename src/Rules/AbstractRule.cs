/*
 * Describes a rule with no body that matches nothing. Its terminal and PSI first sets stay empty,
 * and its first-k set holds only the epsilon sequence. It reports epsilon for the terminal first
 * set but not for the PSI one. The parser, child-role and create-element generators throw, so
 * generation must not reach this rule, while analysis, printing and visitor dispatch still work on
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public class AbstractRule : Rule
  {
    public override void First(HashSet<TerminalOccurence> result)
    {
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
      // Adds just the epsilon sequence of length k, which matches firstHasEpsilon returning true.
      result.Add(KSeq.Epsilon(k));
    }

    public override bool firstHasEpsilon()
    {
      return true;
    }

    public override string[] getPhantoms()
    {
      return new string[0];
    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("abstractRule");
    }

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {

    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      throw new System.Exception("AbstractRule.generateParser");
    }

    public override Rule[] getFirstSubRules()
    {
      return new Rule[0];
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      throw new System.Exception("AbstractRule.generateGetChildRole");
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      
    }

    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      throw new System.Exception("AbstractRule.generateCreateElementWithRole");
    }

    public override bool psiFirstHasEpsilon()
    {
      return false;
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitAbstractRule(this);
    }
  }
}
