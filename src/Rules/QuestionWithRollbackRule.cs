using JetBrains.MelbeTra.PsiGen.Generator;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// An optional part with rollback, "( B )??": when parsing the part fails, the parser returns to
  /// where the part started and goes on without it.
  /// </summary>
  public class QuestionWithRollbackRule : QuestionRule
  {
    public QuestionWithRollbackRule(Rule subRule)
      : base(subRule)
    {
    }

    protected override string GetSuffix()
    {
      return "??";
    }

    protected override string GetParserTemplateName()
    {
      return "QuestionWithRollbackRule.Parser";
    }

    /// <summary>
    /// The mark variable is numbered by the rollback parts around this one, so nested parts do not
    /// declare the same local.
    /// </summary>
    protected override VelocityContext AddParserContext(VelocityContext context)
    {
      int depth = 0;
      for (Rule rule = getParentRule(); rule != null; rule = rule.getParentRule())
      {
        if (rule is QuestionWithRollbackRule)
          depth++;
      }
      context.Put("mark", "rollbackMark" + depth);
      return context;
    }
  }
}
