using System.IO;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen.Parsing
{
  /// <summary>
  /// A syntax error or a lexer error makes Parse return null and report the error's line.
  /// </summary>
  [TestFixture]
  public class GrammarErrorsTest
  {
    [TestCase("a : A;\nb : B\nc : C;", "Syntax error")]
    [TestCase("a : A;\r\n/* x */\r\nb : $B;", "Lexer error")]
    public void ErrorOnLine3(string grammar, string kind)
    {
      TextWriter saved = Program.ErrorWriter;
      StringWriter errors = new StringWriter();
      Program.ErrorWriter = errors;
      try
      {
        Assert.IsNull(GrammarParsing.Parse(grammar));
      }
      finally
      {
        Program.ErrorWriter = saved;
      }
      StringAssert.Contains("(3): error: " + kind, errors.ToString());
    }
  }
}
