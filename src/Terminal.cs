using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen
{
  public class Terminal : Symbol
  {
    public Terminal(string name) : base(name)
    {
    }

    /// <summary>
    /// The token type constant: the tokenTypePrefix option followed by the terminal's name.
    /// </summary>
    public override string GetElementType()
    {
      return Grammar.Options.TokenTypePrefix + Name;
    }

    protected override string GetSymbolTypePackageName()
    {
      return Grammar.Options.GetTokenTypePackageName();
    }

    public override string GetTypeInterfaceName()
    {
      return Grammar.Options.TokenTypeInterfaceName;
    }

    public override string GetErrorMessageText(CodeWriter writer)
    {
      return Name;
    }

    public override INamedValueType CreateTypeFromSymbol(Role role)
    {
      return new TerminalNamedValueType(this);
    }

    /// <summary>
    /// Terminals are leaves of the grammar graph: nothing is derived from them.
    /// </summary>
    public override List<GrammarEdge> GetInEdges()
    {
      return new List<GrammarEdge>();
    }
  }
}
