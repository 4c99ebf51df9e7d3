using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public static class RuleUtil
  {
    /// <summary>
    /// Adds what an error message should name when the rule was expected: a nonterminal marked
    /// expectedSymbol by itself, otherwise the terminals and expected-symbol nonterminals the rule
    /// can start with.
    /// </summary>
    public static void AddExpectedSymbols(HashSet<Symbol> expectedSymbols, Rule rule)
    {
      AddExpectedSymbols(expectedSymbols, rule, new HashSet<Nonterminal>());
    }

    private static void AddExpectedSymbols(HashSet<Symbol> expectedSymbols, Rule rule, HashSet<Nonterminal> visited)
    {
      var terminalRule = rule as TerminalRule;
      if (terminalRule != null)
      {
        expectedSymbols.Add(terminalRule.GetTerminal());
        return;
      }
      var nonterminalRule = rule as NonterminalRule;
      if (nonterminalRule != null)
      {
        Nonterminal nonterminal = nonterminalRule.GetNonterminal();
        if (nonterminal.IsExpectedSymbol)
          expectedSymbols.Add(nonterminal);
        // The visited set stops the descent at left recursion.
        else if (visited.Add(nonterminal))
          AddExpectedSymbols(expectedSymbols, nonterminal.Rule, visited);
        return;
      }
      foreach (Rule subRule in rule.getFirstSubRules())
        AddExpectedSymbols(expectedSymbols, subRule, visited);
    }

    /// <summary>
    /// Adds the first-k sequences of one or more repetitions of the rule, appending repetitions
    /// until no new sequence comes up (sequences are cut to k terminals, so this ends).
    /// </summary>
    internal static void AddRepetitions(int k, Rule rule, HashSet<KSeq> result)
    {
      HashSet<KSeq> once = rule.getFirstK(k);
      var previous = new HashSet<KSeq>(once);
      while (true)
      {
        int count = result.Count;
        result.addAll(previous);
        if (result.Count == count)
          return;
        var next = new HashSet<KSeq>();
        KSeq.Append(next, previous, once);
        previous = next;
      }
    }

    /// <summary>
    /// Creation code for a part that may be left out: the part when it adds the child of the role
    /// (and the child has not been added before), "" otherwise.
    /// </summary>
    internal static string GenerateOptionalCreation(Rule rule, CodeWriter printer, Role role, TraversalContext context)
    {
      if (context.ChildHasBeenAdded)
        return "";
      var local = new TraversalContext(false);
      string result = rule.generateCreateElementWithRole(printer, role, local);
      if (result == null || !local.ChildHasBeenAdded)
        return "";
      context.ChildHasBeenAdded = true;
      return result;
    }
  }
}
