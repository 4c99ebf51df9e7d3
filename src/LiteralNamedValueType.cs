using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A type given by its text: a root type, object, or a custom return type.
  /// </summary>
  public class LiteralNamedValueType : INamedValueType
  {
    private readonly string myText;
    private readonly bool myIsSemantic;

    public LiteralNamedValueType(string text, bool isSemantic)
    {
      myText = text;
      myIsSemantic = isSemantic;
    }

    public string GetGeneratedText()
    {
      return myText;
    }

    public INamedValueType UnifyType(INamedValueType t)
    {
      return NamedValueTypeUtil.UnifyDifferentTypes(this, t);
    }

    /// <summary>
    /// Source types map to the semantic root; a semantic type stays as it is.
    /// </summary>
    public INamedValueType GetSemanticType()
    {
      return myIsSemantic ? this : NamedValueTypeConsts.SEMANTIC_ROOT_TYPE;
    }

    /// <summary>
    /// A root type holds every node type of its kind; any other literal only itself and null.
    /// </summary>
    public bool IsSuperTypeFor(INamedValueType t)
    {
      if (Equals(t) || t is NullNamedValueType)
        return true;
      if (Equals(NamedValueTypeConsts.OBJECT_TYPE))
        return true;
      if (Equals(NamedValueTypeConsts.SEMANTIC_ROOT_TYPE))
        return t.IsSemantic();
      return Equals(NamedValueTypeConsts.SOURCE_ROOT_TYPE) && t.GetSymbol() != null;
    }

    public Symbol GetSymbol()
    {
      return null;
    }

    public bool IsSemantic()
    {
      return myIsSemantic;
    }

    public INamedValueType GetSourceType()
    {
      return myIsSemantic ? NamedValueTypeConsts.SOURCE_ROOT_TYPE : this;
    }

    public override bool Equals(object o)
    {
      LiteralNamedValueType other = o as LiteralNamedValueType;
      return other != null && myText == other.myText && myIsSemantic == other.myIsSemantic;
    }

    public override int GetHashCode()
    {
      return myText.GetHashCode();
    }

    public override string ToString()
    {
      return myText;
    }
  }
}
