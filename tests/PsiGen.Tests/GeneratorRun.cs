/*
 * Runs the generator's Main in-process on grammar text written to a new temporary folder,
 * capturing both standard output and Program.ErrorWriter. It collects the exit code, both outputs
 * and the sorted list of files written. AssertParses checks a C# text for syntax errors only, not
 * for compile errors.
 */
using System;
using System.IO;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Generator;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// What one run of the program on a grammar gave.
  /// </summary>
  public class RunResult
  {
    public int ExitCode;
    public string Out;
    public string Err;
    public string Folder;
    public string[] Files;

    public string Read(string relativePath)
    {
      return File.ReadAllText(Path.Combine(Folder, relativePath));
    }
  }

  /// <summary>
  /// Runs the program's own entry on a grammar written to a fresh folder, as a user would.
  /// </summary>
  public static class GeneratorRun
  {
    public static RunResult Run(string grammarText, params string[] extraArgs)
    {
      // A GUID in the folder name keeps each run's grammar and output apart.
      string folder = Path.Combine(Path.GetTempPath(), "psigen-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string grammarFile = Path.Combine(folder, "test.psi");
      File.WriteAllText(grammarFile, grammarText);
      // This folder is not created here; if the program writes nothing, it may not exist, and
      // Files is then empty.
      string outputFolder = Path.Combine(folder, "out");

      TextWriter oldOut = Console.Out, oldErr = Program.ErrorWriter;
      var output = new StringWriter();
      var errors = new StringWriter();
      // EnvironmentNames holds static values; resetting them before and after the run keeps one
      // run's values from reaching the next.
      EnvironmentNames.ResetValues();
      Console.SetOut(output);
      Program.ErrorWriter = errors;
      int exitCode;
      try
      {
        // Extra arguments such as -v come before the grammar file and the output folder.
        exitCode = Program.Main(extraArgs.Concat(new[] { grammarFile, outputFolder }).ToArray());
      }
      finally
      {
        // Restoring in finally means a throwing Main still leaves the console and the error writer
        // as they were.
        Console.SetOut(oldOut);
        Program.ErrorWriter = oldErr;
        EnvironmentNames.ResetValues();
      }
      // Gives relative paths with forward slashes in ordinal order, so a test can compare the list
      // as one string on any platform.
      string[] files = Directory.Exists(outputFolder)
                         ? Directory.GetFiles(outputFolder, "*", SearchOption.AllDirectories)
                             .Select(f => Path.GetRelativePath(outputFolder, f).Replace('\\', '/'))
                             .OrderBy(f => f, StringComparer.Ordinal).ToArray()
                         : new string[0];
      return new RunResult { ExitCode = exitCode, Out = output.ToString(), Err = errors.ToString(), Folder = outputFolder, Files = files };
    }

    /// <summary>
    /// Fails with the syntax errors of a C# text.
    /// </summary>
    public static void AssertParses(string csharpText)
    {
      var errors = CSharpSyntaxTree.ParseText(csharpText).GetDiagnostics()
        .Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString()).ToArray();
      Assert.AreEqual(0, errors.Length, string.Join("\n", errors) + "\n" + csharpText);
    }
  }
}
