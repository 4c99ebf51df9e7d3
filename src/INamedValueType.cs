namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The type of a value in generated code: what a getter returns or a label holds.
  /// </summary>
  public interface INamedValueType
  {
    string GetGeneratedText();

    /// <summary>
    /// The nearest type both this and t belong to, or null when there is none.
    /// </summary>
    INamedValueType UnifyType(INamedValueType t);

    INamedValueType GetSemanticType();

    bool IsSuperTypeFor(INamedValueType t);

    Symbol GetSymbol();

    bool IsSemantic();

    INamedValueType GetSourceType();
  }
}
