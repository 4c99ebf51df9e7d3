namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A "#name:" label on a rule element: a variable of the parse function that holds what the
  /// element parsed. Labels with the same name are the same variable.
  /// </summary>
  public class Label
  {
    private readonly string myName;
    private readonly Symbol mySymbol;
    private readonly Role myRole;

    private Label(string name, Symbol symbol, Role role)
    {
      myName = name;
      mySymbol = symbol;
      myRole = role;
    }

    /// <summary>
    /// Returns null when no label name is given.
    /// </summary>
    public static Label createLabel(string name, Symbol symbol, Role role)
    {
      return name == null ? null : new Label(name, symbol, role);
    }

    public string getName()
    {
      return myName;
    }

    /// <summary>
    /// Computed on request, since the root types exist only once the grammar has been read.
    /// </summary>
    public INamedValueType getType()
    {
      return mySymbol.CreateTypeFromSymbol(myRole);
    }

    public override bool Equals(object o)
    {
      Label other = o as Label;
      return other != null && myName.Equals(other.myName);
    }

    public override int GetHashCode()
    {
      return myName.GetHashCode();
    }

    public override string ToString()
    {
      return myName;
    }
  }
}
