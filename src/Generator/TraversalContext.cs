namespace JetBrains.MelbeTra.PsiGen.Generator
{
  /// <summary>
  /// State carried along a rule while element-creation code is generated.
  /// </summary>
  public class TraversalContext
  {
    public bool ChildHasBeenAdded { get; set; }

    public TraversalContext(bool childHasBeenAdded)
    {
      ChildHasBeenAdded = childHasBeenAdded;
    }
  }
}
