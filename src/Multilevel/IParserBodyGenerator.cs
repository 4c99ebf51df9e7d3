using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen.Multilevel
{
  /// <summary>
  /// Writes the body of one parse function.
  /// </summary>
  public interface IParserBodyGenerator
  {
    string GetParsingFunctionName();

    string GenerateParserBody(IGeneratorHelper helper, CodeWriter printer);
  }
}
