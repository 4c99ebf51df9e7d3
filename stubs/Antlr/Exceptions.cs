// Stand-in for the ANTLR 2 C# runtime, written for PsiGen: only the members PsiGen calls
// (the exceptions thrown by the parser and the lexer; ToString() starts "line N:C:").
using System;

namespace antlr
{
  public class ANTLRException : Exception
  {
    public ANTLRException(string message) : base(message)
    {
    }
  }

  public class RecognitionException : ANTLRException
  {
    public string fileName;
    public int line;
    public int column;

    public RecognitionException(string message, string fileName, int line, int column) : base(message)
    {
      this.fileName = fileName;
      this.line = line;
      this.column = column;
    }

    /// <summary>
    /// "file:line:col: message", with "line " in place of the file when there is no file name;
    /// a line or column of -1 is left out.
    /// </summary>
    public override string ToString()
    {
      string position = fileName != null ? fileName + ":" : "";
      if (line != -1)
      {
        position += (fileName == null ? "line " : "") + line + (column != -1 ? ":" + column : "") + ":";
      }
      return position + " " + Message;
    }
  }

  public class NoViableAltException : RecognitionException
  {
    public NoViableAltException(IToken t, string fileName)
      : base(t.Type == Parser.EOF ? "unexpected end of file" : "unexpected token: " + t.getText(),
             fileName, t.getLine(), t.getColumn())
    {
    }
  }

  public class MismatchedTokenException : RecognitionException
  {
    public MismatchedTokenException(string[] tokenNames, IToken token, int expecting, string fileName)
      : base("expecting " + tokenNames[expecting] + ", found '" + token.getText() + "'",
             fileName, token.getLine(), token.getColumn())
    {
    }
  }

  public class TokenStreamException : ANTLRException
  {
    public TokenStreamException(string message) : base(message)
    {
    }
  }

  /// <summary>
  /// A lexer error passed through the token stream; its text is the wrapped exception's.
  /// </summary>
  public class TokenStreamRecognitionException : TokenStreamException
  {
    public readonly RecognitionException recog;

    public TokenStreamRecognitionException(RecognitionException recog) : base(recog.Message)
    {
      this.recog = recog;
    }

    public override string ToString()
    {
      return recog.ToString();
    }
  }
}
