/*
 * Models the type of the null value, with the generated text null and no symbol. It unifies only
 * with a value equal to itself and is a supertype only of such a value. For any other type
 * UnifyType returns null, so callers must handle a null result.
 */
namespace JetBrains.MelbeTra.PsiGen {
  public class NullNamedValueType : INamedValueType {
    /// <summary>
    /// Shared instance that IsSuperTypeFor checks in other types compare against by type.
    /// </summary>
    public static NullNamedValueType NullType = new NullNamedValueType();

    public string GetGeneratedText() {
      return "null";
    }

    public INamedValueType UnifyType(INamedValueType t) {
      if (this.Equals(t)) {
        return this;
      }
      return null;
    }

    public INamedValueType GetSemanticType() {
      return this;
    }

    public bool IsSuperTypeFor(INamedValueType t) {
      return this.Equals(t);
    }

    public Symbol GetSymbol() {
      return null;
    }

    public bool IsSemantic() {
      return false;
    }

    public INamedValueType GetSourceType() {
      return this;
    }
  }
}
