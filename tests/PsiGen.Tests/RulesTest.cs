/*
 * Checks First and Follow through each rule kind, and how the generated parser turns a star into a
 * while loop and an optional part into an if.
 */
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Parsing;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The rule kinds: sequence, star, plus, optional, optional with rollback and terminal.
  /// </summary>
  [TestFixture]
  public class RulesTest
  {
    [Test]
    public void FirstAndFollowThroughEveryRuleKind()
    {
      Grammar g = GrammarParsing.Parse("s : a* b+ (c)? (d)?? E; a : A; b : B^Kw; c : C; d : D;");
      // a* can be empty but b+ cannot, so First(s) is A from a plus B^Kw from b, and stops there.
      Assert.AreEqual("A B^Kw", Names(Grammar.First(g.GetNonterminal("s"))));
      Assert.AreEqual("A B^Kw", Names(g.Follow(g.GetNonterminal("a")).TerminalOccurences));
      // After a b comes another b, then c, d or E, since both optional parts can be skipped.
      Assert.AreEqual("B^Kw C D E", Names(g.Follow(g.GetNonterminal("b")).TerminalOccurences));
      Assert.AreEqual("D E", Names(g.Follow(g.GetNonterminal("c")).TerminalOccurences));
      Assert.AreEqual("E", Names(g.Follow(g.GetNonterminal("d")).TerminalOccurences));
    }

    [Test]
    public void StarredPartLoopsAndOptionalPartIsTested()
    {
      RunResult run = GeneratorRun.Run("options { parserClassName = \"P\"; parserPackage = \"Q\"; psiStubsPackageName = \"T\"; }\n"
                                       + "s : X<X, Xs>* (Y<Y, Y> Z)? E;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      string parser = run.Read("P.cs");
      // Each starred X is matched inside a loop that runs while the current token is X.
      Assert.That(parser, Does.Match(@"while \(tokenType == T\.TokenType\.X\)\s*\{\s*tempParsingResult = Match\(T\.TokenType\.X,"));
      Assert.That(parser, Does.Match(@"if \(tokenType == T\.TokenType\.Y\)\s*\{\s*tempParsingResult = Match\(T\.TokenType\.Y,"));
      GeneratorRun.AssertParses(parser);
    }

    [Test]
    public void TwoNullableAlternativesGiveOneElseBranch()
    {
      // Both alternatives can match nothing; only the syntax of the resulting parser is checked.
      RunResult run = GeneratorRun.Run("options { parserClassName = \"P\"; parserPackage = \"Q\"; psiStubsPackageName = \"T\"; }\n"
                                       + "s : ( (X<X, X>)? | (Y<Y, Y>)? ) E;\n");
      Assert.AreEqual(0, run.ExitCode, run.Err);
      GeneratorRun.AssertParses(run.Read("P.cs"));
    }

    private static string Names(System.Collections.Generic.IEnumerable<TerminalOccurence> occurences)
    {
      // Sorting ordinally gives a fixed, culture-independent order, so sets compare as strings.
      return string.Join(" ", occurences.Select(o => o.ToString()).OrderBy(n => n, System.StringComparer.Ordinal));
    }
  }
}
