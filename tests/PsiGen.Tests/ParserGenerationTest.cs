/*
 * Runs the generator on small expression grammars and checks the parser's text. It looks for one
 * parse function per nonterminal, Match calls for tokens and syntax-valid output files. It also
 * checks when a token set is tested through a bitset.
 */
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The parser, its token bitsets and its error messages, generated from a grammar.
  /// </summary>
  [TestFixture]
  public class ParserGenerationTest
  {
    /// <summary>
    /// The closing brace is left off so each test can append more options before closing the block.
    /// </summary>
    private const string Options = "options { parserClassName = \"CalcParser\"; parserPackage = \"Calc.Parsing\";"
                                   + " psiInterfacePackageName = \"Calc.Tree\"; psiStubsPackageName = \"Calc.Tree.Impl\"; ";

    [Test]
    public void ParserHasParseFunctionsAndParses()
    {
      RunResult run = GeneratorRun.Run(Options + "}\ninterface expr : sum | num;\n"
                                       + "sum : num<LEFT, Left> PLUS num<RIGHT, Right>;\nnum : NUMBER<NUMBER, Number>;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      string parser = run.Read("CalcParser.cs");
      foreach (string name in new[] { "Expr", "Sum", "Num" })
        StringAssert.Contains("TreeElement parse" + name + "()", parser);
      foreach (string token in new[] { "PLUS", "NUMBER" })
        StringAssert.Contains("Match(Calc.Tree.Impl.TokenType." + token + ",", parser);
      GeneratorRun.AssertParses(parser);
      GeneratorRun.AssertParses(run.Read("TokenBitsets.cs"));
      GeneratorRun.AssertParses(run.Read("ErrorMessages.cs"));
    }

    [Test]
    public void TermSetOfThresholdSizeIsCheckedByBitset()
    {
      // With a threshold of 3, x's alternatives start with A, B or C, three tokens, so their test
      // goes through TokenBitset_0, while D alone is compared directly.
      RunResult run = GeneratorRun.Run(Options + "tokenBitsetThreshold = 3; }\ns : x<X, X> | D<D, D>;\n"
                                       + "x : A<A, A> | B<B, B> | C<C, C>;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      string parser = run.Read("CalcParser.cs");
      StringAssert.Contains("if ((tokenType != EOF && TokenBitsets.TokenBitset_0[tokenType]))", parser);
      StringAssert.Contains("if (tokenType == Calc.Tree.Impl.TokenType.D)", parser);
      StringAssert.Contains("TokenBitset_0 = new NodeTypeSet(new int[] { Calc.Tree.Impl.TokenType.A,"
                            + " Calc.Tree.Impl.TokenType.B, Calc.Tree.Impl.TokenType.C, });", run.Read("TokenBitsets.cs"));
    }
  }
}
