/*
 * Produces a recursive-descent parser over a lexer: the parse functions read tokens through
 * GetTokenType, Advance and Match, build the tree with CreateElement and AddChild, and report
 * failure by throwing SyntaxError subclasses. Parse functions push and pop parsing contexts, and
 * IsInContextFollow tests a token against the follow cases of every context on the stack. Mark and
 * Rollback undo a parse attempt by restoring the lexer position and removing the children appended
 * since the mark.
 */
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $parserpackage
{
  public #if($abstract == "yes")abstract #{end}partial class $parser
  {
    /// <summary>
    /// Token type 0 is treated as end of input.
    /// </summary>
    private const int EOF = 0;

    private readonly $lexer myLexer;

    public $parser($lexer lexer)
    {
      myLexer = lexer;
    }

    public class SyntaxError : System.Exception
    {
      /// <summary>
      /// Partial tree built before the failure, so that a caller can attach it.
      /// </summary>
      public TreeElement ParsingResult;

      public SyntaxError(string message) : base(message)
      {
      }
    }

    public class UnexpectedToken : SyntaxError
    {
      public UnexpectedToken(string message) : base(message)
      {
      }
    }

    public class FollowsFailure : SyntaxError
    {
      public FollowsFailure(string message) : base(message)
      {
      }
    }

    private enum ParsingContext
    {
#foreach($c in $parsingContexts)
      $c,
#end
    }

    private readonly System.Collections.Generic.Stack<ParsingContext> myContexts = new System.Collections.Generic.Stack<ParsingContext>();

    private bool IsInContextFollow(int tokenType)
    {
      // Any context on the stack whose follow case matches the token makes the result true.
      foreach (ParsingContext context in myContexts)
      {
        switch (context)
        {
#foreach($f in $followCases)
          $f
#end
        }
      }
      return false;
    }

    private int GetTokenType()
    {
      return myLexer.TokenType;
    }

    private TreeElement Advance()
    {
      // The token node is created before advancing, so it holds the current token.
      TreeElement token = myLexer.CreateToken();
      myLexer.Advance();
      return token;
    }

    private TreeElement Match(int type, string text)
    {
      if (GetTokenType() != type) throw new UnexpectedToken(text + " expected");
      return Advance();
    }

    private void Skip(CompositeElement parent)
    {
      AddChild(parent, Advance());
    }

    private static CompositeElement CreateElement(int type)
    {
      return ${stubpackage}.${factory}.CreateCompositeElement(type);
    }

    private static void AddChild(CompositeElement parent, TreeElement child)
    {
      // Null children are ignored, so callers can pass absent results.
      if (child != null) parent.AddChild(child);
    }

    private static CompositeElement CreateErrorElement(string message, params TreeElement[] children)
    {
      CompositeElement error = new ErrorElement(message);
      foreach (TreeElement child in children) AddChild(error, child);
      return error;
    }

    private (object Position, CompositeElement Parent, TreeElement LastChild) Mark(CompositeElement parent)
    {
      return (myLexer.CurrentPosition, parent, parent.LastChild);
    }

    private void Rollback((object Position, CompositeElement Parent, TreeElement LastChild) mark)
    {
      myLexer.CurrentPosition = mark.Position;
      // Removal starts after the remembered last child, or at the first child if the parent was
      // empty.
      TreeElement child = mark.LastChild == null ? mark.Parent.FirstChild : mark.LastChild.NextSibling;
      while (child != null)
      {
        TreeElement next = child.NextSibling;
        mark.Parent.RemoveChild(child);
        child = next;
      }
    }
#foreach($s in $specialCheckList)

    $s
#end
#foreach($p in $parselist)

$p
#end
  }
}
