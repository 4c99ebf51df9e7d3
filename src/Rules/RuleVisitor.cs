/*
 * Provides a default walk over rule trees in which each visit method falls back to a more general
 * one, ending at VisitRule. VisitRule calls accept with this visitor on every sub rule and returns
 * null. Terminal, nonterminal and phantom rules route through VisitRoledRule, and star and
 * positive star rules route through VisitMultiRule. Overriding one of those general methods
 * therefore also changes how the more specific kinds are handled.
 */
using System;

namespace JetBrains.MelbeTra.PsiGen.Rules {
  public abstract class RuleVisitor {
    public virtual Object VisitRule(Rule r) {
      foreach (var subRule in r.SubRules) {
        subRule.accept(this);
      }
      return null;
    }

    /// <summary>
    /// Not virtual, unlike the others, so it always forwards straight to VisitRule.
    /// </summary>
    public Object VisitAbstractRule(AbstractRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitEmptyRule(EmptyRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitErrorIfNonNullRule(ErrorIfNonNullRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitListRule(ListRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitMultiRule(MultiRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitNonterminalRule(NonterminalRule r) {
      return VisitRoledRule(r);
    }

    public virtual Object VisitNotDefinedRule(NotDefinedRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitOrRule(OrRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitPhantomRule(PhantomRule r) {
      return VisitRoledRule(r);
    }

    public virtual Object VisitPositiveStarRule(PositiveStarRule r) {
      return VisitMultiRule(r);
    }

    public virtual Object VisitQuestionRule(QuestionRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitRoledRule(RoledRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitSequenceRule(SequenceRule r) {
      return VisitRule(r);
    }

    public virtual Object VisitStarRule(StarRule r) {
      return VisitMultiRule(r);
    }

    public virtual Object VisitTerminalRule(TerminalRule r) {
      return VisitRoledRule(r);
    }
  }
}
