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
  /// An optional part, "( B )?": parsed when the lookahead can start it.
  /// </summary>
  public class QuestionRule : Rule
  {
    public QuestionRule(Rule subRule)
      : base(subRule)
    {
      // Phantoms inside may reference labels that the missing part leaves null.
      subRule.setIsOptional(true);
    }

    public override bool firstHasEpsilon()
    {
      return true;
    }

    /// <summary>
    /// No phantom is sure to come first, since the part may be missing.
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
      GetSubRule().firstK(k, result);
      result.Add(KSeq.Epsilon(k));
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
    /// The part when it holds the child of the role, nothing otherwise.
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
      return printer.ExpandTemplateToString("QuestionRule.GetChildRole", context);
    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("( ");
      GetSubRule().print(buffer);
      buffer.Append(" )");
      buffer.Append(GetSuffix());
    }

    protected virtual string GetSuffix()
    {
      return "?";
    }

    /// <summary>
    /// One branch without the part and one with it.
    /// </summary>
    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      HashSet<NonterminalTail>[] res = NonterminalTail.SplitFuture(nonterminalTails, 2);
      GetSubRule().updateTails(res[1]);
      NonterminalTail.MergeFutures(nonterminalTails, res);
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      string lookahead = helper.GenerateLookaheadCheck(GetSubRule().getFirst(), printer);
      // Nothing can start the part, so it is never parsed.
      if (lookahead.Equals(""))
        return "";

      var context = new VelocityContext();
      context.Put("gettokentype", helper.GenerateGetTokenType(printer));
      context.Put("lookahead", lookahead);
      context.Put("subrule", GetSubRule().generateParser(helper, printer));
      return printer.ExpandTemplateToString(GetParserTemplateName(), AddParserContext(context));
    }

    protected virtual string GetParserTemplateName()
    {
      return "QuestionRule.Parser";
    }

    protected virtual VelocityContext AddParserContext(VelocityContext context)
    {
      return context;
    }

    public override Rule[] getFirstSubRules()
    {
      return new[] { GetSubRule() };
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitQuestionRule(this);
    }
  }
}
