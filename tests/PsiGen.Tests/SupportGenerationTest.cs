/*
 * Runs the generator on a small calculator grammar, where the interface expr covers sum and num,
 * and checks the support files it writes. The checks cover navigator signatures, visitor methods,
 * the empty-array fields, and that each listed output file passes GeneratorRun.AssertParses.
 */
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// Navigators (one method per nonterminal role), the node visitor (one visit per node class,
  /// interface included), the empty arrays (one per type) and the generated tests.
  /// </summary>
  [TestFixture]
  public class SupportGenerationTest
  {
    [Test]
    public void NavigatorsVisitorsEmptyArraysAndTests()
    {
      // In this grammar, sum has two expr roles, Left and Right, and num has one token role;
      // testTargetSubdir puts the generated test under Test/.
      RunResult run = GeneratorRun.Run(
        "options { parserClassName = \"CalcParser\"; parserPackage = \"Calc.Parsing\";\n" +
        "  psiInterfacePackageName = \"Calc.Tree\"; psiStubsPackageName = \"Calc.Tree.Impl\";\n" +
        "  visitorClassName = \"CalcVisitor\"; testTargetSubdir = \"Test\"; }\n" +
        "interface expr : sum | num;\n" +
        "sum : PLUS expr<LEFT, Left> expr<RIGHT, Right>;\n" +
        "num : NUMBER<NUMBER, Number>;\n");
      // Passing run.Err as the message makes a failing exit code show the generator's error
      // output.
      Assert.AreEqual(0, run.ExitCode, run.Err);

      string navigator = run.Read("SumNavigator.cs");
      // Both roles hold an expr, so each navigator takes an IExpr and returns the ISum that owns
      // it.
      foreach (string role in new[] { "Left", "Right" })
        StringAssert.Contains("public static Calc.Tree.ISum GetBy" + role + "(Calc.Tree.IExpr param)", navigator);

      string visitor = run.Read("CalcVisitor.cs");
      foreach (string name in new[] { "Expr", "Sum", "Num" })
        StringAssert.Contains("public virtual void Visit" + name + "(Calc.Tree.I" + name + " param)", visitor);
      // Besides the one-argument visits, a generic overload with TReturn and TContext is expected;
      // it is checked only for Sum.
      StringAssert.Contains("public virtual TReturn VisitSum(Calc.Tree.ISum param, TContext context)", visitor);

      string arrays = run.Read("EmptyArrays.cs");
      // Split count minus one counts occurrences of "Type[": two per type, one from the array type
      // and one from the new-array expression, as shown for ISum on the next check; ITokenNode is
      // expected although no rule names it.
      foreach (string type in new[] { "Calc.Tree.IExpr", "Calc.Tree.ISum", "Calc.Tree.INum", "JetBrains.MelbeTra.Psi.Tree.ITokenNode" })
        Assert.AreEqual(2, arrays.Split(type + "[").Length - 1, type);
      StringAssert.Contains("public static readonly Calc.Tree.ISum[] EmptySumArray = new Calc.Tree.ISum[0];", arrays);

      // ExprNavigator, ParentFactory and Test/PsiTest.cs get no content checks, only the parse
      // check.
      foreach (string file in new[] { "SumNavigator.cs", "ExprNavigator.cs", "CalcVisitor.cs", "EmptyArrays.cs",
                                      "ParentFactory.cs", "Test/PsiTest.cs" })
        GeneratorRun.AssertParses(run.Read(file));
    }
  }
}
