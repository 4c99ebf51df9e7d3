namespace JetBrains.MelbeTra.PsiGen.Util
{
  /// <summary>
  /// A pair compared by value; a class, so callers may pass and test null.
  /// </summary>
  public class Tuple<T1, T2> : System.Tuple<T1, T2>
  {
    public Tuple(T1 item1, T2 item2) : base(item1, item2)
    {
    }
  }
}
