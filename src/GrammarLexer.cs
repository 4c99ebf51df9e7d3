/*
 * The whole input is read into one string up front, and nextToken works through it by index. Each
 * call first skips blanks and comments, notes where the token starts, and then picks a branch from
 * the first character: a letter, a digit, a quote, "??" or a single punctuation mark. Advance is
 * the only step that moves the index, so line and column always stay in step with it. The keyword
 * table is built once by reflection over the token-type constants.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using antlr;

/// <summary>
/// Splits grammar-file text into the tokens GrammarParser matches. Identifiers that spell a keyword
/// (case-sensitively) get the keyword's LITERAL_ type, string literals lose their quotes (there are
/// no escapes), and blanks, newlines, "//" and "/* */" comments are skipped. Lines and columns start
/// at 1. A lexer error is thrown as a TokenStreamException whose text starts "line N:C:".
/// </summary>
public class GrammarLexer : TokenStream
{
  /// <summary>
  /// Filled once, when the class is first used; an identifier is looked up here only after it has
  /// been read in full.
  /// </summary>
  private static readonly Dictionary<string, int> keywords = ReadKeywords();

  /// <summary>
  /// Single-character tokens; '?' is here too, but "??" is tested first.
  /// </summary>
  private static readonly Dictionary<char, int> punctuation = new Dictionary<char, int>
  {
    { '{', GrammarParserTokenTypes.LBRACE }, { '}', GrammarParserTokenTypes.RBRACE },
    { '[', GrammarParserTokenTypes.LBRACKET }, { ']', GrammarParserTokenTypes.RBRACKET },
    { '(', GrammarParserTokenTypes.LPAREN }, { ')', GrammarParserTokenTypes.RPAREN },
    { '<', GrammarParserTokenTypes.LT_token }, { '>', GrammarParserTokenTypes.GT },
    { '=', GrammarParserTokenTypes.EQ }, { ';', GrammarParserTokenTypes.SEMI },
    { ',', GrammarParserTokenTypes.COMMA }, { ':', GrammarParserTokenTypes.COLON },
    { '/', GrammarParserTokenTypes.SLASH }, { '.', GrammarParserTokenTypes.DOT },
    { '|', GrammarParserTokenTypes.BAR }, { '*', GrammarParserTokenTypes.STAR },
    { '+', GrammarParserTokenTypes.PLUS }, { '-', GrammarParserTokenTypes.MINUS },
    { '?', GrammarParserTokenTypes.QUESTION }, { '!', GrammarParserTokenTypes.EXCLAMATION },
    { '@', GrammarParserTokenTypes.AT }, { '#', GrammarParserTokenTypes.SHARP },
    { '^', GrammarParserTokenTypes.ANTIAP }, { '&', GrammarParserTokenTypes.AMPERSAND }
  };

  private readonly string text;
  /// <summary>
  /// Index of the next unread character; line and column below describe that same character.
  /// </summary>
  private int pos;
  private int line = 1;
  private int column = 1;

  public GrammarLexer(TextReader input)
  {
    // Reading everything at once lets Peek look ahead freely and makes end of input simply pos ==
    // text.Length.
    text = input.ReadToEnd();
  }

  /// <summary>
  /// Maps each keyword to its type: the LITERAL_ constants, spelled as in the parser's quoted
  /// token name table.
  /// </summary>
  private static Dictionary<string, int> ReadKeywords()
  {
    Dictionary<string, int> result = new Dictionary<string, int>();
    foreach (FieldInfo field in typeof(GrammarParserTokenTypes).GetFields())
    {
      if (field.Name.StartsWith("LITERAL_"))
      {
        int type = (int) field.GetValue(null);
        // The name table entry at the type's index is the keyword in double quotes, and Trim
        // removes them; two constants with the same spelling would make Add throw.
        result.Add(GrammarParser.tokenNames_[type].Trim('"'), type);
      }
    }
    return result;
  }

  public IToken nextToken()
  {
    // Skipping first makes the recorded start position that of the token's first character.
    SkipBlanksAndComments();
    int startLine = line;
    int startColumn = column;
    // At the end an EOF token with empty text is returned, and each later call returns another
    // one.
    if (pos == text.Length)
    {
      return new CommonToken(GrammarParserTokenTypes.EOF, "", startLine, startColumn);
    }
    char c = text[pos];
    int start = pos;
    int type;
    if (IsLetter(c))
    {
      // A letter or '_' followed by letters and digits; "1a" gives INT_LITERAL "1" and then IDENT
      // "a".
      while (pos < text.Length && (IsLetter(text[pos]) || IsDigit(text[pos])))
      {
        Advance();
      }
      string word = text.Substring(start, pos - start);
      if (!keywords.TryGetValue(word, out type))
      {
        type = GrammarParserTokenTypes.IDENT;
      }
      return new CommonToken(type, word, startLine, startColumn);
    }
    if (IsDigit(c))
    {
      while (pos < text.Length && IsDigit(text[pos]))
      {
        Advance();
      }
      return new CommonToken(GrammarParserTokenTypes.INT_LITERAL, text.Substring(start, pos - start), startLine, startColumn);
    }
    if (c == '"')
    {
      Advance();
      // A string cannot span lines: the scan stops at a quote or a line break, and the check below
      // throws if no quote was reached.
      while (pos < text.Length && text[pos] != '"' && text[pos] != '\n' && text[pos] != '\r')
      {
        Advance();
      }
      if (pos == text.Length || text[pos] != '"')
      {
        throw Error("unterminated string literal", startLine, startColumn);
      }
      Advance();
      // For "ab" in quotes, start is the opening quote and pos ends 4 past it, so the length is 4
      // - 2 = 2 and the text is ab; two quotes with nothing between give "".
      return new CommonToken(GrammarParserTokenTypes.STRING_LITERAL, text.Substring(start + 1, pos - start - 2), startLine, startColumn);
    }
    // Tested before the punctuation table, so "??" becomes one token rather than two QUESTION
    // tokens.
    if (c == '?' && Peek(1) == '?')
    {
      Advance();
      Advance();
      return new CommonToken(GrammarParserTokenTypes.QUESTION_QUESTION, "??", startLine, startColumn);
    }
    if (punctuation.TryGetValue(c, out type))
    {
      Advance();
      return new CommonToken(type, c.ToString(), startLine, startColumn);
    }
    throw Error("unexpected char: '" + c + "'", startLine, startColumn);
  }

  private void SkipBlanksAndComments()
  {
    while (pos < text.Length)
    {
      char c = text[pos];
      if (c == ' ' || c == '\t' || c == '\f' || c == '\r' || c == '\n')
      {
        Advance();
      }
      else if (c == '/' && Peek(1) == '/')
      {
        // Stops before the line break, which the next pass skips as a blank.
        while (pos < text.Length && text[pos] != '\n' && text[pos] != '\r')
        {
          Advance();
        }
      }
      else if (c == '/' && Peek(1) == '*')
      {
        // The comment's start position is kept so that the error points at its opening.
        int startLine = line;
        int startColumn = column;
        Advance();
        Advance();
        while (!(Peek(0) == '*' && Peek(1) == '/'))
        {
          if (pos == text.Length)
          {
            throw Error("unterminated comment", startLine, startColumn);
          }
          Advance();
        }
        Advance();
        Advance();
      }
      else
      {
        return;
      }
    }
  }

  /// <summary>
  /// Moves past one character; "\n", "\r\n" and a lone "\r" each end a line.
  /// </summary>
  private void Advance()
  {
    char c = text[pos++];
    if (c == '\n' || (c == '\r' && Peek(0) != '\n'))
    {
      line++;
      column = 1;
    }
    else
    {
      column++;
    }
  }

  private char Peek(int offset)
  {
    // Returns '\0' in place of a character beyond the end of the text.
    return pos + offset < text.Length ? text[pos + offset] : '\0';
  }

  private static bool IsLetter(char c)
  {
    // ASCII letters and the underscore only.
    return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
  }

  private static bool IsDigit(char c)
  {
    return c >= '0' && c <= '9';
  }

  private static TokenStreamException Error(string message, int line, int column)
  {
    // Wrapping the RecognitionException lets lexer errors travel as the TokenStreamException the
    // token stream contract uses.
    return new TokenStreamRecognitionException(new RecognitionException(message, null, line, column));
  }
}
