/*
 * Represents a phantom reference, printed as &name, to a parameter or label of the owner
 * nonterminal. It has an empty First set, is nullable, cannot fail, and getPhantoms reports its
 * name. When private nonterminals are inlined, expandPrivateNonterminals rewrites the name through
 * the chain of enclosing references so it names the argument actually passed. The name is resolved
 * to a symbol through the owner's name-to-type map for PSI first sets, element creation and
 * validation.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;
using Rule = JetBrains.MelbeTra.PsiGen.Rules.Rule;

#endregion

namespace JetBrains.MelbeTra.PsiGen.Rules
{
    public class PhantomRule : RoledRule {
        /// <summary>
        /// Set through setIsOptional and passed to the parser template as "optional".
        /// </summary>
        private bool myIsOptional;
        private string myReferencedName;

        public PhantomRule(string referencedName, Role role)
            : base(role) {
            myReferencedName = referencedName;
        }

        public override void SetReturnTypeForRole() {
            if (Role != null) {
                Role.obtainReturnType(this);
            }
        }

        /// <summary>
        /// Walks the context stack from the innermost enclosing reference outward, each time
        /// replacing the name with the argument passed at its parameter position. Example: a
        /// private P(x) containing &amp;x, referenced from Q as P(y) where y is a label of Q:
        /// position 0 maps to y, y is no parameter of Q but a label there, so the copy refers to y.
        /// An argument of null removes the phantom.
        /// </summary>
        public override Rule expandPrivateNonterminals(ParameterBinding parameterBinding, Stack<NonterminalRule> context) {
            if (isSkipInTree()) {
                return null;
            }
            PhantomRule newPhantomRule = (PhantomRule) base.expandPrivateNonterminals(parameterBinding, context);
            string referencedName = myReferencedName;
            int referPos = GetOwner().GetParameterPosition(referencedName);
            foreach (NonterminalRule curNonterm in context) {
                referencedName = curNonterm.GetParameter(referPos);
                if (referencedName.Equals("null")) {
                    return null;
                }
                referPos = curNonterm.GetOwner().GetParameterPosition(referencedName);
                // A name that is neither a formal parameter nor a declared label is reported, and
                // the walk stops there.
                if (referPos == -1) {
                    // not a formal parameter... maybe a rule declared label?
                    if (curNonterm.GetOwner().IsLabelDefined(referencedName)) {
                        break;
                    }
                    GetOwner().Grammar.GetDiagnostics().addError(
                        this, "Cannot find symbol " + referencedName + " in the nonterminal " + curNonterm.GetOwner().Name);
                    break;
                }
            }
            // Only the copy is renamed; this rule keeps its own name for later expansions.
            newPhantomRule.myReferencedName = referencedName;
            return newPhantomRule;
        }

        public override void First(HashSet<TerminalOccurence> result) { }

        public override void firstK(int k, HashSet<KSeq> result) { }

        /// <summary>
        /// With an empty First set, it counts as able to match empty input.
        /// </summary>
        public override bool firstHasEpsilon() {
            return true;
        }

        public override string[] getPhantoms() {
            return new[] {myReferencedName};
        }

        public override void print(StringBuilder buffer) {
            buffer.Append('&');
            buffer.Append(myReferencedName);
            if (Role != null) {
                Role.print(buffer);
            }
        }

        public override void updateTails(HashSet<NonterminalTail> nonterminalTails) {
        }

        public override string generateParser(bool isEssential, IGeneratorHelper helper, CodeWriter printer) {
            VelocityContext c = new VelocityContext();
            c.Put("optional", myIsOptional ? "yes" : "no");
            c.Put("name", myReferencedName);
            c.Put("treeadd", generateTreeAdd(printer));
            return printer.ExpandTemplateToString("PhantomRule.Parser", c);
        }

        public override Rule[] getFirstSubRules() {
            return new Rule[0];
        }

        public override bool canFail() {
            return false;
        }

        public override string generateGetChildRole(CodeWriter printer) {
            VelocityContext c = new VelocityContext();
            c.Put("roleflag", Role != null ? "yes" : "no");
            c.Put("role", Role != null ? Role.ConstantName : "");
            c.Put("advance", generatePsiAdvance(printer));
            return printer.ExpandTemplateToString("PhantomRule.GetChildRole", c);
        }

        public string getReferencedName() {
            return myReferencedName;
        }

        public override void PsiFirst(HashSet<Symbol> result) {
            Symbol s = GetReferencedSymbol();
            if (s is Nonterminal) {
                PsiFirst((Nonterminal) s, result);
            }
            else if (s != null) {
                result.Add(s);
            }
        }

        /// <summary>
        /// A nonterminal symbol yields the matched-role template only when CheckRole accepts the
        /// role, else null; any other symbol yields the terminal template. A name without a symbol
        /// gives an empty string, which OrRule treats as producing no code.
        /// </summary>
        public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context) {
            INamedValueType t = GetOwner().GetNameToTypeMap()[myReferencedName];
            Symbol s = t == null ? null : t.GetSymbol();

            if (s != null) {
                VelocityContext c = new VelocityContext();
                c.Put("eltype", s.GetElementType());
                c.Put("stubpackage", s.Grammar.Options.GetTokenTypePackageName());
                string template;
                if (s is Nonterminal) {
                    template = CheckRole(role)
                        ? "ElementCreation.NonterminalRule.MatchedRole"
                        : null;
                }
                else {
                    template = "ElementCreation.TerminalRule";
                }
                return template == null ? null : printer.ExpandTemplateToString(template, c);
            }
            return "";
        }

        /// <summary>
        /// Counts as empty for PSI purposes only when it is skipped in the tree.
        /// </summary>
        public override bool psiFirstHasEpsilon() {
            return isSkipInTree();
        }

        public override void setIsOptional(bool value) {
            myIsOptional = value;
        }

        public override string getErrorMessage() {
            return "error message Not implemented yet";
        }

        public override object accept(RuleVisitor visitor) {
            return visitor.VisitPhantomRule(this);
        }

        public Nonterminal getReferencedNonterminal() {
          Symbol s = GetReferencedSymbol();
          return s is Nonterminal ? (Nonterminal) s : null;
        }

        public override Symbol GetReferencedSymbol()
        {
          INamedValueType type = GetOwner().GetNameToTypeMap().TryGetValue(myReferencedName);
          return type != null ? type.GetSymbol() : null;
        }

        /// <summary>
        /// Reports an error when the referenced name has no type in the owner's name-to-type map.
        /// </summary>
        public override void validateParser(Diagnostics diagnostics) {
            base.validateParser(diagnostics);
            INamedValueType type = GetOwner().GetNameToTypeMap()[getReferencedName()];
            if (type == null) {
                diagnostics.addError(this, "Usage of undeclared parameter " + getReferencedName() + " in nonterminal " + GetOwner().Name);
            }
        }
    }
}
