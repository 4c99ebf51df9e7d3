/*
 * Generates a remove method for the child that a getter exposes. It is named "Remove" plus the
 * name, takes the getter's grammar path and source line, and renders both body and prototype from
 * the prototype context with the "Remover" and "RemoverPrototype" templates.
 */
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedRemover : GeneratedWriteMethodBase
  {
    public GeneratedRemover(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType,
                            GeneratedMethod getter)
      : base(startNonterminal, "Remove" + name, returnType, getter.GrammarPath, getter.SourceLine)
    {
    }

    public override string generate(CodeWriter writer)
    {
      return writer.ExpandTemplateToString("Remover", GetContextForPrototype());
    }

    public override bool isSemantic()
    {
      return true;
    }

    public override string generatePrototype(CodeWriter writer)
    {
      return writer.ExpandTemplateToString("RemoverPrototype", GetContextForPrototype());
    }
  }
}
