/*
 * Builds the source text of an "add … After" write method and its prototype. generate starts from
 * the prototype template context. When the grammar path has a single element, it collects the rule
 * paths that lead from the start nonterminal's rule to the roles named by that element. From the
 * single path found it takes the last rule and the multi-rule that contains it. It then walks the
 * whole start rule with MyRuleVisitor and puts the visitor's output into the "rule" slot of the
 * "AddAfter" template. The visitor and its base share a before/in/after state, so code is emitted
 * only up to the end of the containing multi-rule.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
    public class GeneratedAdderAfter : GeneratedWriteMethodBase
    {
        /// <summary>
        /// The method name is "add" + name + "After" passed through capitalizeMethodName, so a name
        /// of "Item" starts as "addItemAfter". The grammar path and source line come from the
        /// getter, so the adder targets the same child the getter reads.
        /// </summary>
        public GeneratedAdderAfter(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType,
                                   GeneratedMethod getter)
            : base(startNonterminal, TargetLanguage.capitalizeMethodName("add" + name + "After"), returnType,
                   getter.GrammarPath, getter.SourceLine)
        {
        }

        /// <summary>
        /// Climbs parent links from the leaf rule toward containingRule and returns the last rule
        /// reached below it, stopping early at the first OrRule. For leaf R in sequence S in star
        /// M, the walk visits R, then S, then stops at M and returns S. If S's parent were an
        /// OrRule O under M, the walk would break at O and still return S. If rule itself is an
        /// OrRule, rule is returned.
        /// </summary>
        private static Rule getRuleToCreate(Rule rule, MultiRule containingRule)
        {
            Rule curRule = rule;
            Rule result = curRule;
            while (curRule != containingRule)
            {
                if (curRule is OrRule) break;
                result = curRule;
                curRule = curRule.getParentRule();
            }
            return result;
        }

        /// <summary>
        /// Reports a warning at this method's source line, with reason appended directly after the
        /// fixed message text.
        /// </summary>
        private void generateUnsupportedWarning(string reason)
        {
            myStartNonterminal.Grammar.GetDiagnostics().addWarning(SourceLine,
                                                                   "Generation of complex AddAfter method is not supported yet. Details:" +
                                                                   reason);
        }

        public override string generate(CodeWriter writer)
        {
            VelocityContext context = GetContextForPrototype();
            Grammar.Path path = GrammarPath;
            // Only a one-element path, where the child sits directly in the start nonterminal,
            // reaches the visitor. Longer paths only set "kind" and leave "rule" unset in the
            // template context.
            if (path.PathElements.Count > 1)
            {
                context.Put("kind", "unsupported");
            }
            else
            {
                // HashSet<List<Rule>> compares lists by reference, so two paths with equal
                // contents are both kept. Each path runs from the start rule down to a rule
                // bearing one of the roles, and that rule is its last element.
                var paths = new HashSet<List<Rule>>();
                var roles = myStartNonterminal.GetRolesByConstantName(GrammarPath.LastElement.ChildRole);
                myStartNonterminal.Rule.FindPathsToRoles(paths, roles);
                if (paths.Count == 0)
                {
                    // A role that cannot be reached from the start rule stops generation with an
                    // exception rather than with a diagnostic.
                    throw new System.ExecutionEngineException("Can't find any path to roles");
                }
                if (paths.Count() > 1)
                {
                }
                else
                {
                    List<Rule> rules = paths.First();
                    // The last rule on the path carries the role. The multi-rule around it is the
                    // repetition the visitor treats as the rule of interest.
                    Rule rule = rules[rules.Count - 1];
                    MultiRule containingMultirule = rule.getContainingMultiRule();
                    if (containingMultirule == null)
                    {
                        // The error is recorded, but the "AddAfter" template is still expanded
                        // below, without a "rule" slot.
                        myStartNonterminal.Grammar.GetDiagnostics().addError(SourceLine,
                                                                             "Cannot find containing multi rule");
                    }
                    else
                    {
                        var visitor = new MyRuleVisitor(paths,
                                                        new GenerationContext(writer, context),
                                                        containingMultirule,
                                                        rule, this);
                        // The walk starts at the start rule, not at the multi-rule, so that code
                        // advancing past the children before the rule of interest is emitted too.
                        context.Put("rule", myStartNonterminal.Rule.accept(visitor));
                    }
                }
            }

            return writer.ExpandTemplateToString("AddAfter", context);
        }

        public override bool isSemantic()
        {
            return true;
        }

        public override string generatePrototype(CodeWriter writer)
        {
            return writer.ExpandTemplateToString("AdderPrototype", GetContextForPrototype());
        }

        /// <summary>
        /// Extends the base visitor so that the repetition rule equal to the rule of interest
        /// switches the shared state to "in" and emits insertion code. Roled rules emit advance
        /// code guarded by a lookahead.
        /// </summary>
        private class MyRuleVisitor : RuleVisitorBase
        {
            private readonly Rule myRule;
            private readonly MultiRule myRuleOfInterest;
            private readonly Rule myRuleToCreate;

            /// <summary>
            /// Leaf rules that can end the rule of interest, filled once in the constructor. A
            /// roled rule found here gets "last" set to "yes" in its template context.
            /// </summary>
            private readonly HashSet<Rule> myTrailingRules = new HashSet<Rule>();

            public MyRuleVisitor(HashSet<List<Rule>> pathSet, GenerationContext context,
                                 MultiRule ruleOfInterest, Rule rule, GeneratedWriteMethodBase owner)
                : base(pathSet, context, owner)
            {
                myRule = rule;
                myRuleOfInterest = ruleOfInterest;
                // Computed once per visitor and reused by every visit method that fills a "create"
                // slot.
                myRuleToCreate = getRuleToCreate(rule, ruleOfInterest);
                myRuleOfInterest.GetTrailingLeafRules(myTrailingRules);
            }

            /// <summary>
            /// Rules after the rule of interest produce nothing. Rules before it produce advance
            /// code with only type, element type and lookahead set. Rules inside it also get the
            /// "last" flag, and the single rule equal to myRule additionally gets "match" and the
            /// creation code. All three non-empty outcomes expand the same "AddAfter.PsiAdvance"
            /// template, and they differ only in the keys put into the context.
            /// </summary>
            public override object VisitRoledRule(RoledRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                Symbol symbol = r.GetReferencedSymbol();
                var context = new VelocityContext();
                context.Put("type", myOwner.getReturnType().Item1.GetGeneratedText());
                context.Put("eltype", symbol.GetQualifiedElementType());
                var psiFirst = new HashSet<Symbol>();
                // A nonterminal is recognised by any of the leaves that extend it, so the
                // lookahead covers all of them. A terminal symbol is its own lookahead.
                if (symbol is Nonterminal)
                {
                    ((Nonterminal) symbol).GetAllExtendingLeaves(psiFirst);
                }
                else
                {
                    psiFirst.Add(symbol);
                }
                context.Put("lookahead", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true));
                // In the before state, "last", "match" and "create" are never put, so the template
                // sees them as absent.
                if (isBeforeRuleOfInterest())
                {
                    return myContext.getCodeWriter().ExpandTemplateToString("AddAfter.PsiAdvance", context);
                }
                context.Put("last", myTrailingRules.Contains(r) ? "yes" : "");
                // Only the leaf at the end of the found path receives "match" and "create". Other
                // roled rules inside the rule of interest get just the advance code.
                if (r.Equals(myRule))
                {
                    context.Put("match", "yes");
                    context.Put("create",
                                generateRuleCreation(myRuleToCreate, myRule));
                    return myContext.getCodeWriter().ExpandTemplateToString("AddAfter.PsiAdvance", context);
                }
                return myContext.getCodeWriter().ExpandTemplateToString("AddAfter.PsiAdvance", context);
            }

            /// <summary>
            /// The subrule is visited between enterRuleOfInterest and leaveRuleOfInterest, so roled
            /// rules inside it see the "in" state. After the leave, the nesting count drops back
            /// and the state becomes "after", and later siblings then return empty text. The
            /// creation code is built for myRuleToCreate, the highest rule between the leaf and
            /// this star.
            /// </summary>
            public override object VisitPositiveStarRule(PositiveStarRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                HashSet<Symbol> psiFirst = r.GetSubRule().GetPsiFirst();
                var context = new VelocityContext();
                context.Put("lookahead", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true));
                if (r.Equals(myRuleOfInterest))
                {
                    enterRuleOfInterest();
                    context.Put("create",
                                generateRuleCreation(myRuleToCreate, myRule));
                }
                context.Put("subrule", r.GetSubRule().accept(this));
                if (r.Equals(myRuleOfInterest))
                {
                    leaveRuleOfInterest();
                }
                context.Put("type", myOwner.getReturnType().Item1.GetGeneratedText());
                return myContext.getCodeWriter().ExpandTemplateToString("PositiveStarRule.AddAfter", context);
            }

            /// <summary>
            /// Follows the same enter, visit, leave order as VisitPositiveStarRule but expands
            /// "StarRule.AddAfter". Here "type" is put before the subrule is visited, which does
            /// not depend on state.
            /// </summary>
            public override object VisitStarRule(StarRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                HashSet<Symbol> psiFirst = r.GetSubRule().GetPsiFirst();
                var context = new VelocityContext();
                context.Put("lookahead", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true));
                if (r.Equals(myRuleOfInterest))
                {
                    enterRuleOfInterest();
                    context.Put("create",
                                generateRuleCreation(myRuleToCreate, myRule));
                }
                context.Put("type", myOwner.getReturnType().Item1.GetGeneratedText());
                context.Put("subrule", r.GetSubRule().accept(this));
                if (r.Equals(myRuleOfInterest))
                {
                    leaveRuleOfInterest();
                }
                return myContext.getCodeWriter().ExpandTemplateToString("StarRule.AddAfter", context);
            }

            /// <summary>
            /// A list keeps element, separator, element: with no anchor the new element goes first,
            /// followed by a separator when the list has an element; after an anchor, a separator and
            /// then the new element are inserted.
            /// </summary>
            public override object VisitListRule(ListRule r)
            {
                // Any list other than the rule of interest falls back to the base expansion, which
                // uses the "ListRule.GetChildRole" template.
                if (!r.Equals(myRuleOfInterest)) return base.VisitListRule(r);
                var context = new VelocityContext();
                context.Put("lookahead", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, r.GetSubRule().GetPsiFirst(), myContext.getCodeWriter(), true));
                // The separator lookahead lets the generated code tell an element apart from the
                // separator that follows it.
                context.Put("separatorlookahead", Rule.GeneratePsiLookahead(r.getSeparator(), myContext.getCodeWriter(), true));
                enterRuleOfInterest();
                context.Put("create", generateRuleCreation(myRuleToCreate, myRule));
                // The separator's creation code is built by the same recursive routine as the
                // element's, with myRule as the leaf to match.
                context.Put("separator", generateRuleCreation(r.getSeparatorRule(), myRule));
                // The element subrule is visited twice, before and after the separator, for the
                // first element and for elements that follow a separator. All three visits happen
                // in the "in" state, because the nesting count stays at 1 until
                // leaveRuleOfInterest.
                context.Put("subrule1", r.GetSubRule().accept(this));
                context.Put("seprule", r.getSeparatorRule().accept(this));
                context.Put("subrule2", r.GetSubRule().accept(this));
                leaveRuleOfInterest();
                return myContext.getCodeWriter().ExpandTemplateToString("ListRule.AddAfter", context);
            }

            /// <summary>
            /// Builds an if / else-if chain with one branch per alternative whose lookahead is
            /// non-empty, and drops alternatives with an empty lookahead. With three alternatives
            /// where the second has no lookahead, the result is "if (next != null &amp;&amp; (L1))
            /// {…}" followed by " else if (next != null &amp;&amp; (L3)) {…}". There is no state
            /// check at the top, and visiting an alternative can change the shared state.
            /// Alternatives visited after that see the "after" state, and the visit methods that
            /// check it return empty text for their bodies.
            /// </summary>
            public override object VisitOrRule(OrRule r)
            {
                List<Rule> subRules = r.SubRules;
                var actionList = new List<string>();
                bool first = true;

                for (int i = 0; i < subRules.Count(); i++)
                {
                    Rule subruler = subRules[i];
                    HashSet<Symbol> psiFirst = subruler.GetPsiFirst();
                    var bracket = new StringBuilder();
                    string lookahead = Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true);
                    if (!lookahead.Equals(""))
                    {
                        // The flag turns false only once a branch has been added, so the first
                        // emitted branch never gets the " else " prefix, even when earlier
                        // alternatives were skipped.
                        if (!first)
                        {
                            bracket.Append(" else ");
                        }
                        bracket.Append("if (next != null && (");
                        bracket.Append(lookahead);
                        bracket.Append(")) {\n");
                        bracket.Append(subruler.accept(this) + "\n");
                        bracket.Append("}\n");
                        actionList.Add(bracket.ToString());
                        first = false;
                    }
                }
                var context = new VelocityContext();
                context.Put("actionlist", actionList);
                return myContext.getCodeWriter().ExpandTemplateToString("OrRule.AddAfter", context);
            }
        }
    }
}
