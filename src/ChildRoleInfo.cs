using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The type of the children a nonterminal has under one role, and whether there may be several.
  /// </summary>
  public class ChildRoleInfo
  {
    private readonly Tuple<INamedValueType, bool> myReturnType;

    public ChildRoleInfo(Role role)
    {
      myReturnType = role.getGetterType();
    }

    private ChildRoleInfo(Tuple<INamedValueType, bool> returnType)
    {
      myReturnType = returnType;
    }

    /// <summary>
    /// The same role met again in a sequence: the role holds several children.
    /// </summary>
    public ChildRoleInfo CombineSeq(ChildRoleInfo other)
    {
      Tuple<INamedValueType, bool> common = Nonterminal.FindCommonType(myReturnType, other.myReturnType);
      return new ChildRoleInfo(new Tuple<INamedValueType, bool>(common.Item1, true));
    }

    /// <summary>
    /// The same role met in another alternative: one child of either type.
    /// </summary>
    public ChildRoleInfo CombineAlt(ChildRoleInfo other)
    {
      return new ChildRoleInfo(Nonterminal.FindCommonType(myReturnType, other.myReturnType));
    }

    public Tuple<INamedValueType, bool> GetReturnType()
    {
      return myReturnType;
    }
  }
}
