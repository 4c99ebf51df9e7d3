using System.IO;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A grammar that uses every construct of the grammar-file language gives code that compiles with
  /// the classes it names for its user to write.
  /// </summary>
  [TestFixture]
  public class GeneratedSampleTest
  {
    [Test]
    public void TheSampleGrammarGeneratesCodeThatCompiles()
    {
      RunResult run = GeneratorRun.Run(File.ReadAllText(GeneratedCode.DataPath("sample.psi")));
      Assert.AreEqual(0, run.ExitCode, run.Err);
      CollectionAssert.Contains(run.Files, "Tree/ICalcDeclaration.cs");
      GeneratedCode.Compile(run, "SampleUser.cs");
    }
  }
}
