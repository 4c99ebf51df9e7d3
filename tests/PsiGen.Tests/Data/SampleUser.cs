// The user's classes that sample.psi names, for the generated-code test.
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;
using JetBrains.MelbeTra.Psi.Parsing;

namespace JetBrains.MelbeTra.Calc
{
  /// <summary>
  /// An empty marker interface; the code this file is compiled with only needs the name to resolve.
  /// </summary>
  public interface ICalcNode
  {
  }

  public interface ICalcSemanticNode
  {
  }

  public interface ICallContext
  {
  }
}

namespace JetBrains.MelbeTra.Calc.Parsing
{
  /// <summary>
  /// The token type numbers the generated parser compares against; this file is only compiled, so
  /// the names and distinct values are what matter.
  /// </summary>
  public static class CalcTokenType
  {
    public const int LAST_PREDEFINED = 0;
    public const int IDENTIFIER = 1;
    public const int ASTERISK = 2;
    public const int CALL_KEYWORD = 3;
    public const int COLON = 4;
    public const int COMMA = 5;
    public const int DIV = 6;
    public const int EQ = 7;
    public const int LET_KEYWORD = 8;
    public const int LPARENTH = 9;
    public const int MINUS = 10;
    public const int NAMED_IDENTIFIER = 11;
    public const int NUMBER = 12;
    public const int PLUS = 13;
    public const int POWER = 14;
    public const int QUEST = 15;
    public const int RPARENTH = 16;
    public const int SEMICOLON = 17;
    public const int STRING = 18;
    public const int WHITE_SPACE = 19;
    public const int CALC_FORMAT_SPECIFIER = 20;
  }

  public static class CalcParserMessages
  {
    /// <summary>
    /// Builds the text of an expected-token error; for example, "NUMBER" gives "NUMBER expected".
    /// </summary>
    public static string GetExpectedMessage(string symbols)
    {
      return symbols + " expected";
    }

    public static string GetUnexpectedTokenMessage()
    {
      return "unexpected token";
    }
  }

  /// <summary>
  /// A lexer whose token type is always 0, which ILexer documents as the end, and whose CreateToken
  /// returns null; SampleCalcParser hands it to the generated CalcParser's constructor.
  /// </summary>
  public class CalcLexer : ILexer
  {
    public int TokenType
    {
      get { return 0; }
    }

    public object CurrentPosition { get; set; }

    public TreeElement CreateToken()
    {
      return null;
    }

    public void Advance()
    {
    }
  }

  public abstract partial class CalcParser
  {
    /// <summary>
    /// A partial method with an access modifier needs both a declaration and a body, so this body
    /// compiles only when the generated half of CalcParser declares expectPrintKeyword; it always
    /// answers false.
    /// </summary>
    private partial bool expectPrintKeyword()
    {
      return false;
    }
  }

  public class SampleCalcParser : CalcParser
  {
    public SampleCalcParser(CalcLexer lexer) : base(lexer)
    {
    }

    /// <summary>
    /// These override the parse functions the grammar leaves to its user; they return null, so only
    /// their signatures are checked.
    /// </summary>
    public override TreeElement parseExpressionStatement()
    {
      return null;
    }

    public override TreeElement parseFormatSpecifier()
    {
      return null;
    }

    /// <summary>
    /// Delegates to parseInvocationExpressionInternal, which the generated base class must provide
    /// with this same parameter list.
    /// </summary>
    public override TreeElement parseInvocationExpression(TreeElement callee, TreeElement openParen, ICallContext context)
    {
      return parseInvocationExpressionInternal(callee, openParen, context);
    }
  }
}

namespace JetBrains.MelbeTra.Calc.Tree
{
  public interface ICalcStatementBase
  {
  }

  public interface ICalcExpression
  {
  }

  public interface IFormatSpecifier
  {
  }

  public abstract class CalcVisitorBase
  {
  }
}

namespace JetBrains.MelbeTra.Calc.Tree.Custom
{
  public interface ILetStatement
  {
    ILetStatementNode ToTreeNode();
  }

  /// <summary>
  /// Extends the interface of the same name in JetBrains.MelbeTra.Calc.Tree, which has to resolve
  /// among the code this file is compiled with.
  /// </summary>
  public interface ILetStatementNode : JetBrains.MelbeTra.Calc.Tree.ILetStatementNode
  {
  }
}

namespace JetBrains.MelbeTra.Calc.Tree.Impl
{
  public static class CalcChildRole
  {
    public const short LAST = 100;
  }

  public static class CalcElementType
  {
    public const int LAST_PREDEFINED = 999;
  }

  public abstract class CalcCompositeNodeType
  {
    protected CalcCompositeNodeType(int index, string name)
    {
    }

    public abstract CompositeElement Create();
  }

  public abstract class CalcCompositeElement : CompositeElement
  {
    // expressionStatement's "overrideGetters" makes its Expression() an override.
    public virtual IExpressionNode Expression()
    {
      // The base result is null; an override must return an IExpressionNode.
      return null;
    }
  }

  public abstract class CalcStatementStubBase : CalcCompositeElement
  {
  }

  public partial class PsiTest
  {
    public void TestCalcExpression(ICalcExpression node)
    {
    }
  }
}

namespace JetBrains.MelbeTra.Calc.Tree.Impl.Custom
{
  /// <summary>
  /// Derives from LetStatementStub, which has to resolve among the code compiled with this file.
  /// </summary>
  public class LetStatementImpl : LetStatementStub
  {
  }
}
