namespace JetBrains.MelbeTra.PsiGen.Output
{
  /// <summary>
  /// A value written into generated code, such as the initial value of a field.
  /// </summary>
  public interface IGeneratedValue
  {
    string GetGeneratedText();
  }
}
