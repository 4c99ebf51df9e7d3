using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The type of a token child: the token node type of the environment.
  /// </summary>
  public class TerminalNamedValueType : INamedValueType
  {
    /// <summary>
    /// The token node type, not bound to a terminal.
    /// </summary>
    public static readonly TerminalNamedValueType TOKEN_TYPE = new TerminalNamedValueType(null);

    private readonly Terminal myTerminal;

    public TerminalNamedValueType(Terminal terminal)
    {
      myTerminal = terminal;
    }

    public string GetGeneratedText()
    {
      return EnvironmentNames.TokenElementClassFqName;
    }

    public INamedValueType UnifyType(INamedValueType t)
    {
      return NamedValueTypeUtil.UnifyDifferentTypes(this, t);
    }

    public INamedValueType GetSemanticType()
    {
      return NamedValueTypeConsts.SEMANTIC_ROOT_TYPE;
    }

    public bool IsSuperTypeFor(INamedValueType t)
    {
      return t is TerminalNamedValueType || t is NullNamedValueType;
    }

    public Symbol GetSymbol()
    {
      return myTerminal;
    }

    public bool IsSemantic()
    {
      return false;
    }

    public INamedValueType GetSourceType()
    {
      return this;
    }

    /// <summary>
    /// Every token has the same type in generated code, whichever terminal it is.
    /// </summary>
    public override bool Equals(object o)
    {
      return o is TerminalNamedValueType;
    }

    public override int GetHashCode()
    {
      return GetGeneratedText().GetHashCode();
    }

    public override string ToString()
    {
      return GetGeneratedText();
    }
  }
}
