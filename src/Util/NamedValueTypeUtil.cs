using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen.Util
{
  public static class NamedValueTypeUtil
  {
    /// <summary>
    /// Unifies two types of different kinds: null fits any type, a type that holds the other
    /// wins, and otherwise the root type of their kind is common to both.
    /// </summary>
    public static INamedValueType UnifyDifferentTypes(INamedValueType a, INamedValueType b)
    {
      if (a.Equals(b) || a.IsSuperTypeFor(b))
        return a;
      if (b.IsSuperTypeFor(a))
        return b;
      return a.IsSemantic() || b.IsSemantic()
               ? NamedValueTypeConsts.SEMANTIC_ROOT_TYPE
               : NamedValueTypeConsts.SOURCE_ROOT_TYPE;
    }

    /// <summary>
    /// Unifies all types in turn; null for no types.
    /// </summary>
    public static INamedValueType FindCommonType(INamedValueType[] types)
    {
      INamedValueType result = null;
      foreach (INamedValueType type in types)
        result = result == null ? type : result.UnifyType(type);
      return result;
    }

    /// <summary>
    /// The name under which the empty array of a type is kept, e.g. "Calc.Tree.ISum" gives
    /// "EmptySumArray". A type with no text, such as an abstract nonterminal without an interface
    /// name, gives "EmptyArray".
    /// </summary>
    public static string GetVariableName(this INamedValueType type)
    {
      string shortName = EnvironmentNames.GetShortName(type.GetGeneratedText() ?? "");
      return "Empty" + EnvironmentNames.UndecorateInterfaceName(shortName) + "Array";
    }
  }
}
