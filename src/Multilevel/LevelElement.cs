namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  /// <summary>
  /// One binary-operator nonterminal of a parsing level, with its associativity.
  /// </summary>
  public class LevelElement
  {
    public const int LEFTA = 0;
    public const int RIGHTA = 1;

    public Nonterminal Nonterminal { get; private set; }

    public int Associativity { get; private set; }

    public LevelElement(Nonterminal nonterminal, int associativity)
    {
      Nonterminal = nonterminal;
      Associativity = associativity;
    }
  }
}
