using System;
using System.IO;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Parsing;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  [TestFixture]
  public class ZzScratch
  {
    [Test]
    public void Scratch()
    {
      Grammar g = GrammarParsing.Parse(File.ReadAllText("/work/shared/notes/sample.psi"));
      var nt = g.GetNonterminal("additiveExpression");
      Console.WriteLine("rule: " + nt.Rule);
      Console.WriteLine("roles: " + string.Join(",", nt.GetRolesByConstantName("LEFT_OPERAND").Select(r => r.ConstantName)));
      Action show = () => Console.WriteLine("roles: " + string.Join(",", nt.GetRolesByConstantName("LEFT_OPERAND").Select(r => r.ConstantName)));
      JetBrains.MelbeTra.PsiGen.Generator.EnvironmentNames.ResetValues();
      JetBrains.MelbeTra.PsiGen.ParserGen.init();
      g.ValidateParser(); show();
      foreach (Nonterminal n in g.GetNonterminals()) g.Follow(n);
      show();
      g.GenerateParser(JetBrains.MelbeTra.PsiGen.Generator.TargetLanguage.CreateCodeWriter(new StringWriter())); show();
      g.AddAllFirstBitsets(JetBrains.MelbeTra.PsiGen.Generator.TargetLanguage.CreateCodeWriter(new StringWriter())); show();
      g.ElminateRecursion(); show();
      g.PrepareForPsiGeneration();
      Console.WriteLine("rule: " + nt.Rule);
      Console.WriteLine("roles: " + string.Join(",", nt.GetRolesByConstantName("LEFT_OPERAND").Select(r => r.ConstantName)));
    }
  }
}
