/*
 * Builds an advanced getter, its prototype and an enumerable prototype for a grammar path starting
 * at a start nonterminal. The return type is calculated on first use, from a custom literal type
 * when one was given, and then kept. generate first checks that the target language supports
 * advanced getters and reports an error otherwise. It then fills an "AdvancedGetter" template with
 * a plain body and an enumerable body, a multiple-value flag and caching data. A hidden getter
 * emits no prototype of either kind.
 */
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
    public class GeneratedAdvancedGetter : GeneratedMethod
    {
        private readonly INamedValueType myCustomReturnType;
        private readonly Grammar myGrammar;
        private readonly Grammar.Path myGrammarPath;
        private readonly string myInterfaceType;
        private readonly bool myIsHidden;
        /// <summary>
        /// The only field that changes after construction. It must be set through SetIsCached
        /// before generate reads it.
        /// </summary>
        private bool myIsCached;

        public GeneratedAdvancedGetter(Grammar grammar, Nonterminal start, string name, Grammar.Path path,
                                       string interfaceType, bool hidden) : base(start, name, null)
        {
            myGrammar = grammar;
            myGrammarPath = path;
            myInterfaceType = interfaceType;
            // A null custom type is what the base CalcReturnType overload receives, so the type is
            // worked out there.
            myCustomReturnType = null;
            myIsHidden = hidden;
        }

        public GeneratedAdvancedGetter(Grammar grammar, Nonterminal start, string name, Grammar.Path path,
                                       string customReturnType, string interfaceType, bool hidden)
            : base(start, name, null)
        {
            myGrammar = grammar;
            myGrammarPath = path;
            myInterfaceType = interfaceType;
            myCustomReturnType = new LiteralNamedValueType(customReturnType, false);
            myIsHidden = hidden;
        }

        public bool IsCached()
        {
            return myIsCached;
        }

        public void SetIsCached(bool isCached)
        {
            myIsCached = isCached;
        }

        /// <summary>
        /// Splits the path at the start nonterminal. The getter counts as top-down when the part
        /// before that split is empty, and as bottom-up (below) when the part after it is empty.
        /// </summary>
        public bool IsTopDownGetter()
        {
            Tuple<Grammar.Path, Grammar.Path> splitResult = myGrammarPath.Split(myStartNonterminal);
            return splitResult.Item1.PathElements.Count() == 0;
        }

        public bool IsHidden()
        {
            return myIsHidden;
        }

        public bool IsBottomUpGetter()
        {
            Tuple<Grammar.Path, Grammar.Path> splitResult = myGrammarPath.Split(myStartNonterminal);
            return splitResult.Item2.PathElements.Count() == 0;
        }

        /// <summary>
        /// Calculated only while myReturnType is still null, so the first result, custom or
        /// derived, sticks for later calls.
        /// </summary>
        public override void CalcReturnType()
        {
            if (myReturnType == null)
                myReturnType = CalcReturnType(myCustomReturnType);
        }

        public override bool isSemantic()
        {
            // A getter with no interface type is never semantic.
            return myInterfaceType != null && myInterfaceType.Equals(Role.INTERFACE_PARAMETER_SEMANTIC);
        }

        public override string generatePrototype(CodeWriter writer)
        {
            if (myIsHidden) return "";

            CalcReturnType();
            return writer.ExpandTemplateToString("GetterPrototype", GetContextForPrototype());
        }

        public override string generatePrototypeEnumerable(CodeWriter writer)
        {
            // An enumerable prototype exists only for a visible getter whose return type is marked
            // multiple (Item2 true).
            if (myIsHidden || !getReturnType().Item2) return "";

            return writer.ExpandTemplateToString("GetterPrototype", getContextForPrototypeEnumerable());
        }

        public override string generate(CodeWriter writer)
        {
            if (!TargetLanguage.getTargetLanguageInfo().areAdvancedGettersSupported())
            {
                // The error message is "Advanced getters are" followed by the diagnostics'
                // unsupported suffix. An empty result means no getter code is emitted.
                myGrammar.GetDiagnostics().addError(SourceLine,
                                                    "Advanced getters are" +
                                                    myGrammar.GetDiagnostics().getUnsupportedSuffix());
                return "";
            }

            CalcReturnType();
            var context = new VelocityContext();
            context.Put("returntype", GenerateElemReturnType());
            context.Put("name", myName);
            // Both the plain and the enumerable body are generated every time. The template picks
            // between them using "multiple".
            context.Put("body", generateGetterBody(writer, false));
            context.Put("bodyEnumerable", generateGetterBody(writer, true));
            context.Put("multiple", getReturnType().Item2 ? "yes" : "");
            context.Put("cached", myIsCached ? "yes" : "no");
            context.Put("cacheName", GetCacheName());
            return writer.ExpandTemplateToString("AdvancedGetter", context);
        }

        public override Grammar.Path GrammarPath
        {
            get { return myGrammarPath; }
        }

        public override Tuple<INamedValueType, bool> getReturnType()
        {
            CalcReturnType();
            return myReturnType;
        }

        public string GetCacheName()
        {
            // A getter whose name is Items caches its value in a field named myCachedItems.
            return "myCached" + getName();
        }
    }
}
