/*
 * Models a choice between alternative subrules. Analysis combines the alternatives: First and PSI
 * first sets are unions, nullability holds if any alternative is nullable, and phantoms are their
 * common prefix. Parser and child-role generation build an if/else-if chain keyed by each
 * alternative's lookahead, ending in a nullable alternative or an error report as the final else.
 * GenerateAlternatives is static and takes the subrule list as an argument rather than reading
 * SubRules.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using NVelocity;

#endregion

namespace JetBrains.MelbeTra.PsiGen.Rules
{
    public class OrRule : Rule
    {
        public OrRule(Rule[] rules) : base(rules) {
        }

        public OrRule() {}

        public override void First(HashSet<TerminalOccurence> result) {
            foreach (Rule rule in SubRules) {
                rule.First(result);
            }
        }

        public override void firstK(int k, HashSet<KSeq> result) {
            foreach (Rule r in SubRules) {
                r.firstK(k, result);
            }
        }

        public override bool firstHasEpsilon() {
            foreach (Rule r in SubRules) {
                if (r.firstHasEpsilon()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the longest common prefix of the alternatives' phantom lists. Example: [a, b], [a,
        /// c] and [a] give [a]; [a] and [b] give an empty array. With no alternatives the result
        /// stays null, which generateParser checks for.
        /// </summary>
        public override string[] getPhantoms() {
            List<Rule> lst = SubRules;
            string[] result = null;
            foreach (Rule r in lst) {
                if (result == null) {
                    result = r.getPhantoms();
                }
                else {
                    string[] other = r.getPhantoms();
                    string[] newResult = new string[result.Length];
                    int len = System.Math.Min(other.Length, result.Length);
                    int i;
                    for (i = 0; i < len; i++) {
                        if (!other[i].Equals(result[i])) {
                            break;
                        }
                        else {
                            newResult[i] = result[i];
                        }
                    }
                    // Truncation happens on a mismatch or when the other list was shorter; copying
                    // i entries from newResult keeps the matched part.
                    if (i < result.Length) {
                        result = new string[i];
                        System.Array.Copy(newResult, 0, result, 0, i);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each alternative extends its own copy of the tails, and the copies are merged back so
        /// the set afterwards reflects every alternative.
        /// </summary>
        public override void updateTails(HashSet<NonterminalTail> nonterminalTails) {
            List<Rule> lst = SubRules;
            HashSet<NonterminalTail>[] futures = NonterminalTail.SplitFuture(nonterminalTails, lst.Count);
            for (int i = 0; i < lst.Count; i++) {
                Rule r = lst[i];
                r.updateTails(futures[i]);
            }
            NonterminalTail.MergeFutures(nonterminalTails, futures);
        }

        /// <summary>
        /// Prints as ( a | b | c ).
        /// </summary>
        public override void print(StringBuilder buffer) {
            buffer.Append("( ");
            List<Rule> lst = SubRules;
            for (int i = 0; i < lst.Count; i++) {
                Rule sub = lst[i];
                sub.print(buffer);
                if (i != lst.Count - 1) {
                    buffer.Append(" | ");
                }
            }
            buffer.Append(" )");
        }

        /// <summary>
        /// first stays true when no alternative produced an if branch, which decides whether the
        /// fallback needs a leading else. Without a nullable alternative the fallback reports an
        /// unmatched token.
        /// </summary>
        public override string generateParser(IGeneratorHelper helper, CodeWriter printer) {
            HashSet<Symbol> expectedSymbols = new HashSet<Symbol>();
            StringBuilder sb = new StringBuilder();
            bool first = GenerateAlternatives(SubRules, sb, expectedSymbols, helper, printer, GetOwner().Grammar, false);
            bool anySub = SubRules.Any();
            bool epsilon = false;

            // The first nullable alternative becomes the final else branch, since it can match
            // without consuming a token; a later nullable alternative could never be reached.
            if (anySub) {
                foreach (Rule sub in SubRules)
                {
                    if (!sub.firstHasEpsilon())
                        continue;
                    if (!first)
                        sb.Append(" else {\n");
                    sb.Append(sub.generateParser(helper, printer));
                    if (!first) {
                        sb.Append("\n");
                        sb.Append("}\n");
                    }
                    first = false;
                    epsilon = true;
                    break;
                }
            }

            // When all alternatives share phantoms, a phantom error element is added to the tree
            // before the unmatched-token error.
            if (!epsilon) {
                if (anySub)
                    sb.Append(" else {\n");
                string[] phantoms = getPhantoms();
                if (phantoms != null && phantoms.Length > 0) {
                    // generate "phantom error" element
                    sb.Append(Rule.generateErrorElementForPhantoms("", phantoms, printer));
                    sb.Append(generateTreeAdd(printer));
                }

                // generate error
                if (getParentRule() == null) {
                    // We're close to the rule root.
                    expectedSymbols.Clear();
                    // At the root the error names the owner nonterminal instead of the
                    // alternatives' symbols.
                    expectedSymbols.Add(GetOwner());
                }
                // The flag is true only when the owner is neither an interface nor private.
                sb.Append(helper.GenerateUnmatchedToken(
                    expectedSymbols,
                    printer,
                    !GetOwner().IsInterface && !GetOwner().IsPrivate
                    // true when not inside of a tree
                    )).Append("\n");
                if (anySub)
                    sb.Append("}\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Appends code reading the current token type, then one if/else-if branch per alternative
        /// whose lookahead check is non-empty; an alternative with an empty check gets no branch
        /// but still adds its expected symbols. With forMultilevel each branch also stores
        /// tempParsingResult into result. Returns true when no branch was written.
        /// </summary>
        public static bool GenerateAlternatives(List<Rule> subRules, StringBuilder sb, HashSet<Symbol> expectedSymbols, IGeneratorHelper helper, CodeWriter printer, Grammar g, bool forMultilevel) {
            sb.Append(helper.GenerateGetTokenType(printer));
            bool first = true;

            foreach (Rule rule in subRules) {
                HashSet<TerminalOccurence> firstSet = rule.getFirst();
                string lookahead = helper.GenerateLookaheadCheck(firstSet, printer);
                if (!lookahead.Equals("")) {
                    if (!first) {
                        sb.Append(" else ");
                    }
                    sb.Append("if (");
                    sb.Append(lookahead);
                    sb.Append(") {\n");
                    sb.Append(rule.generateParser(helper, printer));
                    if (forMultilevel) {
                        sb.Append("result = (CompositeElement) tempParsingResult;\n");
                    }
                    sb.Append("}");
                    first = false;
                }
                RuleUtil.AddExpectedSymbols(
                    expectedSymbols,
                    rule);
            }
            return first;
        }

        public override Rule[] getFirstSubRules() {
            return SubRules.ToArray();
        }

        /// <summary>
        /// Builds the same kind of chain from PSI first sets. The template gets finish = "yes" only
        /// when no alternative's PSI first set can be empty.
        /// </summary>
        public override string generateGetChildRole(CodeWriter printer) {
            List<Rule> lst = SubRules;
            List<string> actionlist = new List<string>();
            bool first = true;
            bool anyMayBeEmpty = false;
            foreach (Rule rule in lst)
            {
                HashSet<Symbol> firstSet = rule.GetPsiFirst();
                StringBuilder buffA = new StringBuilder();

                string lookahead = Rule.GeneratePsiLookahead(Owner.Grammar, firstSet, printer, false);
                if (!lookahead.Equals(""))
                {
                    if (!first)
                    {
                        buffA.Append(" else ");
                    }
                    buffA.Append("if (");
                    buffA.Append(lookahead);
                    buffA.Append(") {\n");
                    buffA.Append(rule.generateGetChildRole(printer) + "\n");
                    buffA.Append("}\n");
                    actionlist.Add(buffA.ToString());
                    first = false;
                }
                anyMayBeEmpty = anyMayBeEmpty || rule.psiFirstHasEpsilon();
            }

            VelocityContext c = new VelocityContext();
            c.Put("actionlist", actionlist);
            c.Put("finish", anyMayBeEmpty ? "no" : "yes");
            return printer.ExpandTemplateToString("OrRule.GetChildRole", c);
        }

        public override void PsiFirst(HashSet<Symbol> result) {
            foreach (Rule r in SubRules) {
                r.PsiFirst(result);
            }
        }

        /// <summary>
        /// Without a role the first alternative decides. With a role, alternatives giving null or
        /// empty text are ignored; if all others agree that text is returned, and if two differ the
        /// answer is null. Example: "A", "" and "A" give "A"; "A" and "B" give null.
        /// </summary>
        public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context) {
            List<Rule> rules = SubRules;
            string result = null;
            if (role == null) {
                return rules[0].generateCreateElementWithRole(printer, null, context);
            }
            foreach (Rule r in rules) {
                string sr = r.generateCreateElementWithRole(printer, role, context);
                if (sr != null && !sr.Equals("")) {
                    if (result != null && !result.Equals(sr)) {
                        return null;
                    }
                    result = sr;
                }
            }
            return result;
        }

        public override bool psiFirstHasEpsilon() {
            foreach (Rule r in SubRules) {
                if (r.psiFirstHasEpsilon()) {
                    return true;
                }
            }
            return false;
        }

        public override object accept(RuleVisitor visitor) {
            return visitor.VisitOrRule(this);
        }

        /// <summary>
        /// Trailing leaves of every alternative are collected, since any of them may end the
        /// choice.
        /// </summary>
        public override void GetTrailingLeafRules(ICollection<Rule> collection) {
            foreach (Rule rule in SubRules)
                rule.GetTrailingLeafRules(collection);
        }
    }
}
