using System;
using JetBrains.MelbeTra.PsiGen.Generator;


namespace JetBrains.MelbeTra.PsiGen {
  /// <summary>
  /// Nonterminal Parameter 
  /// </summary>
  public class NonterminalParameter {
    /// <summary>
    /// Parameter of a nonterminal. The type text is set only by the string constructor; the others
    /// fall back to the tree element class name.
    /// </summary>
    private readonly string myName;
    private readonly INamedValueType myType;
    private readonly String myTypeText;

    public NonterminalParameter(string name, string type) {
      myName = name;
      myTypeText = type;
    }

    public NonterminalParameter(string name, Nonterminal nonterminal) {
      myName = name;
      myTypeText = null;
      // A null role gives the non-semantic type.
      myType = NonterminalNamedValueType.createTypeForSymbol(nonterminal, null);
    }

    public NonterminalParameter(string name, Terminal terminal) {
      myName = name;
      myTypeText = null;
      myType = new TerminalNamedValueType(terminal);
    }

    public String getTypeText() {
      if (myTypeText != null) {
        return myTypeText;
      }
      return EnvironmentNames.TreeElementClassFQName;
    }

    /// <summary>
    /// A parameter given by its type text has the source root type, read when asked for: the
    /// root types are set only after the grammar has been read.
    /// </summary>
    public INamedValueType getType() {
      return myType ?? NamedValueTypeConsts.SOURCE_ROOT_TYPE;
    }

    public string getName() {
      return myName;
    }
  }
}
