using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// One or more repetitions of the sub-rule, "( B )+".
  /// </summary>
  public class PositiveStarRule : MultiRule
  {
    public PositiveStarRule(Rule subRule)
      : base(subRule)
    {
    }

    public override bool firstHasEpsilon()
    {
      return GetSubRule().firstHasEpsilon();
    }

    public override string[] getPhantoms()
    {
      return GetSubRule().getPhantoms();
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
      GetSubRule().First(result);
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
      var repeated = new HashSet<KSeq>();
      RuleUtil.AddRepetitions(k, GetSubRule(), repeated);
      result.addAll(repeated);
    }

    public override bool psiFirstHasEpsilon()
    {
      return GetSubRule().psiFirstHasEpsilon();
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      GetSubRule().PsiFirst(result);
    }

    /// <summary>
    /// The one repetition that must be there; it holds the child of the role unless the child has
    /// already been added before.
    /// </summary>
    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      return GetSubRule().generateCreateElementWithRole(printer, context.ChildHasBeenAdded ? null : role, context);
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      Grammar grammar = GetOwner().Grammar;
      HashSet<Symbol> psiFirst = GetSubRule().GetPsiFirst();
      var context = new VelocityContext();
      context.Put("lookahead1", GeneratePsiLookahead(grammar, psiFirst, printer, false));
      context.Put("subrule", GetSubRule().generateGetChildRole(printer));
      context.Put("lookahead2", GeneratePsiLookahead(grammar, psiFirst, printer, false));
      return printer.ExpandTemplateToString("PositiveStarRule.GetChildRole", context);
    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("( ");
      GetSubRule().print(buffer);
      buffer.Append(" )+");
    }

    /// <summary>
    /// Two passes: the second appends the sub-rule's FIRST to the tails the first opened inside it,
    /// and the tails it opens itself stay open for what follows the loop.
    /// </summary>
    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      Rule subrule = GetSubRule();
      subrule.updateTails(nonterminalTails);
      subrule.updateTails(nonterminalTails);
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      string lookahead = helper.GenerateLookaheadCheck(GetSubRule().getFirst(), printer);
      // Nothing can start another repetition, so only the one that must be there is parsed.
      if (lookahead.Equals(""))
        return GetSubRule().generateParser(helper, printer);

      var context = new VelocityContext();
      context.Put("gettokentype", helper.GenerateGetTokenType(printer));
      context.Put("lookahead", lookahead);
      context.Put("labnull", generateLabelsNullification(helper, printer));
      context.Put("subrule", GetSubRule().generateParser(helper, printer));
      return printer.ExpandTemplateToString("PositiveStarRule.Parser", context);
    }

    public override Rule[] getFirstSubRules()
    {
      return new[] { GetSubRule() };
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitPositiveStarRule(this);
    }
  }
}
