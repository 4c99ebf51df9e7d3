using System;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A terminal as it occurs in a lookahead set, optionally with the method that checks it
  /// specially (from "^X" in the grammar).
  /// </summary>
  public class TerminalOccurence : IComparable<TerminalOccurence>
  {
    private readonly Terminal myTerminal;
    private readonly string myCheckingMethod;

    public TerminalOccurence(Terminal terminal) : this(terminal, null)
    {
    }

    public TerminalOccurence(Terminal terminal, string checkingMethod)
    {
      myTerminal = terminal;
      myCheckingMethod = checkingMethod;
    }

    public Terminal getTerminal()
    {
      return myTerminal;
    }

    public string getCheckingMethod()
    {
      return myCheckingMethod;
    }

    /// <summary>
    /// By terminal, then by checking method, an occurrence without one first.
    /// </summary>
    public int CompareTo(TerminalOccurence other)
    {
      int result = myTerminal.CompareTo(other.myTerminal);
      if (result != 0)
        return result;
      return string.Compare(myCheckingMethod, other.myCheckingMethod, StringComparison.Ordinal);
    }

    public override bool Equals(object o)
    {
      TerminalOccurence other = o as TerminalOccurence;
      return other != null && myTerminal.Name == other.myTerminal.Name && myCheckingMethod == other.myCheckingMethod;
    }

    public override int GetHashCode()
    {
      return myTerminal.Name.GetHashCode() * 31 + (myCheckingMethod == null ? 0 : myCheckingMethod.GetHashCode());
    }

    public override string ToString()
    {
      return myCheckingMethod == null ? myTerminal.Name : myTerminal.Name + "^" + myCheckingMethod;
    }
  }
}
