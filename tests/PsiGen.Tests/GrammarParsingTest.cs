/*
 * Parses small grammar texts with GrammarParsing.Parse and writes them back with Grammar.Write,
 * comparing against a canonical form. In that form, rules are joined by "\n", alternatives and
 * starred or optional parts are wrapped in "( … )", and private or abstract modifiers are left
 * out. Other checks cover shared symbol instances, the kind of rule built, modifier flags and
 * option values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen.Parsing
{
    [TestFixture]
    public class GrammarParsingTest
    {
        [Test]
        public void test1()
        {
            Grammar g = parse("a : A;");
            Assert.AreEqual("a : A;", print(g));
        }

        [Test]
        public void test2()
        {
            Grammar g = parse("a : A; b : B;");
            // Two rules print in the order given, one per line.
            Assert.AreEqual("a : A;\nb : B;", print(g));
        }

        [Test]
        public void test3()
        {
            Grammar g = parse("a : A | B;");
            Assert.AreEqual("a : ( A | B );", print(g));
        }

        [Test]
        public void test4()
        {
            Grammar g = parse("a : A | B | C | A | B;");
            // Five alternatives print in their given order, duplicates included.
            Assert.AreEqual("a : ( A | B | C | A | B );", print(g));
            Terminal[] terminals = g.GetTerminals();
            // A, B and C each appear more than once but yield one Terminal apiece, so there are
            // three.
            Assert.AreEqual(3, terminals.Length, "terminal instances should be shared");
        }

        [Test]
        public void test5()
        {
            Grammar g = parse("a : b | b | a;");
            // b is used but never defined, so it is printed after a with <NOT_DEFINED> as its
            // body.
            Assert.AreEqual("a : ( b | b | a );\nb : <NOT_DEFINED>;", print(g));
            List<Nonterminal> nonterminals = g.GetNonterminals();
            // a and b count once each, despite b's repeat and a's reference to itself.
            Assert.AreEqual(2, System.Linq.Enumerable.Count(nonterminals), "nonterminal instances should be shared");
        }

        [Test]
        public void test6()
        {
            Grammar g = parse("a : B C;");
            Assert.AreEqual("a : B C;", print(g));

            Nonterminal a = g.GetNonterminal("a");
            Rules.Rule r = a.Rule;
            // Two symbols with no alternative parse to a SequenceRule.
            Assert.That(r is Rules.SequenceRule);
        }

        [Test]
        public void test7()
        {
            Grammar g = parse("a : B C | D E;");
            Assert.AreEqual("a : ( B C | D E );", print(g));

            Nonterminal a = g.GetNonterminal("a");
            Rules.Rule r = a.Rule;
            // Top-level alternatives become an OrRule with one sub-rule per alternative, here B C
            // and D E.
            Assert.That(r is Rules.OrRule);
            Rules.OrRule or = (Rules.OrRule) r;
            Rules.Rule[] subRules = or.SubRules.ToArray();
            Assert.AreEqual(2, subRules.Length);
        }

        [Test]
        public void testStar1()
        {
            Grammar g = parse("a : B* C;");
            // A single starred symbol is printed inside parentheses, and the rest of the sequence
            // follows unchanged.
            Assert.AreEqual("a : ( B )* C;", print(g));
        }

        [Test]
        public void testStar2()
        {
            Grammar g = parse("a : (B C)*;");
            Assert.AreEqual("a : ( B C )*;", print(g));
        }

        [Test]
        public void testPrivate1()
        {
            Grammar g = parse("private a : B C;");
            // The private modifier is dropped from the printed form but kept as IsPrivate.
            Assert.AreEqual("a : B C;", print(g));
            Nonterminal n = g.GetNonterminal("a");
            Assert.That(n.IsPrivate);
        }

        [Test]
        public void testAbstract1()
        {
            Grammar g = parse("abstract a : B C;");
            Assert.AreEqual("a : B C;", print(g));
            Nonterminal n = g.GetNonterminal("a");
            Assert.That(n.IsAbstract);
        }

        [Test]
        public void testAbstract2()
        {
            // Both modifiers together set both flags, and neither is printed.
            Grammar g = parse("private abstract a : B C;");
            Assert.AreEqual("a : B C;", print(g));
            Nonterminal n = g.GetNonterminal("a");
            Assert.That(n.IsAbstract);
            Assert.That(n.IsPrivate);
        }


        [Test]
        public void testQuestion1()
        {
            Grammar g = parse("a : (B C)?;");
            Assert.AreEqual("a : ( B C )?;", print(g));
        }

        [Test]
        public void testQuestion2()
        {
            Grammar g = parse("a : B? C;");
            Assert.AreEqual("a : ( B )? C;", print(g));
        }

        [Test]
        public void testOptions1()
        {
            Grammar g = parse("options { parserClassName=\"TestParser\"; }");
            // A grammar made of only an options block parses, and each option lands in the
            // matching Options property.
            Assert.AreEqual("TestParser", g.Options.ParserClassName);
        }

        [Test]
        public void testOptions2()
        {
            Grammar g = parse("options { psiInterfacePackageName=\"com.example.test\"; }");
            Assert.AreEqual("com.example.test", g.Options.PsiInterfacePackageName);
        }

        [Test]
        public void testOptions3()
        {
            Grammar g = parse("options { psiStubsPackageName=\"com.example.test\"; }");
            Assert.AreEqual("com.example.test", g.Options.PsiStubsPackageName);
        }

        private string print(Grammar g)
        {
            StringBuilder buf = new StringBuilder();
            // Write appends the whole grammar to the builder in the canonical form the tests
            // compare against.
            g.Write(buf);
            return buf.ToString();
        }

        private Grammar parse(string s)
        {
            return GrammarParsing.Parse(s);
        }
    }
}
