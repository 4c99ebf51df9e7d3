/*
 * Generates a parser for a two-level precedence expression and inspects the text of each level's
 * parse function.
 */
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// Operator-precedence expressions: one parse function per level of a multilevel nonterminal.
  /// </summary>
  [TestFixture]
  public class MultilevelTest
  {
    [Test]
    public void LevelsChainLoopForLeftAndRecurseForRight()
    {
      // Level "sum" holds add and level "pow" holds pow marked righta; parseE starts at the lowest
      // level, sum calls pow, and pow calls parseESimple for num.
      RunResult run = GeneratorRun.Run(
        "options { parserClassName = \"P\"; parserPackage = \"Q\"; psiStubsPackageName = \"T\"; }\n"
        + "interface e options { multilevel: (\"sum\" add; \"pow\" righta pow); } : add | pow | num;\n"
        + "add : e<LEFT, Left> PLUS e<RIGHT, Right>;\npow : e<BASE, Base> POWER e<EXP, Exp>;\nnum : NUMBER<N, N>;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      string parser = run.Read("P.cs");
      GeneratorRun.AssertParses(parser);
      StringAssert.Contains("tempParsingResult = parseESum();", Body(parser, "parseE"));
      string sum = Body(parser, "parseESum");
      StringAssert.Contains("tempParsingResult = parseEPow();", sum);
      // For left associativity, after its first operand sum loops on PLUS instead of calling
      // itself.
      Assert.That(sum, Does.Match(@"while \(true\)\s*\{\s*tokenType = GetTokenType\(\);\s*if \(tokenType == T\.TokenType\.PLUS\)"));
      Assert.That(sum, Does.Not.Contain("= parseESum("));
      string pow = Body(parser, "parseEPow");
      // For right associativity, pow parses a simple operand, then on POWER recurses into
      // parseEPow, with no loop.
      Assert.That(pow, Does.Match(@"parseESimple\(\);[^}]*if \(tokenType == T\.TokenType\.POWER\)[^}]*tempParsingResult = parseEPow\(\);"));
      Assert.That(pow, Does.Not.Contain("while"));
      StringAssert.Contains("tempParsingResult = parseNum();", Body(parser, "parseESimple"));
    }

    /// <summary>
    /// Cuts from "TreeElement name()" to the next "TreeElement parse", or to the end of the text.
    /// </summary>
    private static string Body(string parser, string function)
    {
      int start = parser.IndexOf("TreeElement " + function + "()");
      Assert.That(start, Is.GreaterThanOrEqualTo(0), function);
      int end = parser.IndexOf("TreeElement parse", start + 1);
      return parser.Substring(start, (end < 0 ? parser.Length : end) - start);
    }
  }
}
