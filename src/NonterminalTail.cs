using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Rules;

namespace JetBrains.MelbeTra.PsiGen {
  /// <summary>
  /// Represents a tail (= a set of tokens that can appear right of a particular point in the grammar) of an occurence of a nonterminal
  /// </summary>
  public class NonterminalTail {
    /// <summary>
    /// Tail sets are mutated in place by the Append helpers, so tails that must evolve apart need
    /// their own clones.
    /// </summary>
    public Nonterminal Nonterminal { get; private set; }
    public TerminalSet Tail { get; private set; }
    public NonterminalTail(Nonterminal nonterminal, TerminalSet tail) {
      Nonterminal = nonterminal;
      Tail = tail;
    }
    /// <summary>
    /// Starts with an empty set marked true, the same shape AppendEpsion appends.
    /// </summary>
    public NonterminalTail(Nonterminal nonterminal) {
      Nonterminal = nonterminal;
      Tail = new TerminalSet(new HashSet<TerminalOccurence>(), true);
    }

    /// <summary>
    /// Given a set of future nontermnal tails (= a description of the list of tail sets), 
    /// split this future up into n tail sets
    /// </summary>
    /// <param name="nonterminalTails"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    public static HashSet<NonterminalTail>[] SplitFuture(HashSet<NonterminalTail> nonterminalTails, int n) {
      // Each of the n slots gets its own deep copies, so appending in one branch does not touch
      // the others. With n = 0 the result is an empty array.
      HashSet<NonterminalTail>[] result = new HashSet<NonterminalTail>[n];
      for (int i = 0; i < n; i++) {
        result[i] = new HashSet<NonterminalTail>();
        foreach (NonterminalTail current in nonterminalTails) {
          result[i].Add(current.Clone());
        }
      }
      return result;
    }

    public NonterminalTail Clone() {
      return new NonterminalTail(this.Nonterminal, Tail.Clone());
    }

    /// <summary>
    /// Merge
    /// </summary>
    /// <param name="nonterminalTails"></param>
    /// <param name="futures"></param>
    public static void MergeFutures(HashSet<NonterminalTail> nonterminalTails, HashSet<NonterminalTail>[] futures) {
      // The input set is overwritten rather than extended. It may be passed in as one of the
      // futures only if its contents are not needed, because it is emptied first.
      nonterminalTails.Clear();
      for (int i = 0; i < futures.Length; ++i) {
        HashSet<NonterminalTail> futureOfInterest = futures[i];
        foreach (NonterminalTail futureOfInterestElement in futureOfInterest) {
          nonterminalTails.Add(futureOfInterestElement);
        }
      }
    }

    /// <summary>
    /// Append an epsilon symbol to all tails in the nonterminal tail given as parameter
    /// E.g. used to model subrule end transitions
    /// </summary>
    /// <param name="nonterminalTails"></param>
    public static void AppendEpsion(HashSet<NonterminalTail> nonterminalTails) {
      // One epsilon set is shared by every Append call. This holds only if Append does not keep a
      // reference to it.
      TerminalSet epsilonTerminalSet = new TerminalSet(new HashSet<TerminalOccurence>(), true);
      foreach (NonterminalTail nonterminalTail in nonterminalTails) {
        nonterminalTail.Tail.Append(epsilonTerminalSet);
      }
    }
    /// <summary>
    /// Append a terminal symbol to all tails in the nonterminal tail given as parameter
    /// E.g. used to model subrule continue transitions
    /// </summary>
    /// <param name="terminal"></param>
    /// <param name="nonterminalTails"></param>
    public static void AppendTerminal(Terminal terminal, HashSet<NonterminalTail> nonterminalTails) {
      foreach (NonterminalTail nonterminalTail in nonterminalTails) {
        nonterminalTail.Tail.Append(new TerminalOccurence(terminal));
      }
    }
  }
}
