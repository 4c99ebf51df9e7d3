/*
 * Builds the source text of an "add … Before" write method. The name is "add" + name + "Before",
 * and the grammar path and source line come from the getter. generate adds the step-down snippets
 * from generateStepsDown to the prototype context and expands "AddBefore". The prototype uses the
 * shared "AdderPrototype" template.
 */
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
    public class GeneratedAdderBefore : GeneratedWriteMethodBase
    {
        public GeneratedAdderBefore(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType,
                                    GeneratedMethod getter)
            : base(startNonterminal, TargetLanguage.capitalizeMethodName("add" + name + "Before"), returnType,
                   getter.GrammarPath, getter.SourceLine)
        {
        }

        public override string generate(CodeWriter writer)
        {
            VelocityContext context = GetContextForPrototype();
            context.Put("stepsDown", generateStepsDown(writer));
            return writer.ExpandTemplateToString("AddBefore", context);
        }

        public override bool isSemantic()
        {
            return true;
        }

        public override string generatePrototype(CodeWriter writer)
        {
            return writer.ExpandTemplateToString("AdderPrototype", GetContextForPrototype());
        }
    }
}
