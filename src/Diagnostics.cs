using System.Collections.Generic;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// Errors and warnings found in a grammar, each with the line it refers to (0 when unknown).
  /// </summary>
  public class Diagnostics
  {
    public class Error
    {
      public int Line { get; private set; }
      public string Message { get; private set; }
      public bool IsWarning { get; private set; }

      public Error(int line, string message) : this(line, message, false)
      {
      }

      public Error(int line, string message, bool isWarning)
      {
        Line = line;
        Message = message;
        IsWarning = isWarning;
      }
    }

    private readonly List<Error> myMessages = new List<Error>();

    /// <summary>
    /// Every error and warning in the order they were recorded.
    /// </summary>
    public List<Error> Messages
    {
      get { return myMessages; }
    }

    public void addError(string message)
    {
      addError(0, message);
    }

    public void addError(int line, string message)
    {
      myMessages.Add(new Error(line, message));
    }

    public void addError(GrammarNode node, string message)
    {
      addError(node.SourceLine, message);
    }

    public void addWarning(int line, string message)
    {
      myMessages.Add(new Error(line, message, true));
    }

    public void addWarning(GrammarNode node, string message)
    {
      addWarning(node.SourceLine, message);
    }

    public int errorsCount()
    {
      return myMessages.Count(message => !message.IsWarning);
    }

    public bool hasErrors()
    {
      return errorsCount() > 0;
    }

    /// <summary>
    /// Ends a message such as "Tests generation" that names a feature the target lacks.
    /// </summary>
    public string getUnsupportedSuffix()
    {
      return " not supported for target language " + TargetLanguage.getTargetLanguage();
    }
  }
}
