/*
 * Represents an empty production that contributes no terminals or PSI symbols and reports epsilon
 * for both first sets, with the epsilon sequence as its whole first-k set. Every generation method
 * returns an empty string, so a parent that splices its output into a template inserts no code,
 * and print shows the rule as <NOT_DEFINED>.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public class EmptyRule : Rule
  {
    public override void First(HashSet<TerminalOccurence> result)
    {
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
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

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {

    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("<NOT_DEFINED>");
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      return "";
    }

    public override Rule[] getFirstSubRules()
    {
      return new Rule[0];
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      return "";
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {

    }

    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      return "";
    }

    public override bool psiFirstHasEpsilon()
    {
      // Unlike AbstractRule, which answers false here, this rule is nullable in the PSI first set
      // as well.
      return true;
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitEmptyRule(this);
    }
  }
}
