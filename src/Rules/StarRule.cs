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
  /// Zero or more repetitions of the sub-rule, "( B )*".
  /// </summary>
  public class StarRule : MultiRule
  {
    public StarRule(Rule subRule)
      : base(subRule)
    {
    }

    public override bool firstHasEpsilon()
    {
      return true;
    }

    /// <summary>
    /// No phantom is sure to come first, since the repetition may be empty.
    /// </summary>
    public override string[] getPhantoms()
    {
      return new string[0];
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
      GetSubRule().First(result);
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
      var repeated = new HashSet<KSeq> { KSeq.Epsilon(k) };
      RuleUtil.AddRepetitions(k, GetSubRule(), repeated);
      result.addAll(repeated);
    }

    public override bool psiFirstHasEpsilon()
    {
      return true;
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      GetSubRule().PsiFirst(result);
    }

    /// <summary>
    /// One repetition when it holds the child of the role, none otherwise.
    /// </summary>
    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      return RuleUtil.GenerateOptionalCreation(GetSubRule(), printer, role, context);
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      var context = new VelocityContext();
      context.Put("lookahead", GeneratePsiLookahead(GetOwner().Grammar, GetSubRule().GetPsiFirst(), printer, false));
      context.Put("subrule", GetSubRule().generateGetChildRole(printer));
      return printer.ExpandTemplateToString("StarRule.GetChildRole", context);
    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("( ");
      GetSubRule().print(buffer);
      buffer.Append(" )*");
    }

    /// <summary>
    /// One branch for no repetition and one for two of them: the second pass appends the
    /// sub-rule's FIRST to the tails the first pass opened inside it, and the tails it opens itself
    /// stay open for what follows the loop.
    /// </summary>
    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      HashSet<NonterminalTail>[] res = NonterminalTail.SplitFuture(nonterminalTails, 2);
      Rule subrule = GetSubRule();
      subrule.updateTails(res[1]);
      subrule.updateTails(res[1]);
      NonterminalTail.MergeFutures(nonterminalTails, res);
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      string lookahead = helper.GenerateLookaheadCheck(GetSubRule().getFirst(), printer);
      // Nothing can start a repetition, so none is parsed.
      if (lookahead.Equals(""))
        return "";

      var context = new VelocityContext();
      context.Put("gettokentype", helper.GenerateGetTokenType(printer));
      context.Put("lookahead", lookahead);
      context.Put("labnull", generateLabelsNullification(helper, printer));
      context.Put("subrule", GetSubRule().generateParser(helper, printer));
      return printer.ExpandTemplateToString("StarRule.Parser", context);
    }

    public override Rule[] getFirstSubRules()
    {
      return new[] { GetSubRule() };
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitStarRule(this);
    }
  }
}
