/*
 * Holds three shared literal value types built from the PSI element, object and semantic PSI
 * element class names. The fields stay null until InitValuesConsts runs. Only the semantic type is
 * created with true for the second argument.
 */
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen
{
  public static class NamedValueTypeConsts
  {
    public static LiteralNamedValueType SOURCE_ROOT_TYPE;
    public static LiteralNamedValueType OBJECT_TYPE;
    public static LiteralNamedValueType SEMANTIC_ROOT_TYPE;

    public static void InitValuesConsts()
    {
      SOURCE_ROOT_TYPE = new LiteralNamedValueType(EnvironmentNames.PsiElementClassFQName, false);
      OBJECT_TYPE = new LiteralNamedValueType(EnvironmentNames.ObjectClassFqName, false);
      SEMANTIC_ROOT_TYPE = new LiteralNamedValueType(EnvironmentNames.SemanticPsiElementClassFqName, true);
    }
  }
}
