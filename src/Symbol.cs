/*
 * Holds the name and grammar reference shared by terminals and nonterminals, orders symbols by
 * name, and builds a qualified element type from parts supplied by subclasses. Static helpers
 * render the text of a PSI child-role check from a lookahead set and the RoleCheck template.
 */
using System;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.MelbeTra.PsiGen
{
  /// Common class for Nonterminals and Terminals
  public abstract class Symbol : GrammarNode, IComparable<Symbol>
  {
    private string name;

    private Grammar grammar;

    protected Symbol(string name)
    {
      Name = name;
    }

    public string Name { get => name; private set => name = value; }

    public override string ToString()
    {
      return Name;
    }

    #region IComparable<Symbol> Members

    /// <summary>
    /// Ordinal comparison sorts uppercase letters before lowercase ones; NodeSet relies on this for
    /// its stable bitset order.
    /// </summary>
    public int CompareTo(Symbol other)
    {
      return string.Compare(Name, other.Name, StringComparison.Ordinal);
    }

    #endregion

    public void Write(StringBuilder buffer)
    {
      buffer.Append(Name);
    }

    public Grammar Grammar { get => grammar; set => grammar = value; }

    public string GetQualifiedElementType()
    {
      // Produces the package, the type interface and the element type joined by dots.
      return GetSymbolTypePackageName() + "." + GetTypeInterfaceName() + "." + GetElementType();
    }

    public abstract string GetElementType();

    protected abstract string GetSymbolTypePackageName();

    public abstract string GetTypeInterfaceName();

    /// <summary>
    /// Uses a lookahead set made of this symbol alone.
    /// </summary>
    public virtual string GenerateGetChildRole(string role, CodeWriter printer)
    {
      HashSet<Symbol> lookahead = new HashSet<Symbol>();
      lookahead.Add(this);
      return GenerateGetChildRoleLookaheadCheck(Grammar, lookahead, role, printer);
    }

    public abstract string GetErrorMessageText(CodeWriter writer);

    public abstract INamedValueType CreateTypeFromSymbol(Role role);

    /// <summary>
    /// Emits "if (" and the lookahead condition, then ") {" and the rendered role check on its own
    /// line.
    /// </summary>
    protected static string GenerateGetChildRoleLookaheadCheck(Grammar grammar, HashSet<Symbol> lookahead, string role,
                                                               CodeWriter printer)
    {
      StringBuilder result = new StringBuilder();

      result.Append("if (");
      result.Append(Rule.GeneratePsiLookahead(grammar, lookahead, printer, false));
      result.Append(") {\n");
      result.Append(GenerateRoleCheck(role, printer) + "\n");
      return result.ToString();
    }

    protected static string GenerateRoleCheck(string role, CodeWriter printer)
    {
      VelocityContext context = new VelocityContext();
      // A null role sets roleflag to "no" and passes the placeholder text <!NULL!> as the role.
      context.Put("roleflag", (role != null) ? "yes" : "no");
      context.Put("role", ((role != null) ? role : "<!NULL!>"));
      context.Put("advance", Rule.generatePsiAdvance(printer));
      return printer.ExpandTemplateToString("RoleCheck", context);
    }

    /// <summary>
    /// Returns false as soon as it finds a letter that is not uppercase; digits and punctuation are
    /// ignored. "ID_2" gives true and "Expr" gives false.
    /// </summary>
    public static bool IsTerminalName(string name)
    {
      for (int i = 0; i < name.Length; i++)
      {
        char ch = name[i];
        if (char.IsLetter(ch) && !char.IsUpper(ch))
        {
          return false;
        }
      }
      return true;
    }
  }
}
