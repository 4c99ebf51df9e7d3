using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A set of terminal occurrences plus a flag for the empty sequence: the FIRST set of what
  /// follows a point in the grammar, where the flag means that the rest may derive nothing.
  /// </summary>
  public class TerminalSet
  {
    public HashSet<TerminalOccurence> TerminalOccurences { get; private set; }
    public bool HasEmptyElement { get; private set; }

    public TerminalSet(HashSet<TerminalOccurence> occurences, bool hasEmptyElement)
    {
      TerminalOccurences = occurences;
      HasEmptyElement = hasEmptyElement;
    }

    /// <summary>
    /// The terminals of the occurrences, whatever their special checking.
    /// </summary>
    public HashSet<Terminal> GetTerminals()
    {
      var result = new HashSet<Terminal>();
      foreach (TerminalOccurence occurence in TerminalOccurences)
        result.Add(occurence.getTerminal());
      return result;
    }

    public TerminalSet Clone()
    {
      return new TerminalSet(new HashSet<TerminalOccurence>(TerminalOccurences), HasEmptyElement);
    }

    /// <summary>
    /// Adds the other set's elements; returns whether this set grew.
    /// </summary>
    public bool Union(TerminalSet other)
    {
      bool changed = false;
      foreach (TerminalOccurence occurence in other.TerminalOccurences)
        changed |= TerminalOccurences.Add(occurence);
      if (other.HasEmptyElement && !HasEmptyElement)
      {
        HasEmptyElement = true;
        changed = true;
      }
      return changed;
    }

    /// <summary>
    /// Concatenates as FIRST of a sequence does: the other set counts only while this one may be
    /// empty, and the result may be empty only if both may.
    /// </summary>
    public void Append(TerminalSet other)
    {
      if (!HasEmptyElement)
        return;
      TerminalOccurences.UnionWith(other.TerminalOccurences);
      HasEmptyElement = other.HasEmptyElement;
    }

    public void Append(TerminalOccurence occurence)
    {
      if (!HasEmptyElement)
        return;
      TerminalOccurences.Add(occurence);
      HasEmptyElement = false;
    }
  }
}
