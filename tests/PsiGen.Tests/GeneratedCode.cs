/*
 * Turns a generator run into a loaded assembly by parsing every written file plus one user file
 * from the test data. These are compiled against the platform assemblies and the assembly holding
 * CompositeElement, then loaded from memory, and the test fails on any compile error. Text
 * flattens a built tree into its leaf texts. TokenListLexer feeds a parser a fixed token list, so
 * a test can parse with the loaded code and compare the result as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;
using JetBrains.MelbeTra.Psi.Parsing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// Compiles what a run wrote, with the user's classes from the test data, against the host stand-in.
  /// </summary>
  public static class GeneratedCode
  {
    public static string DataPath(string name)
    {
      // Goes three levels up from the folder the test binaries run in, then into Data.
      return Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../Data", name);
    }

    public static Assembly Compile(RunResult run, string userFile)
    {
      // Each tree keeps its file's relative path, so error diagnostics name the generated file
      // they come from.
      IEnumerable<SyntaxTree> trees = run.Files.Select(f => CSharpSyntaxTree.ParseText(run.Read(f), path: f))
        .Append(CSharpSyntaxTree.ParseText(File.ReadAllText(DataPath(userFile)), path: userFile));
      // Distinct ensures that no path is referenced twice if the platform list already holds the
      // host assembly.
      IEnumerable<MetadataReference> references = ((string) AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES"))
        .Split(Path.PathSeparator).Append(typeof(CompositeElement).Assembly.Location).Distinct()
        .Select(path => MetadataReference.CreateFromFile(path));
      // A fresh name on each call lets several generated assemblies load into one test process
      // side by side.
      CSharpCompilation compilation = CSharpCompilation.Create("Generated" + Guid.NewGuid().ToString("N"), trees, references,
                                                               new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
      var image = new MemoryStream();
      EmitResult result = compilation.Emit(image);
      Assert.IsTrue(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
      return Assembly.Load(image.ToArray());
    }

    /// <summary>
    /// The leaves' texts under a node, separated by spaces.
    /// </summary>
    public static string Text(object node)
    {
      if (node is LeafElement leaf) return leaf.Text;
      var texts = new List<string>();
      // A node that is neither a leaf nor a composite element throws here; for example, a
      // composite with leaves 1, + and 2 gives "1 + 2".
      for (TreeElement child = ((CompositeElement) node).FirstChild; child != null; child = child.NextSibling)
        texts.Add(Text(child));
      return string.Join(" ", texts);
    }
  }

  /// <summary>
  /// A lexer over a list of tokens, each given as its type and text.
  /// </summary>
  public class TokenListLexer : ILexer
  {
    private readonly List<(int Type, string Text)> myTokens;
    private int myPosition;

    public TokenListLexer(List<(int Type, string Text)> tokens)
    {
      myTokens = tokens;
    }

    public int TokenType
    {
      // Past the last token the type is 0, the end marker, so Advance beyond the list keeps
      // answering "end".
      get { return myPosition < myTokens.Count ? myTokens[myPosition].Type : 0; }
    }

    public object CurrentPosition
    {
      get { return myPosition; }
      set { myPosition = (int) value; }
    }

    public TreeElement CreateToken()
    {
      // Reads the current entry without a bounds check, so calling this at the end throws.
      return new LeafElement(myTokens[myPosition].Type, myTokens[myPosition].Text);
    }

    public void Advance()
    {
      myPosition++;
    }
  }
}
