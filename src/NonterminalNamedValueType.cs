/*
 * Models the type of a named value that refers to a nonterminal, in either its source form or its
 * semantic PSI interface form, and produces the generated interface name for it. Equals and
 * GetHashCode both go through GetGeneratedText, so two instances are equal exactly when they would
 * print the same interface name. UnifyType widens two such types to their common super nonterminal
 * and falls back to a root type when there is none. The semantic flag carries into the result: if
 * either side is semantic, the unified type is semantic.
 */
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen {
  public class NonterminalNamedValueType : INamedValueType {
    private readonly bool myIsSemantic;
    /// <summary>
    /// The nonterminal whose PSI interface name is generated; the semantic flag chooses between its
    /// semantic and source interface names.
    /// </summary>
    private readonly Nonterminal myNonterminal;

    public NonterminalNamedValueType(Nonterminal nonterminal, bool isSemantic) {
      myNonterminal = nonterminal;
      myIsSemantic = isSemantic;
    }

    public string GetGeneratedText() {
      return myIsSemantic ? myNonterminal.GetFqNonCustomSemanticPsiInterfaceName() : myNonterminal.GetFqSourcePsiInterfaceName();
    }

    /// <summary>
    /// Example: unifying a source Expression type with a semantic Statement type gives a semantic
    /// type for their common super nonterminal if one is found, and otherwise SEMANTIC_ROOT_TYPE.
    /// An argument that is not a nonterminal type goes to NamedValueTypeUtil.UnifyDifferentTypes.
    /// </summary>
    public INamedValueType UnifyType(INamedValueType t) {
      if (t.Equals(this)) {
        return t;
      }
      if (!(t is NonterminalNamedValueType)) {
        return NamedValueTypeUtil.UnifyDifferentTypes(this, t);
      }
      NonterminalNamedValueType other = (NonterminalNamedValueType) t;
      Nonterminal commonSuperNonterminal = Nonterminal.FindCommonSuperNonterminal(getNonterminal(), other.getNonterminal());
      bool isSemantic = myIsSemantic || other.myIsSemantic;
      if (commonSuperNonterminal != null) {
        return new NonterminalNamedValueType(commonSuperNonterminal, isSemantic);
      }
      return isSemantic ? NamedValueTypeConsts.SEMANTIC_ROOT_TYPE : NamedValueTypeConsts.SOURCE_ROOT_TYPE;
    }

    public INamedValueType GetSemanticType() {
      Nonterminal semanticSuperNonterminal = myNonterminal.GetSemanticSuperNonterminal();
      if (semanticSuperNonterminal == null) {
        return NamedValueTypeConsts.SEMANTIC_ROOT_TYPE;
      }
      return new NonterminalNamedValueType(semanticSuperNonterminal, true);
    }

    public bool IsSuperTypeFor(INamedValueType t) {
      // The null type counts as a subtype of every nonterminal type, so null fits wherever one of
      // these types is expected.
      if (t is NullNamedValueType) {
        return true;
      }
      if (!(t is NonterminalNamedValueType)) {
        return false;
      }
      NonterminalNamedValueType other = (NonterminalNamedValueType) t;
      // For two nonterminal types, only the nonterminals are compared; the semantic flags play no
      // part.
      return myNonterminal.IsSuperNonterminalFor(other.myNonterminal);
    }

    public Symbol GetSymbol() {
      return myNonterminal;
    }

    public bool IsSemantic() {
      return myIsSemantic;
    }

    public INamedValueType GetSourceType() {
      return new NonterminalNamedValueType(myNonterminal, false);
    }

    /// <summary>
    /// Because comparison goes through the generated text, the semantic flag matters only through
    /// the interface name it selects.
    /// </summary>
    public override bool Equals(object o) {
      if (this == o) {
        return true;
      }
      if (!(o is NonterminalNamedValueType)) {
        return false;
      }
      NonterminalNamedValueType t = (NonterminalNamedValueType) o;
      if (!GetGeneratedText().Equals(t.GetGeneratedText())) {
        return false;
      }
      return true;
    }

    public override int GetHashCode() {
      return GetGeneratedText().GetHashCode();
    }

    /// <summary>
    /// Any symbol that is not a Nonterminal maps to the source root type, and isSemantic is then
    /// ignored.
    /// </summary>
    public static INamedValueType createTypeForSymbol(Symbol symbol, bool isSemantic) {
      if (symbol is Nonterminal) {
        return new NonterminalNamedValueType((Nonterminal) symbol, isSemantic);
      } else {
        return NamedValueTypeConsts.SOURCE_ROOT_TYPE;
      }
    }

    public static INamedValueType createTypeForSymbol(Symbol symbol, Role role) {
      // A null role counts as non-semantic.
      return createTypeForSymbol(symbol, role != null && role.isSemantic());
    }

    public NonterminalNamedValueType getOriginalType() {
      return new NonterminalNamedValueType(myNonterminal, false);
    }

    public override string ToString() {
      return myNonterminal.ToString();
    }

    public Nonterminal getNonterminal() {
      return myNonterminal;
    }
  }
}
