/*
 * Runs the generator from the command line. Main parses the arguments, reads and parses the
 * grammar file, and calls Generate, which validates the grammar, renders every output into an
 * in-memory StringWriter keyed by its path, and returns that map. Main creates directories and
 * writes files only after generation has finished with no exception and no errors in the
 * diagnostics. Messages go to ErrorWriter in "file(line): error: message" form. CommandLineArgs is
 * shared state read by GetCscMessage and Generate, so Main has to set it before either one runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Parsing;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// GrammarFile starts as "grammar"; Main replaces it and OutputFolder with the two positional
  /// arguments.
  /// </summary>
  public class CommandLineArguments
  {
    public bool Verbose { get; set; }
    public string GrammarFile { get; set; } = "grammar";
    public string OutputFolder { get; set; }
  }

  /// <summary>
  /// The command line: PsiGen [-v] &lt;grammar file&gt; &lt;output folder&gt;. Reads the grammar, checks
  /// it, generates the parser and then the tree classes, and writes the files only when no error
  /// was found.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Every diagnostic, failure message and usage line is written here; the default is standard
    /// error.
    /// </summary>
    public static TextWriter ErrorWriter { get; set; } = Console.Error;

    /// <summary>
    /// Holds the defaults until Main assigns the parsed arguments.
    /// </summary>
    public static CommandLineArguments CommandLineArgs { get; private set; } = new CommandLineArguments();

    /// <summary>
    /// Compiler-message form, so that an editor can jump to the line:
    /// "calc.psi(12): error: message", without "(line)" when the line is not known.
    /// </summary>
    public static string GetCscMessage(Diagnostics.Error error)
    {
      // A line of 0, which Main uses for exceptions, gives just the file name.
      string place = error.Line > 0 ? CommandLineArgs.GrammarFile + "(" + error.Line + ")" : CommandLineArgs.GrammarFile;
      return place + ": " + (error.IsWarning ? "warning" : "error") + ": " + error.Message;
    }

    /// <summary>
    /// Returns 0 on success, 1 on any parse, generation or diagnostics failure, and 2 on a wrong
    /// argument count.
    /// </summary>
    public static int Main(string[] args)
    {
      var arguments = new CommandLineArguments();
      var files = new List<string>();
      // "-v" may appear anywhere; every other argument is taken as a positional, in order.
      foreach (string arg in args)
      {
        if (arg == "-v")
          arguments.Verbose = true;
        else
          files.Add(arg);
      }
      // Exactly two positionals are required; for example, "-v a.psi out" gives files [a.psi,
      // out].
      if (files.Count != 2)
      {
        ErrorWriter.WriteLine("usage: PsiGen [-v] <grammar file> <output folder>");
        return 2;
      }
      arguments.GrammarFile = files[0];
      arguments.OutputFolder = files[1];
      // Set only after the argument count is checked, because GetCscMessage and Generate read this
      // static copy.
      CommandLineArgs = arguments;

      Grammar grammar = null;
      Dictionary<string, StringWriter> outputs = null;
      Exception failure = null;
      try
      {
        ParserGen.init();
        grammar = GrammarParsing.Parse(File.ReadAllText(arguments.GrammarFile));
        // A null grammar returns 1 at once, and no diagnostics are reported here.
        if (grammar == null)
          return 1;
        outputs = Generate(grammar);
      }
      catch (Exception e)
      {
        // The exception is held so that the grammar's diagnostics can still be printed before the
        // failure message.
        failure = e;
      }
      // Diagnostics gathered so far are printed even when generation threw.
      if (grammar != null)
        Report(grammar.GetDiagnostics());
      if (failure != null)
      {
        ErrorWriter.WriteLine(GetCscMessage(new Diagnostics.Error(0, failure.Message)));
        if (arguments.Verbose)
          ErrorWriter.WriteLine(failure.StackTrace);
        return 1;
      }
      // Null outputs means a check inside Generate returned early; errors in the diagnostics also
      // stop writing, but warnings do not.
      if (outputs == null || grammar.GetDiagnostics().hasErrors())
        return 1;
      foreach (KeyValuePair<string, StringWriter> output in outputs)
      {
        // Each key is a full file path, and its folder is created first.
        Directory.CreateDirectory(Path.GetDirectoryName(output.Key));
        File.WriteAllText(output.Key, output.Value.ToString());
      }
      return 0;
    }

    /// <summary>
    /// Prints every diagnostic, warnings included, in compiler-message form.
    /// </summary>
    private static void Report(Diagnostics diagnostics)
    {
      foreach (Diagnostics.Error message in diagnostics.Messages)
        ErrorWriter.WriteLine(GetCscMessage(message));
    }

    /// <summary>
    /// Renders every file into memory, keyed by its path. The parser is generated from the grammar
    /// as written, before the tree phase rewrites its rules; the token bitsets come last because
    /// everything before adds to them. Returns null when a check fails.
    /// </summary>
    private static Dictionary<string, StringWriter> Generate(Grammar g)
    {
      GrammarOptions options = g.Options;
      var outputs = new Dictionary<string, StringWriter>();
      // Each call registers a fresh buffer under the target path and returns a writer over it; a
      // repeated path replaces the earlier buffer.
      Func<string, string, string, CodeWriter> open = (subdir, package, className) =>
        {
          var text = new StringWriter();
          outputs[TargetLanguage.getFilePath(CommandLineArgs.OutputFolder, subdir, package, className)] = text;
          return TargetLanguage.CreateCodeWriter(text);
        };

      // With -v the grammar is dumped before any check.
      if (CommandLineArgs.Verbose)
        g.Dump();
      // A failed parser check returns null, which Main turns into exit code 1.
      if (!g.ValidateParser())
        return null;

      // Follow is called for each nonterminal before any parser output is written.
      foreach (Nonterminal nt in g.GetNonterminals())
        g.Follow(nt);
      g.GenerateParser(open(options.ParserTargetSubdir, options.ParserPackage, options.ParserClassName));
      g.GenerateErrorMessages(open(options.ParserTargetSubdir, options.ParserPackage, "ErrorMessages"));
      g.GenerateTokenTypes(open(options.TokenTypeTargetSubdir, options.GetTokenTypePackageName(), options.TokenTypeInterfaceName));
      g.GenerateElementTypes(open(options.PsiStubsTargetSubdir, options.PsiStubsPackageName, options.ElementTypeInterfaceName),
                             options.TokenTypeBaseIndex);
      g.GenerateFactory(open(options.PsiStubsTargetSubdir, options.PsiStubsPackageName, options.FactoryClassName));
      // The writer's text is dropped; only what the call adds to the grammar's state is kept.
      g.AddAllFirstBitsets(TargetLanguage.CreateCodeWriter(new StringWriter()));

      g.PrepareForPsiGeneration();
      // The tree-phase check runs only after this preparation; a failure again returns null.
      if (!g.ValidatePsi())
        return null;

      string interfaces = options.PsiInterfacesTargetSubdir;
      string stubs = options.PsiStubsTargetSubdir;
      foreach (Nonterminal nt in g.GetNonterminals())
      {
        // True only when the semantic interface has a name different from the source interface.
        bool ownSemanticInterface = nt.HasSemanticInterface() && nt.GetSemanticPsiInterfaceStubName() != nt.GetSourcePsiInterfaceName();
        // Private, auxiliary, abstract and no-interface nonterminals get no source interface.
        if (!nt.IsPrivate && !nt.IsAuxiliary() && !nt.IsAbstract && !nt.IsNoInterface)
          nt.GenerateSourcePsiInterfaceStub(open(interfaces, options.PsiInterfacePackageName, nt.GetSourcePsiInterfaceName()));
        if (ownSemanticInterface)
          nt.GenerateSemanticPsiInterfaceStub(open(interfaces, options.PsiInterfacePackageName, nt.GetSemanticPsiInterfaceStubName()));
        if (!nt.DoesNotProduceStub())
          nt.GeneratePsiStub(open(stubs, options.PsiStubsPackageName, nt.GetPsiStubName()));
        if (!nt.DoesNotProduceNavigator())
        {
          nt.GeneratePsiNodeNavigator(open(stubs, options.PsiStubsPackageName, nt.GetPsiNodeNavigatorName()));
          // A second navigator is written only when a semantic interface exists and its navigator
          // name differs.
          if (nt.HasSemanticInterface() && nt.GetPsiNavigatorName() != nt.GetPsiNodeNavigatorName())
            nt.GeneratePsiNavigator(open(stubs, options.PsiStubsPackageName, nt.GetPsiNavigatorName()));
        }
      }
      if (!options.SuppressVisitor && options.VisitorClassName != "")
      {
        // All three visitor kinds go into one file, written in this order through the same writer.
        CodeWriter visitors = open(interfaces, options.PsiInterfacePackageName, options.VisitorClassName);
        g.GenerateVisitor(visitors);
        g.GenerateParametrizedVisitor(visitors);
        g.GenerateParametrizedVisitor2(visitors);
      }
      if (options.SemanticVisitorClassName != "")
      {
        // The semantic visitors get their own file, whatever SuppressVisitor says.
        CodeWriter visitors = open(interfaces, options.PsiInterfacePackageName, options.SemanticVisitorClassName);
        g.GenerateSemanticVisitor(visitors);
        g.GenerateParametrizedSemanticVisitor(visitors);
      }
      g.GenerateElementTypeBitsets(open(stubs, options.PsiStubsPackageName, options.ElementTypeBitsetsInterfaceName));
      g.GenerateParentFactory(open(stubs, options.PsiStubsPackageName, "ParentFactory"));
      g.GenerateEmptyArrays(open(interfaces, options.PsiInterfacePackageName, "EmptyArrays"));
      // An empty test folder option turns test generation off.
      if (options.TestTargetSubdir != "")
        g.GenerateTests(open(options.TestTargetSubdir, options.PsiStubsPackageName, "PsiTest"));

      g.GetNodeSet().GenerateTokenBitsets(open(options.ParserTargetSubdir, options.ParserPackage, "TokenBitsets"));
      return outputs;
    }
  }
}
