/*
 * Runs the whole program on grammars and checks what a user sees. This covers the files and
 * folders written, syntax-valid output for the example grammar, errors with file and line, exit
 * codes, and the usage text.
 */
using System.IO;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  [TestFixture]
  public class ProgramTest
  {
    /// <summary>
    /// Target subdirectory options place the parser, interfaces, stubs and test files in their own
    /// folders; the quoted key sets the element class name.
    /// </summary>
    private const string Grammar = @"options {
  parserClassName = ""TinyParser""; parserPackage = ""Tiny.Parsing"";
  psiInterfacePackageName = ""Tiny.Tree""; psiStubsPackageName = ""Tiny.Tree.Impl"";
  parserTargetSubdir = ""Parsing""; psiInterfacesTargetSubdir = ""Tree""; psiStubsTargetSubdir = ""Tree/Impl"";
  visitorClassName = ""TinyVisitor""; testTargetSubdir = ""Test"";
  ""psiElementClassFQName"" = ""Tiny.ITreeNode"";
}
file : ( expr<EXPR, Exprs> )* ;
interface expr : atom | group ;
atom : NAME<NAME, Name> ;
group : LPAREN ( expr<ITEM, Items> )* RPAREN ;
";

    [Test]
    public void WritesEveryFileOfTheGrammar()
    {
      RunResult run = GeneratorRun.Run(Grammar);
      Assert.AreEqual(0, run.ExitCode, run.Err);
      // Ordinal order puts Test before TokenType.cs before Tree, comparing e, o and r after the
      // shared T.
      Assert.AreEqual(
        "Parsing/ErrorMessages.cs Parsing/TinyParser.cs Parsing/TokenBitsets.cs Test/PsiTest.cs TokenType.cs " +
        "Tree/EmptyArrays.cs Tree/IAtom.cs Tree/IExpr.cs Tree/IFile.cs Tree/IGroup.cs " +
        "Tree/Impl/Atom.cs Tree/Impl/AtomNavigator.cs Tree/Impl/ElementFactory.cs Tree/Impl/ElementType.cs " +
        "Tree/Impl/ElementTypeBitsets.cs Tree/Impl/ExprNavigator.cs Tree/Impl/File.cs Tree/Impl/FileNavigator.cs " +
        "Tree/Impl/Group.cs Tree/Impl/GroupNavigator.cs Tree/Impl/ParentFactory.cs Tree/TinyVisitor.cs",
        string.Join(" ", run.Files));
    }

    [Test]
    public void TheReadmeExampleGeneratesCSharpThatParses()
    {
      // Goes five levels up from the test binaries' folder to reach the examples folder.
      string example = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../examples/calc.psi");
      RunResult run = GeneratorRun.Run(File.ReadAllText(example));
      Assert.AreEqual(0, run.ExitCode, run.Err);
      // An empty error stream means the example gives no warnings either.
      Assert.AreEqual("", run.Err);
      foreach (string file in run.Files)
        GeneratorRun.AssertParses(run.Read(file));
    }

    [Test]
    public void ReportsAnUndefinedNonterminalWithItsLineAndWritesNothing()
    {
      RunResult run = GeneratorRun.Run("a : B;\nb : c;\n");
      Assert.AreEqual(1, run.ExitCode);
      StringAssert.Contains("test.psi(2): error: Usage of undefined nonterminal c", run.Err);
      Assert.AreEqual(0, run.Files.Length);
    }

    /// <summary>
    /// Each case names something that does not exist, a role NONE or a symbol w, which is found
    /// only after the grammar parses.
    /// </summary>
    [TestCase("doc extras { get { methodName = \"Title\" path = <doc:HEAD/head:NONE> interface = \"semantic\" }; }\n"
              + "  : head<HEAD, Head> ;\nhead : NAME ;\n",
              "test.psi(1): error: Nonterminal head does not have children with role NONE")]
    [TestCase("s : #z: A q[z] ;\nprivate q [A x] : r[w] ;\nprivate r [A y] : &y B<END, End> ;\n",
              "test.psi(3): error: Cannot find symbol w in the nonterminal q")]
    public void ReportsAWrongNameInTheTreePhaseWithoutFailing(string grammar, string error)
    {
      // -v also prints the stack trace of a failure.
      RunResult run = GeneratorRun.Run(grammar, "-v");
      Assert.AreEqual(1, run.ExitCode);
      StringAssert.Contains(error, run.Err);
      // Even with -v, such errors come out as messages, without the "   at " lines of a stack
      // trace.
      StringAssert.DoesNotContain("   at ", run.Err);
    }

    [Test]
    public void VerbosePrintsTheFollowSets()
    {
      RunResult run = GeneratorRun.Run("a : b C; b : X;", "-v");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      // In verbose mode the follow sets go to standard output; here b is followed by C.
      StringAssert.Contains("Follows for b:C ", run.Out);
    }

    [Test]
    public void AWrongCommandLinePrintsTheUsage()
    {
      TextWriter old = Program.ErrorWriter;
      var errors = new StringWriter();
      Program.ErrorWriter = errors;
      try
      {
        // One argument instead of a grammar and an output folder gives a nonzero exit code.
        Assert.AreNotEqual(0, Program.Main(new[] { "only-one-argument" }));
      }
      finally
      {
        Program.ErrorWriter = old;
      }
      StringAssert.StartsWith("usage: PsiGen", errors.ToString());
    }
  }
}
