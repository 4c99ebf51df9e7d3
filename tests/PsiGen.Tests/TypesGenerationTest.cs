/*
 * Generates code from a calculator grammar that sets numbering options and marks num as
 * customImpl. It checks the constants in TokenType.cs and ElementType.cs and the factory cases,
 * and all four files, ElementTypeBitsets.cs included, go to the parse check.
 */
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// Token types chained from tokenTypeBeforeFirst, element types numbered from tokenTypeBaseIndex,
  /// and the factory that makes a node of each class (the customImpl class for num).
  /// </summary>
  [TestFixture]
  public class TypesGenerationTest
  {
    [Test]
    public void TokenTypesElementTypesAndFactory()
    {
      // tokenTypeBeforeFirst is given as a string, and the generated code uses its text as an
      // expression; tokenTypeBaseIndex is a number.
      RunResult run = GeneratorRun.Run(
        "options { parserClassName = \"CalcParser\"; parserPackage = \"Calc.Parsing\";\n" +
        "  psiInterfacePackageName = \"Calc.Tree\"; psiStubsPackageName = \"Calc.Tree.Impl\";\n" +
        "  tokenTypeBeforeFirst = \"100\"; tokenTypeBaseIndex = 200; customImplPackage = \"Calc.Custom\"; }\n" +
        "interface expr : sum | num;\n" +
        "sum : PLUS expr<LEFT, Left> expr<RIGHT, Right>;\n" +
        "num options { customImpl; } : NUMBER;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);

      string tokenTypes = run.Read("TokenType.cs");
      // Token constants chain from the start value: NUMBER is 100 + 1 and PLUS is NUMBER + 1.
      // NUMBER comes first even though PLUS appears earlier in the grammar, and LAST_TOKEN_TYPE
      // names the final one.
      StringAssert.Contains("public const int NUMBER = 100 + 1;", tokenTypes);
      StringAssert.Contains("public const int PLUS = NUMBER + 1;", tokenTypes);
      StringAssert.Contains("public const int LAST_TOKEN_TYPE = PLUS;", tokenTypes);

      string elementTypes = run.Read("ElementType.cs");
      // Element types count up from the base, so NUM is 200 and SUM is 201; the interface expr
      // gets no constant.
      StringAssert.Contains("public const int NUM = 200;", elementTypes);
      StringAssert.Contains("public const int SUM = 201;", elementTypes);
      StringAssert.DoesNotContain("EXPR", elementTypes);

      string factory = run.Read("ElementFactory.cs");
      // Because num is customImpl, its node comes from customImplPackage with the Impl suffix,
      // while sum uses the generated class.
      StringAssert.Contains("case ElementType.NUM : element = new Calc.Custom.NumImpl(); break;", factory);
      StringAssert.Contains("case ElementType.SUM : element = new Sum(); break;", factory);

      foreach (string text in new[] { tokenTypes, elementTypes, factory, run.Read("ElementTypeBitsets.cs") })
        GeneratorRun.AssertParses(text);
    }
  }
}
