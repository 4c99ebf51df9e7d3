/*
 * Stands for a nonterminal body with no definition: it adds nothing to First sets, is not
 * nullable, has no phantoms, prints as <NOT_DEFINED> and generates empty parser and PSI code.
 */
#region

using System.Collections.Generic;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;

#endregion

namespace JetBrains.MelbeTra.PsiGen.Rules {
    public class NotDefinedRule : Rule {
        public override void First(HashSet<TerminalOccurence> result) {
        }

        public override void firstK(int k, HashSet<KSeq> result) {
        }

        /// <summary>
        /// Answering false means a reference to it is not taken as able to match empty input.
        /// </summary>
        public override bool firstHasEpsilon() {
            return false;
        }

        public override string[] getPhantoms() {
            return new string[0];
        }

        public override void updateTails(HashSet<NonterminalTail> hashSet) {
        }

        public override void print(StringBuilder buffer) {
            buffer.Append("<NOT_DEFINED>");
        }

        /// <summary>
        /// Empty text means no statement is emitted for it in the generated parser.
        /// </summary>
        public override string generateParser(IGeneratorHelper helper, CodeWriter printer) {
            return "";
        }

        public override Rule[] getFirstSubRules() {
            return new Rule[0];
        }

        public override string generateGetChildRole(CodeWriter printer) {
            return "";
        }

        public override void PsiFirst(HashSet<Symbol> hashSet) {
        }

        public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context) {
            return "";
        }

        public override bool psiFirstHasEpsilon() {
            return false;
        }

        public override object accept(RuleVisitor visitor) {
            return visitor.VisitNotDefinedRule(this);
        }
    }
}
