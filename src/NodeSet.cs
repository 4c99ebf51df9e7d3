/*
 * Collects the text of generated bitset declarations and hands out their names. Token and element
 * sets are deduplicated by content, so asking twice for an equal set returns the same name without
 * rendering again. FIRST bitsets are added once per nonterminal, with no caching. Each rendered
 * declaration is stored in one list, and GenerateTokenBitsets writes that whole list into the
 * TokenBitsets template, so it must run after all the other calls.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using JetBrains.MelbeTra.PsiGen.Rules;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen
{
  /// This class managers TokenBitsets and ElementBitsets which are used while generating parser
  public class NodeSet
  {
    /// <summary>
    /// Rendered text of every bitset in creation order, token and element bitsets alike.
    /// </summary>
    private readonly List<string> myTokenBitsets = new List<string>();
    /// <summary>
    /// Keys are compared by set contents, but the caller's own HashSet is stored as the key, so
    /// changing that set afterwards would break later lookups.
    /// </summary>
    private readonly Dictionary<HashSet<Symbol>, string> myElementSetToBitsetName =
      new Dictionary<HashSet<Symbol>, string>(new MyComparerForSymbols());

    private readonly
       Dictionary<HashSet<TerminalOccurence>, string> myTokenSetToBitsetName =
         new Dictionary<HashSet<TerminalOccurence>, string>(new MyComparer());

    private readonly Grammar myGrammar;

    public NodeSet(Grammar grammar)
    {
      myGrammar = grammar;
    }

    public void GenerateTokenBitsets(CodeWriter writer)
    {
      VelocityContext context = new VelocityContext();
      context.Put("stubpackage", myGrammar.Options.ParserPackage);
      context.Put("name", "TokenBitsets");
      List<string> bitsets = new List<string>();
      foreach (string tokenbitset in myTokenBitsets)
      {
        bitsets.Add(tokenbitset);
      }
      context.Put("bitsets", bitsets);
      writer.ExpandTemplate("Grammar.Bitsets", context);
    }


    public string GenerateElementSet(CodeWriter writer, HashSet<Symbol> elementSet)
    {
      // A null result means no equal set has been rendered yet.
      string bitsetName = myElementSetToBitsetName.TryGetValue(elementSet);

      if (bitsetName != null) return bitsetName;

      // Entries are only ever added, so the count gives a fresh index: ElementBitset_0, then
      // ElementBitset_1. This numbering is separate from the TokenBitset_ numbering.
      bitsetName = "ElementBitset_" + myElementSetToBitsetName.Count;
      AddSymbolBitset(bitsetName, elementSet, writer);
      myElementSetToBitsetName.Add(elementSet, bitsetName);
      return bitsetName;
    }

    public string GenerateTokenBitset(CodeWriter writer, HashSet<TerminalOccurence> termset)
    {
      string bitset = myTokenSetToBitsetName.TryGetValue(termset);

      if (bitset != null) return bitset;

      string name = "TokenBitset_" + myTokenSetToBitsetName.Count;
      AddTokenBitset(name, termset, writer);
      myTokenSetToBitsetName.Add(termset, name);
      return name;
    }

    /// <summary>
    /// Produces a bitset named FIRST_ followed by the nonterminal's name for each nonterminal,
    /// computing a new FIRST set each time and skipping the dedup maps.
    /// </summary>
    public void AddAllFirstBitsets(CodeWriter writer, ICollection<Nonterminal> nonterminals)
    {
      foreach (var nonterminal in nonterminals)
      {
        string name = "FIRST_" + nonterminal.Name;
        HashSet<TerminalOccurence> termset = new HashSet<TerminalOccurence>();

        nonterminal.First(termset);
        AddTokenBitset(name, termset, writer);
      }
    }

    private void AddTokenBitset(string name, HashSet<TerminalOccurence> termset, CodeWriter writer)
    {
      VelocityContext context = new VelocityContext();
      List<string> tokenTypes = new List<string>();
      var sortedTermset = termset.ToList();
      // Sorting makes the generated output stable, because HashSet enumeration order is not
      // defined.
      sortedTermset.Sort((x, y) => x.CompareTo(y));
      foreach (TerminalOccurence terminalOccurence in sortedTermset)
      {
        var terminal = terminalOccurence.getTerminal();
        // Each entry reads as token-type package, then interface name, then element type, joined
        // by dots.
        tokenTypes.Add(myGrammar.Options.GetTokenTypePackageName()
                       + "." + terminal.GetTypeInterfaceName() + "." + terminal.GetElementType());
      }

      context.Put("name", name);
      context.Put("tokentypes", tokenTypes);
      string bitset = writer.ExpandTemplateToString("Grammar.TokenBitset", context);
      myTokenBitsets.Add(bitset);
    }

    private void AddSymbolBitset(string name, HashSet<Symbol> symbolset, CodeWriter writer)
    {
      VelocityContext context = new VelocityContext();
      List<string> tokenTypes = new List<string>();
      var sortedSymbolset = symbolset.ToList();
      sortedSymbolset.Sort((x, y) => x.CompareTo(y));
      foreach (Symbol symbol in sortedSymbolset)
      {
        tokenTypes.Add(symbol.GetQualifiedElementType());
      }

      context.Put("name", name);
      context.Put("tokentypes", tokenTypes);
      // Element bitsets also pass the stub package to the template, which token bitsets do not.
      context.Put("stubpackage", myGrammar.Options.PsiStubsPackageName);
      string bitset = writer.ExpandTemplateToString("Grammar.TokenBitset", context);
      myTokenBitsets.Add(bitset);
    }
  }

  /// <summary>
  /// Compares token sets by contents, ignoring order. The hash is the sum of the element hashes, so
  /// equal sets hash equally whatever their enumeration order, and the sum wraps silently on
  /// overflow in the default unchecked context.
  /// </summary>
  class MyComparer : IEqualityComparer<HashSet<TerminalOccurence>>
  {
    #region IEqualityComparer<HashSet<TerminalOccurence>> Members

    public bool Equals(HashSet<TerminalOccurence> x, HashSet<TerminalOccurence> y)
    {
      return x.SetEquals(y);
    }

    public int GetHashCode(HashSet<TerminalOccurence> obj)
    {
      int result = 0;
      foreach (var o in obj)
      {
        result += o.GetHashCode();
      }
      return result;
    }

    #endregion
  }

  /// <summary>
  /// Compares symbol sets the same way, by contents with an order-independent summed hash.
  /// </summary>
  class MyComparerForSymbols : IEqualityComparer<HashSet<Symbol>>
  {
    #region IEqualityComparer<HashSet<Symbol>> Members

    public bool Equals(HashSet<Symbol> x, HashSet<Symbol> y)
    {
      return x.SetEquals(y);
    }

    public int GetHashCode(HashSet<Symbol> obj)
    {
      int result = 0;
      foreach (Symbol symbol in obj)
      {
        result += symbol.GetHashCode();
      }
      return result;
    }

    #endregion
  }
}
