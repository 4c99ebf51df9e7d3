/*
 * Checks facts the grammar model computes on grammars read by GrammarParsing: a Follow set, the
 * first k token sequences of a list rule, and the common supertype of two node types.
 */
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Parsing;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The rules the grammar model computes, on grammars read as the program reads them.
  /// </summary>
  [TestFixture]
  public class GrammarModelTest
  {
    [Test]
    public void FollowTakesWhatFollowsTheParentAfterANullableTail()
    {
      // c is followed by d, which can be empty, so Follow(c) is First(d) = {Y} plus Follow(a) =
      // {B}.
      Grammar g = GrammarParsing.Parse("s : a B; a : c d; c : X; d : (Y)?;");
      var follow = g.Follow(g.GetNonterminal("c")).TerminalOccurences.Select(o => o.ToString()).OrderBy(n => n);
      Assert.AreEqual("B Y", string.Join(" ", follow));
    }

    [Test]
    public void FirstKOfAListRepeatsSeparatorAndElement()
    {
      // With k = 3, a list yields either one element, "X", or element, separator, element, "X
      // COMMA X".
      Grammar g = GrammarParsing.Parse("a : LIST X SEP COMMA;");
      var sequences = g.GetNonterminal("a").Rule.getFirstK(3).Select(s => s.ToString()).OrderBy(s => s);
      Assert.AreEqual("X|X COMMA X", string.Join("|", sequences));
    }

    [Test]
    public void TwoNonterminalTypesUnifyToTheirCommonSuper()
    {
      Grammar g = GrammarParsing.Parse("options { psiInterfacePackageName = \"T\"; } interface e : a | b; a : X; b : Y;");
      g.PrepareForPsiGeneration();
      var a = new NonterminalNamedValueType(g.GetNonterminal("a"), false);
      var b = new NonterminalNamedValueType(g.GetNonterminal("b"), false);
      // a and b are both alternatives of interface e, so they unify to e's interface IE in package
      // T.
      Assert.AreEqual("T.IE", a.UnifyType(b).GetGeneratedText());
    }
  }
}
