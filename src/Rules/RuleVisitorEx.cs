using System;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// Walks the whole rule tree and runs RoledRuleAction for every roled rule it meets.
  /// </summary>
  public class RuleVisitorEx : RuleVisitor
  {
    public Func<RoledRule, object> RoledRuleAction { get; set; }

    public override object VisitRoledRule(RoledRule r)
    {
      if (RoledRuleAction != null)
        RoledRuleAction(r);
      return VisitRule(r);
    }
  }
}
