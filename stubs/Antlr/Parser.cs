// Stand-in for the ANTLR 2 C# runtime, written for PsiGen: only the members PsiGen calls
// (the parser base class, tokens, token streams and the bit set used by GrammarParser).
using System.Collections.Generic;

namespace antlr
{
  public interface IToken
  {
    int Type { get; }
    string getText();
    int getLine();
    int getColumn();
  }

  /// <summary>
  /// An immutable token: the parser keeps tokens after consuming them.
  /// </summary>
  public class CommonToken : IToken
  {
    private readonly int type;
    private readonly string text;
    private readonly int line;
    private readonly int column;

    public CommonToken(int type, string text, int line, int column)
    {
      this.type = type;
      this.text = text;
      this.line = line;
      this.column = column;
    }

    public int Type
    {
      get { return type; }
    }

    public string getText()
    {
      return text;
    }

    public int getLine()
    {
      return line;
    }

    public int getColumn()
    {
      return column;
    }
  }

  public interface TokenStream
  {
    /// <summary>
    /// Returns the next token, and an EOF token (type 1) at the end and on every later call.
    /// Throws TokenStreamException on a lexer error.
    /// </summary>
    IToken nextToken();
  }

  /// <summary>
  /// Lazy lookahead queue over a token stream: a token is read only when it is asked for.
  /// </summary>
  public class TokenBuffer
  {
    private readonly TokenStream input;
    private readonly List<IToken> queue = new List<IToken>();

    public TokenBuffer(TokenStream input)
    {
      this.input = input;
    }

    private void fill(int amount)
    {
      while (queue.Count < amount)
      {
        queue.Add(input.nextToken());
      }
    }

    public IToken LT(int i)
    {
      fill(i);
      return queue[i - 1];
    }

    public int LA(int i)
    {
      return LT(i).Type;
    }

    public void consume()
    {
      fill(1);
      queue.RemoveAt(0);
    }
  }

  public class ParserSharedInputState
  {
    protected internal TokenBuffer input;
    protected internal string filename;
  }

  public abstract class Parser
  {
    public const int EOF = 1;
    public const int NULL_TREE_LOOKAHEAD = 3;

    protected internal ParserSharedInputState inputState;
    /// <summary>
    /// Quoted token names by type number; used to name the expected token in error messages.
    /// </summary>
    protected internal string[] tokenNames;

    protected Parser(ParserSharedInputState state)
    {
      inputState = state;
    }

    public int LA(int i)
    {
      return inputState.input.LA(i);
    }

    public IToken LT(int i)
    {
      return inputState.input.LT(i);
    }

    public void match(int t)
    {
      if (LA(1) != t)
      {
        throw new MismatchedTokenException(tokenNames, LT(1), t, getFilename());
      }
      inputState.input.consume();
    }

    public string getFilename()
    {
      return inputState.filename;
    }
  }

  public class LLkParser : Parser
  {
    protected int k;

    public LLkParser(ParserSharedInputState state, int k) : base(state)
    {
      this.k = k;
    }

    public LLkParser(TokenBuffer tokenBuf, int k) : this(new ParserSharedInputState(), k)
    {
      inputState.input = tokenBuf;
    }

    public LLkParser(TokenStream lexer, int k) : this(new TokenBuffer(lexer), k)
    {
    }
  }
}

namespace antlr.collections.impl
{
  public class BitSet
  {
    private readonly long[] bits;

    public BitSet(long[] bits)
    {
      this.bits = bits;
    }

    public bool member(int el)
    {
      if (el < 0 || (el >> 6) >= bits.Length)
      {
        return false;
      }
      return (bits[el >> 6] & (1L << (el & 63))) != 0;
    }
  }
}
