/*
 * Represents one use of a nonterminal within a rule, with its parse-function arguments, label,
 * role and role arguments. Analysis calls delegate to the referenced nonterminal or its body, cut
 * recursion cycles with the inherited myReentered flag, and cache the First set, the epsilon flag
 * and the renamed phantoms. A reference to a private nonterminal is inlined by reduce and
 * expandPrivateNonterminals, which bind role arguments and push this reference on a context stack
 * while the body expands, then pop and unbind. Code generation emits a call to the nonterminal's
 * parse function, bare for private nonterminals and wrapped in a template otherwise.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

#endregion

namespace JetBrains.MelbeTra.PsiGen.Rules {
    public class NonterminalRule : RoledRule {
        /// <summary>
        /// Built by Label.createLabel from the label name, nonterminal and role; labels() reports
        /// it only when it is non-null.
        /// </summary>
        private readonly Label myLabel;
        private readonly Nonterminal myNonterminal;
        /// <summary>
        /// Actual parse-function arguments, matched by position to myNonterminal.Parameters; the
        /// constructor replaces the empty-array initializer.
        /// </summary>
        private readonly string[] myParams = new string[0];
        /// <summary>
        /// Role arguments: an entry starting with "@" names a role parameter of the enclosing
        /// binding, and any other entry is a literal value.
        /// </summary>
        private readonly string[] myRoleParams;
        /// <summary>
        /// Set once firstHasEpsilon has computed myFirstHasEpsilon, so a false answer is cached as
        /// well as a true one.
        /// </summary>
        private bool myCalculatedFHE;
        private HashSet<TerminalOccurence> myFirst;
        private bool myFirstHasEpsilon;
        /// <summary>
        /// Phantoms already renamed into this use's arguments; null until getPhantoms first
        /// completes.
        /// </summary>
        private string[] myPhantoms;

        public NonterminalRule(Nonterminal nonterminal)
            : this(nonterminal, null, new string[0], null, new string[0]) {
        }

        public NonterminalRule(Nonterminal nonterminal, string labelName, string[] para, Role role, string[] roleParams)
            : base(role) {
            myNonterminal = nonterminal;
            myLabel = Label.createLabel(labelName, nonterminal, role);
            myParams = para;
            myRoleParams = roleParams;
        }

        public string GetParameter(int i) {
            return myParams[i];
        }

        /// <summary>
        /// Returns null when the reference is skipped in the tree. For a private nonterminal the
        /// expanded body is returned in place of the reference, with role arguments bound and this
        /// reference on top of context while the body expands, so nested phantoms and role
        /// parameters resolve against it. Push/Pop and Bind/Unbind must stay paired, because the
        /// same binding and stack are shared across the whole recursive expansion.
        /// </summary>
        public override Rule expandPrivateNonterminals(ParameterBinding parameterBinding, Stack<NonterminalRule> context) {
            if (isSkipInTree())
                return null;
            if (myNonterminal.IsPrivate) {
                BindParameters(parameterBinding);
                context.Push(this);
                Rule rule = myNonterminal.Rule.expandPrivateNonterminals(parameterBinding, context);
                context.Pop();
                UnbindParameters(parameterBinding);
                return rule;
            }
            return base.expandPrivateNonterminals(parameterBinding, context);
        }

        /// <summary>
        /// Only private nonterminals change: the reference is replaced in its parent by its
        /// expanded body, which is then reduced itself. The expansion starts from a fresh binding
        /// and a context holding only this reference. Non-private references stay as they are.
        /// </summary>
        public override void reduce() {
            if (myNonterminal.IsPrivate) {
                ParameterBinding parameterBinding = new ParameterBinding();
                BindParameters(parameterBinding);
                Stack<NonterminalRule> context = new Stack<NonterminalRule>();
                context.Push(this);
                Rule rule = myNonterminal.Rule.expandPrivateNonterminals(parameterBinding, context);
                // A body skipped in the tree expands to nothing, so the reference is dropped from
                // its parent like a skipped subrule.
                if (rule == null)
                {
                    if (myParentRule != null)
                        myParentRule.SubRules.Remove(this);
                }
                else
                {
                    replaceBy(rule);
                    rule.reduce();
                }
                context.Pop();
                UnbindParameters(parameterBinding);
            }
        }

        public Nonterminal GetNonterminal() {
            return myNonterminal;
        }

        public override void First(HashSet<TerminalOccurence> result) {
            // A reentrant call, reached through a recursive cycle, adds nothing; the outer call is
            // still collecting the set.
            if (myReentered) return;
            if (myFirst != null) {
                result.addAll(myFirst);
            }
            else {
                myReentered = true;
                myFirst = new HashSet<TerminalOccurence>();
                myNonterminal.First(myFirst);
                result.addAll(myFirst);
                myReentered = false;
            }
        }

        /// <summary>
        /// Unlike First, the k-sequences are not cached, so each call walks the nonterminal's body
        /// again.
        /// </summary>
        public override void firstK(int k, HashSet<KSeq> result) {
            if (myReentered) {
                return;
            }
            myReentered = true;
            myNonterminal.Rule.firstK(k, result);
            myReentered = false;
        }

        public override bool firstHasEpsilon() {
            // A reentrant call answers false, so a cycle cannot make itself nullable; the result
            // comes from the outer call and is cached there.
            if (myReentered) {
                return false;
            }
            if (myCalculatedFHE) {
                return myFirstHasEpsilon;
            }
            myReentered = true;
            bool result = myNonterminal.FirstHasEpsilon();
            myCalculatedFHE = true;
            myFirstHasEpsilon = result;
            myReentered = false;
            return result;
        }

        /// <summary>
        /// Renames the referenced nonterminal's phantoms into this use's terms: each phantom equal
        /// to a formal parameter name is replaced by the argument passed at that position, and
        /// phantoms that are not parameters are dropped. Example: parameters (x, y), arguments (a,
        /// b) and nonterminal phantoms [y, z] give [b]. Callers get a copy, so changing the
        /// returned array cannot alter the cache.
        /// </summary>
        public override string[] getPhantoms() {
            if (myReentered) {
                return new string[0];
            }
            if (myPhantoms != null) {
                string[] r = new string[myPhantoms.Length];
                Array.Copy(myPhantoms, 0, r, 0, myPhantoms.Length);
                return r;
            }

            Dictionary<string, string> map = new Dictionary<string, string>();
            NonterminalParameter[] parameters = myNonterminal.Parameters;
            // A count mismatch aborts with an exception here, while validateParser reports the
            // same mismatch as a diagnostic.
            if (parameters.Length != myParams.Length) {
                throw new Exception("Incorrect number of parameters in " + ToString());
            }
            myReentered = true;
            for (int i = 0; i < parameters.Length; i++) {
                NonterminalParameter p = parameters[i];
                map.Add(p.getName(), myParams[i]);
            }
            string[] subphantoms = myNonterminal.GetPhantoms();
            List<string> renamedPhantoms = new List<string>();
            for (int i = 0; i < subphantoms.Length; i++) {
                string ph = subphantoms[i];
                string argument = map.TryGetValue(ph);
                if (argument != null) {
                    renamedPhantoms.Add(argument);
                }
            }
            myPhantoms = renamedPhantoms.ToArray();
            myReentered = false;
            return renamedPhantoms.ToArray();
        }

        /// <summary>
        /// Every tail collected so far gets this reference's terminal set (its First set plus
        /// whether it can be empty) appended; then a new tail for this nonterminal starts, so the
        /// rules after it extend that tail.
        /// </summary>
        public override void updateTails(HashSet<NonterminalTail> nonterminalTails) {
            foreach (NonterminalTail nt in nonterminalTails)
                nt.Tail.Append(new TerminalSet(getFirst(), firstHasEpsilon()));
            nonterminalTails.Add(new NonterminalTail(myNonterminal));
        }

        public override void labels(List<Label> list) {
            if (myLabel != null) {
                list.Add(myLabel);
            }
        }

        public override void print(StringBuilder buffer) {
            myNonterminal.Write(buffer);
            if (Role != null) {
                Role.print(buffer);
            }
            // Arguments print as a bracketed, comma-separated list such as [a,b]; nothing is
            // printed when there are none.
            if (myParams.Length > 0) {
                buffer.Append("[");
                bool first = true;
                for (int i = 0; i < myParams.Length; i++) {
                    if (!first) {
                        buffer.Append(",");
                    }
                    buffer.Append(myParams[i]);
                    first = false;
                }
                buffer.Append("]");
            }
        }

        /// <summary>
        /// A private nonterminal gets a bare call statement; other nonterminals go through the
        /// NonterminalRule.Parser template with the element type, label and tree-add code.
        /// isEssential only matters on that template path.
        /// </summary>
        public override string generateParser(bool isEssential, IGeneratorHelper helper, CodeWriter printer) {
            if (myNonterminal.IsPrivate) {
                return GenerateParseFunctionCall(helper, printer) + ";\n";
            }
            VelocityContext c = new VelocityContext();
            c.Put("parse", GenerateParseFunctionCall(helper, printer));
            c.Put("essential", isEssential ? "yes" : "no");
            c.Put("elemtype", myNonterminal.GetQualifiedElementType());
            c.Put("label", generateLabel(myLabel, printer));
            c.Put("treeadd", generateTreeAdd(printer));
            return printer.ExpandTemplateToString("NonterminalRule.Parser", c);
        }

        public override string getErrorMessage() {
            return "'" + myNonterminal.Name + "' expected";
        }

        public override bool canFail() {
            return true;
        }

        public override Rule[] getFirstSubRules() {
            return new Rule[0];
        }

        /// <summary>
        /// A private nonterminal's parse function takes the result variable first, so every
        /// argument is then preceded by ", ", giving name(result, a, b); a non-private one gives
        /// name(a, b), and with no arguments name().
        /// </summary>
        private string GenerateParseFunctionCall(IGeneratorHelper helper, CodeWriter printer) {
            StringBuilder sb = new StringBuilder();
            sb.Append(helper.GenerateNonterminalParserName(myNonterminal, printer));
            sb.Append("(");

            if (myNonterminal.IsPrivate) {
                // "result"
                sb.Append(EnvironmentNames.VarResultName);
            }
            for (int i = 0; i < myParams.Length; i++) {
                string p = myParams[i];
                if (myNonterminal.IsPrivate || i > 0) {
                    sb.Append(", ");
                }
                sb.Append(p);
            }

            sb.Append(")");
            return sb.ToString();
        }

        public override string ToString() {
            return myNonterminal.ToString();
        }

        public override void PsiFirst(HashSet<Symbol> result) {
            PsiFirst(myNonterminal, result);
        }

        /// <summary>
        /// Returns template text only when CheckRole accepts the role, marking
        /// context.ChildHasBeenAdded; otherwise null.
        /// </summary>
        public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context) {
            VelocityContext c = new VelocityContext();
            if (CheckRole(role)) {
                context.ChildHasBeenAdded = true;
                return printer.ExpandTemplateToString("ElementCreation.NonterminalRule.MatchedRole", c);
            }
            return null;
        }

        public override bool psiFirstHasEpsilon() {
            if (myReentered) return false;
            // Only private and interface nonterminals pass the question on to their body; any
            // other reference answers false.
            if (!myNonterminal.IsPrivate && !myNonterminal.IsInterface) return false;
            myReentered = true;
            bool result = myNonterminal.Rule.psiFirstHasEpsilon();
            myReentered = false;
            return result;
        }

        private void BindParameters(ParameterBinding roleBinding) {
            string[] tempRoeParams = new string[myRoleParams.Length];
            for (int i = 0; i < tempRoeParams.Length; i++) {
                string param;
                if (myRoleParams[i].StartsWith("@")) {
                    param = roleBinding.getParameterValue(myRoleParams[i].Substring(1));
                }
                else {
                    param = myRoleParams[i];
                }
                tempRoeParams[i] = param;
            }
            roleBinding.bindParameters(myNonterminal.RoleParameters, tempRoeParams);
        }

        private static void UnbindParameters(ParameterBinding roleBinding) {
            roleBinding.unbindParameters();
        }

        public override string generateGetChildRole(CodeWriter printer) {
            return myNonterminal.GenerateGetChildRole(Role == null ? null : Role.ConstantName, printer);
        }

        public override void ValidatePsi(Diagnostics diagnostics) {
            bool ok = true;
            // Role arguments are only allowed on private references; the count check runs only
            // when this first check passed, so one usage yields at most one error.
            if (myRoleParams.Length > 0 && !myNonterminal.IsPrivate) {
                diagnostics.addError(this, "Error: role parameters can not be specified for non-private nonterminal "
                                           + myNonterminal.Name);
                ok = false;
            }
            if (ok && myRoleParams.Length != myNonterminal.RoleParameters.Length) {
                diagnostics.addError(this,
                    "Number of role parameters in the usage of the nonterminal " + myNonterminal.Name +
                    " and its definition do not match");
            }
        }

        public override void validateParser(Diagnostics diagnostics) {
            base.validateParser(diagnostics);
            if (myNonterminal.IsUndefined()) {
                diagnostics.addError(this, "Usage of undefined nonterminal " + myNonterminal.Name);
            }
            else {
                NonterminalParameter[] pars = myNonterminal.Parameters;
                if (Role != null && myNonterminal.IsPrivate) {
                    diagnostics.addError(this,
                        "Role cannot be associated with private nonterminal " + myNonterminal.Name);
                }
                if (myParams.Length != pars.Length) {
                    diagnostics.addError(this,
                        "Number of parse function arguments in the usage of the nonterminal " + myNonterminal.Name +
                        " and its definition do not match");
                }
                // Only the overlapping prefix is type-checked, so a count mismatch cannot cause an
                // index error here. The literal null takes the null type; any other argument is
                // looked up by name in the owner's name-to-type map, and an unknown name or an
                // unaccepted type gives a warning, not an error.
                for (int i = 0; i < Math.Min(myParams.Length, pars.Length); i++) {
                    NonterminalParameter parameter = pars[i];
                    string param = myParams[i];
                    INamedValueType paramType = param.Equals("null")
                        ? NullNamedValueType.NullType
                        : GetOwner().GetNameToTypeMap().TryGetValue(param);
                    INamedValueType expectedType = parameter.getType();
                    if (paramType == null) {
                        diagnostics.addWarning(this,
                            "Undefined rule argument " + param + " in the usage of the nonterminal " + myNonterminal.Name);
                    }
                    else if (!expectedType.IsSuperTypeFor(paramType)) {
                        diagnostics.addWarning(this,
                            "Type of the rule parameter \"" + parameter.getName() + "\" is not a supertype" +
                            " for the rule argument \"" + param + "\"");
                    }
                }
            }
        }

        public override void SetReturnTypeForRole() {
            if (Role != null) {
                Role.obtainReturnType(myNonterminal);
            }
        }

        public override Symbol GetReferencedSymbol() {
            return GetNonterminal();
        }

        public override object accept(RuleVisitor visitor) {
            return visitor.VisitNonterminalRule(this);
        }
    }
}
