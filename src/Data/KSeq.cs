using System.Collections.Generic;
using System.Linq;

namespace JetBrains.MelbeTra.PsiGen.Data
{
  /// <summary>
  /// A sequence of at most k terminal occurrences: what a rule may start with, cut after k
  /// terminals. A shorter sequence means the derivation ends there.
  /// </summary>
  public class KSeq
  {
    private readonly List<TerminalOccurence> mySequence;
    private readonly int myK;

    private KSeq(List<TerminalOccurence> sequence, int k)
    {
      mySequence = sequence;
      myK = k;
    }

    public KSeq(TerminalOccurence occurence) : this(new List<TerminalOccurence> { occurence }, 1)
    {
    }

    public static KSeq Epsilon(int k)
    {
      return new KSeq(new List<TerminalOccurence>(), k);
    }

    /// <summary>
    /// Adds to result every sequence of first followed by a sequence of second, cut to k terminals
    /// (the larger k of the two). Returns whether any of them is not already in first.
    /// </summary>
    public static bool Append(HashSet<KSeq> result, HashSet<KSeq> first, HashSet<KSeq> second)
    {
      bool changed = false;
      foreach (KSeq head in first)
      {
        foreach (KSeq tail in second)
        {
          int k = System.Math.Max(head.myK, tail.myK);
          var appended = new KSeq(head.mySequence.Concat(tail.mySequence).Take(k).ToList(), k);
          result.Add(appended);
          changed |= !first.Contains(appended);
        }
      }
      return changed;
    }

    public override bool Equals(object o)
    {
      KSeq other = o as KSeq;
      return other != null && mySequence.SequenceEqual(other.mySequence);
    }

    public override int GetHashCode()
    {
      int hash = 17;
      foreach (TerminalOccurence occurence in mySequence)
        hash = hash * 31 + occurence.GetHashCode();
      return hash;
    }

    public override string ToString()
    {
      return string.Join(" ", mySequence);
    }
  }
}
