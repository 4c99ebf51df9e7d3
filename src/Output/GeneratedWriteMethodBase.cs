/*
 * Base for generated write methods, such as adders, that are tied to a grammar path. It forces
 * their return type to a single value and can emit step-down code through the intermediate
 * nonterminals of the path. Its nested RuleVisitorBase walks a rule tree and tracks whether it is
 * before, in or after the rule of interest, using a nesting counter. It emits template code for
 * sequences, lists, stars, positive stars and optional rules, and returns empty text once the walk
 * is past the rule of interest. Subclasses override the visit methods and decide when to enter and
 * leave that state.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
    public abstract class GeneratedWriteMethodBase : GeneratedMethod
    {
        private readonly Grammar.Path myGrammarPath;

        public GeneratedWriteMethodBase(
            Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType, Grammar.Path path, int sourceLine)
            : base(startNonterminal, name, returnType, sourceLine)
        {
            myGrammarPath = path;
        }

        public override Grammar.Path GrammarPath
        {
            get { return myGrammarPath; }
        }

        /// <summary>
        /// After the base calculation, the multiple flag (Item2) is replaced with false, so write
        /// methods return one element even when the underlying getter yields many.
        /// </summary>
        public override void CalcReturnType()
        {
            base.CalcReturnType();
            myReturnType = new Tuple<INamedValueType, bool>(myReturnType.Item1, false);
        }

        /// <summary>
        /// Emits one snippet for each interior path element, skipping the first and the last. For
        /// path [A role r0, B role r1, C role r2], the loop runs only for i = 1 and produces name
        /// B, prev "this" and role r0. Paths of zero, one or two elements give an empty list.
        /// </summary>
        protected List<string> generateStepsDown(CodeWriter writer)
        {
            var result = new List<string>();
            Grammar.PathElem[] path = GrammarPath.GetPathAsArray();

            if (path.Length <= 1) return result;

            // The first step starts from "this". Each later step starts from the name of the
            // nonterminal reached in the previous step.
            string lastNonTermName = "this";

            for (int i = 1; i < path.Length - 1; i++)
            {
                var context = new VelocityContext();
                context.Put("name", path[i].Nonterminal.Name);
                context.Put("prev", lastNonTermName);
                // The role is taken from the previous element, because that role is how path[i]
                // hangs under path[i - 1].
                context.Put("role", path[i - 1].ChildRole);
                lastNonTermName = path[i].Nonterminal.Name;
                result.Add(writer.ExpandTemplateToString("WriteMethod.StepDown", context));
            }

            return result;
        }

        public override string generatePrototype(CodeWriter writer)
        {
            return writer.ExpandTemplateToString("WriteMethodPrototype", GetContextForPrototype());
        }

        /// <summary>
        /// The state moves one way, from before to in to after, and only enterRuleOfInterest and
        /// leaveRuleOfInterest change it. The visit methods here return empty text once the state
        /// is "after".
        /// </summary>
        protected abstract class RuleVisitorBase : RuleVisitor
        {
            protected const short STATE_BEFORE_RULE_OF_INTEREST = 1;
            protected const short STATE_IN_RULE_OF_INTEREST = 2;
            protected const short STATE_AFTER_RULE_OF_INTEREST = 3;
            protected readonly GeneratedWriteMethodBase myOwner;
            protected GenerationContext myContext;
            /// <summary>
            /// Nesting depth of enterRuleOfInterest calls. For example, enter, enter, leave leaves
            /// the count at 1 and the state still "in". The next leave brings it to 0 and switches
            /// the state to "after".
            /// </summary>
            private int myCurrentStateCount;
            private short myCurrentState = STATE_BEFORE_RULE_OF_INTEREST;
            protected readonly HashSet<List<Rule>> myPaths;

            protected RuleVisitorBase(HashSet<List<Rule>> paths, GenerationContext generationContext,
                                      GeneratedWriteMethodBase owner)
            {
                myPaths = paths;
                myContext = generationContext;
                myOwner = owner;
            }

            /// <summary>
            /// Walks ruleToCreate depth-first and in subrule order. The leaf that matches (compared
            /// by reference) emits the MatchedLeafRule snippet. Every other roled rule emits a
            /// LeafRule snippet with its element type, and any other rule recurses into its
            /// subrules. For a sequence (A, B) with B as the leaf, the output is A's LeafRule line
            /// followed by the MatchedLeafRule line.
            /// </summary>
            private void generateRuleCreationInternal(Rule currRule, Rule leafRule, StringBuilder sb)
            {
                if (currRule == leafRule)
                {
                    sb.Append(myContext.getCodeWriter().ExpandTemplateToString("WriteMethod.RuleCreation.MatchedLeafRule",
                                                                               new VelocityContext()) + "\n");
                }
                else if (currRule is RoledRule)
                {
                    var context = new VelocityContext();
                    context.Put("eltype", ((RoledRule) currRule).GetReferencedSymbol().GetQualifiedElementType());
                    sb.Append(myContext.getCodeWriter().ExpandTemplateToString("WriteMethod.RuleCreation.LeafRule",
                                                                               context) + "\n");
                }
                else
                {
                    foreach (Rule subrule in currRule.SubRules)
                    {
                        generateRuleCreationInternal(subrule, leafRule, sb);
                    }
                }
            }

            protected string generateRuleCreation(Rule ruleToCreate, Rule leafFule)
            {
                var builder = new StringBuilder();
                generateRuleCreationInternal(ruleToCreate, leafFule, builder);
                return builder.ToString();
            }

            protected bool IsOnPath(List<Rule> path, Rule r)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    Rule rule = path[i];
                    if (r.Equals(rule)) return true;
                }
                return false;
            }

            /// <summary>
            /// Scans from the end of the path. The first MultiRule met decides the answer, and a
            /// path with no MultiRule gives false.
            /// </summary>
            protected bool isLastMultiRuleOnPath(List<Rule> path, MultiRule r)
            {
                for (int i = path.Count - 1; i >= 0; i--)
                {
                    Rule rule = path[i];
                    if (rule is MultiRule) return r.Equals(rule);
                }
                return false;
            }

            protected bool IsOnPath(Rule r)
            {
                foreach (List<Rule> path in myPaths)
                    if (IsOnPath(path, r)) return true;
                return false;
            }

            protected bool isLastMultiRuleOnPath(MultiRule r)
            {
                foreach (List<Rule> path in myPaths)
                    if (isLastMultiRuleOnPath(path, r)) return true;
                return false;
            }

            /// <summary>
            /// Compares by reference with the last element of each path, so every path in myPaths
            /// must be non-empty.
            /// </summary>
            protected bool isEndOfPath(Rule r)
            {
                foreach (List<Rule> path in myPaths)
                    if (r == path[path.Count - 1]) return true;
                return false;
            }

            /// <summary>
            /// enterLeafRule and leaveLeafRule change the state only for rules that end a path, and
            /// they are meant to be called as a pair around such a rule.
            /// </summary>
            protected void enterLeafRule(Rule r)
            {
                if (isEndOfPath(r)) enterRuleOfInterest();
            }

            protected void leaveLeafRule(Rule r)
            {
                if (isEndOfPath(r)) leaveRuleOfInterest();
            }

            protected bool isBeforeRuleOfInterest()
            {
                return myCurrentState == STATE_BEFORE_RULE_OF_INTEREST;
            }

            protected bool isInRuleOfInterest()
            {
                return myCurrentState == STATE_IN_RULE_OF_INTEREST;
            }

            protected bool isAfterRuleOfInterest()
            {
                return myCurrentState == STATE_AFTER_RULE_OF_INTEREST;
            }

            protected void enterRuleOfInterest()
            {
                myCurrentState = STATE_IN_RULE_OF_INTEREST;
                myCurrentStateCount++;
            }

            protected void leaveRuleOfInterest()
            {
                if (--myCurrentStateCount == 0)
                    myCurrentState = STATE_AFTER_RULE_OF_INTEREST;
            }

            /// <summary>
            /// Rule kinds without their own visit method contribute no code.
            /// </summary>
            public override object VisitRule(Rule r)
            {
                return "";
            }

            /// <summary>
            /// Children are visited in order and share the visitor state, so a child that leaves
            /// the rule of interest makes the children after it return empty text.
            /// </summary>
            public override object VisitSequenceRule(SequenceRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                List<Rule> subRules = r.SubRules;
                var builder = new StringBuilder();
                foreach (Rule subruler in subRules)
                {
                    builder.Append(subruler.accept(this) + "\n");
                }
                return builder.ToString();
            }

            /// <summary>
            /// The subrule is visited twice, once for the first element and once for elements after
            /// a separator. The lookahead here is for the separator, not the element.
            /// </summary>
            public override object VisitListRule(ListRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                Rule subrule = r.GetSubRule();
                var context = new VelocityContext();
                context.Put("subrule1", subrule.accept(this));
                context.Put("lookahead", Rule.GeneratePsiLookahead(r.getSeparator(), myContext.getCodeWriter(), true));
                context.Put("seprule", r.getSeparatorRule().accept(this));
                context.Put("subrule2", subrule.accept(this));
                return myContext.getCodeWriter().ExpandTemplateToString("ListRule.GetChildRole", context);
            }

            public override object VisitPositiveStarRule(PositiveStarRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                HashSet<Symbol> psiFirst = r.GetSubRule().GetPsiFirst();
                var context = new VelocityContext();
                // The same lookahead text is computed twice, once for "lookahead1" and once for
                // "lookahead2" in the template.
                context.Put("lookahead1", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst,
                                                                    myContext.getCodeWriter(), true));
                context.Put("subrule", r.GetSubRule().accept(this));
                context.Put("lookahead2", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst,
                                                                    myContext.getCodeWriter(), true));
                return myContext.getCodeWriter().ExpandTemplateToString("PositiveStarRule.GetChildRole", context);
            }

            public override object VisitStarRule(StarRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                HashSet<Symbol> psiFirst = r.GetSubRule().GetPsiFirst();
                var context = new VelocityContext();
                string lookahead = Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst,
                                                            myContext.getCodeWriter(), true);
                // A missing lookahead is only reported on the error writer. Generation continues
                // with the empty lookahead.
                if (string.IsNullOrEmpty(lookahead))
                {
                    Program.ErrorWriter.WriteLine("Error, no lookahead");
                }
                context.Put("lookahead", lookahead);
                context.Put("subrule", r.GetSubRule().accept(this));
                return myContext.getCodeWriter().ExpandTemplateToString("StarRule.GetChildRole", context);
            }

            /// <summary>
            /// An optional rule is guarded by its subrule's lookahead and expands the
            /// "QuestionRule.SetChild" template.
            /// </summary>
            public override object VisitQuestionRule(QuestionRule r)
            {
                if (isAfterRuleOfInterest()) return "";
                HashSet<Symbol> psiFirst = r.GetSubRule().GetPsiFirst();
                var context = new VelocityContext();
                context.Put("lookahead", Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst,
                                                                   myContext.getCodeWriter(), true));
                context.Put("subrule", r.GetSubRule().accept(this));
                return myContext.getCodeWriter().ExpandTemplateToString("QuestionRule.SetChild", context);
            }
        }
    }
}
