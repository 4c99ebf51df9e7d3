// Stand-in for NVelocity's template language, written for PsiGen: only the subset PsiGen's templates use.
// References: $name, ${name}, $!name, $!{name}, each optionally followed by .Property / .Method() steps.
// Directives: #if(...), #elseif(...), #else, #end, #foreach($x in ...) (also written #{else}, #{end}),
// and ## comments to the end of the line. Conditions: ==, !=, &&, ||, !, parentheses, references,
// "..."/'...' strings, numbers, true and false. A value is true when it is true or a non-bool non-null.
// == compares the values' strings (bools as bools; null equals only null, but a null $!-reference
// compares as ""). A line that holds only directives, comments and whitespace renders nothing, not even
// its line break. An unresolved reference renders as written ($!-references as ""); any other '$' or
// '#' is plain text.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using NVelocity.Runtime;

namespace NVelocity
{
  public class Template
  {
    private readonly List<Node> myNodes;

    internal Template(string name, string text)
    {
      myNodes = new TemplateParser(name, text).Parse();
    }

    public void Merge(VelocityContext context, TextWriter writer)
    {
      Node.RenderAll(myNodes, new Scope(context, null, null, null), writer);
    }
  }
}

namespace NVelocity.Runtime
{
  internal delegate object Expression(Scope scope);

  /// <summary>
  /// The context plus the loop variables of the enclosing #foreach blocks, innermost first.
  /// </summary>
  internal class Scope
  {
    private readonly VelocityContext myContext;
    private readonly Scope myParent;
    private readonly string myName;
    private readonly object myValue;

    public Scope(VelocityContext context, Scope parent, string name, object value)
    {
      myContext = context;
      myParent = parent;
      myName = name;
      myValue = value;
    }

    public object Get(string name)
    {
      if (name == myName)
      {
        return myValue;
      }
      return myParent != null ? myParent.Get(name) : myContext.Get(name);
    }
  }

  internal class Reference
  {
    public string Source;
    public bool Quiet;
    public string Root;
    public readonly List<string> Members = new List<string>();
    public readonly List<bool> IsCall = new List<bool>();

    public object Evaluate(Scope scope)
    {
      object value = scope.Get(Root);
      for (int i = 0; i < Members.Count && value != null; i++)
      {
        value = IsCall[i] ? Call(value, Members[i]) : GetProperty(value, Members[i]);
      }
      return value;
    }

    private static object GetProperty(object target, string name)
    {
      foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (property.Name == name && property.GetIndexParameters().Length == 0)
        {
          return property.GetValue(target);
        }
      }
      return null;
    }

    private static object Call(object target, string name)
    {
      MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null,
        System.Type.EmptyTypes, null);
      return method != null ? method.Invoke(target, null) : null;
    }
  }

  internal abstract class Node
  {
    public abstract void Render(Scope scope, TextWriter writer);

    public static void RenderAll(List<Node> nodes, Scope scope, TextWriter writer)
    {
      foreach (Node node in nodes)
      {
        node.Render(scope, writer);
      }
    }
  }

  internal class TextNode : Node
  {
    public string Text;

    public override void Render(Scope scope, TextWriter writer)
    {
      writer.Write(Text);
    }
  }

  internal class ReferenceNode : Node
  {
    public Reference Reference;

    public override void Render(Scope scope, TextWriter writer)
    {
      object value = Reference.Evaluate(scope);
      writer.Write(value != null ? value.ToString() : Reference.Quiet ? "" : Reference.Source);
    }
  }

  internal class IfNode : Node
  {
    public readonly List<Expression> Conditions = new List<Expression>();
    public readonly List<List<Node>> Bodies = new List<List<Node>>();
    public List<Node> ElseBody = new List<Node>();

    public override void Render(Scope scope, TextWriter writer)
    {
      for (int i = 0; i < Conditions.Count; i++)
      {
        if (TemplateParser.IsTrue(Conditions[i](scope)))
        {
          RenderAll(Bodies[i], scope, writer);
          return;
        }
      }
      RenderAll(ElseBody, scope, writer);
    }
  }

  internal class ForeachNode : Node
  {
    public string Variable;
    public Expression List;
    public List<Node> Body;

    public override void Render(Scope scope, TextWriter writer)
    {
      var items = List(scope) as IEnumerable;
      if (items == null)
      {
        return;
      }
      foreach (object item in items)
      {
        RenderAll(Body, new Scope(null, scope, Variable, item), writer);
      }
    }
  }

  internal enum TokenKind
  {
    Text, Reference, If, ElseIf, Else, End, Foreach, Comment
  }

  internal class Token
  {
    public TokenKind Kind;
    public int Line;
    public string Text;
    public Reference Reference;
    public Expression Expression;
    public string Variable;
  }

  /// <summary>
  /// Cuts the text into tokens (a text token ends at a line break), drops the whitespace of lines that
  /// hold only directives, then nests #if/#foreach blocks into nodes.
  /// </summary>
  internal class TemplateParser
  {
    private readonly string myName;
    private readonly string myText;
    private int myPos;
    private readonly List<Token> myTokens = new List<Token>();
    private int myNext;

    public TemplateParser(string name, string text)
    {
      myName = name;
      myText = text;
    }

    public static bool IsTrue(object value)
    {
      return value is bool ? (bool) value : value != null;
    }

    private static bool AreEqual(object left, object right)
    {
      if (left == null || right == null)
      {
        return left == right;
      }
      return left is bool && right is bool ? left.Equals(right) : left.ToString() == right.ToString();
    }

    public List<Node> Parse()
    {
      Tokenize();
      DropDirectiveLines();
      List<Node> nodes = ParseBlock();
      if (myNext < myTokens.Count)
      {
        throw Error(myTokens[myNext].Line, "#" + myTokens[myNext].Kind.ToString().ToLower() + " without #if or #foreach");
      }
      return nodes;
    }

    // ---- tokens

    private void Tokenize()
    {
      var text = new StringBuilder();
      while (myPos < myText.Length)
      {
        int start = myPos;
        Token token = myText[myPos] == '$' ? ReadReferenceToken() : myText[myPos] == '#' ? ReadDirective() : null;
        if (token == null)
        {
          myPos = start + 1;
          text.Append(myText[start]);
          if (myText[start] != '\n' && myPos < myText.Length)
          {
            continue;
          }
        }
        if (text.Length > 0)
        {
          myTokens.Add(new Token { Kind = TokenKind.Text, Line = LineAt(start), Text = text.ToString() });
          text.Clear();
        }
        if (token != null)
        {
          token.Line = LineAt(start);
          myTokens.Add(token);
        }
      }
    }

    private Token ReadReferenceToken()
    {
      Reference reference = ReadReference();
      return reference == null ? null : new Token { Kind = TokenKind.Reference, Reference = reference };
    }

    private Reference ReadReference()
    {
      int start = myPos++;
      var reference = new Reference { Quiet = Skip("!") };
      bool formal = Skip("{");
      reference.Root = ReadIdentifier();
      while (reference.Root != null && At('.') && IsIdentifierStart(myPos + 1))
      {
        myPos++;
        reference.Members.Add(ReadIdentifier());
        // Only an empty "()" is taken as a call, so a method step in this stub takes no arguments,
        // unlike NVelocity, whose method references can pass arguments such as $a.b($c).
        reference.IsCall.Add(Skip("()"));
      }
      if (reference.Root == null || formal && !Skip("}"))
      {
        myPos = start;
        return null;
      }
      reference.Source = myText.Substring(start, myPos - start);
      return reference;
    }

    private Token ReadDirective()
    {
      int start = myPos++;
      if (Skip("#"))
      {
        while (myPos < myText.Length && myText[myPos] != '\n')
        {
          myPos++;
        }
        return new Token { Kind = TokenKind.Comment };
      }
      bool formal = Skip("{");
      string name = ReadIdentifier();
      if (formal && !Skip("}"))
      {
        name = null;
      }
      switch (name)
      {
        case "else":
          return new Token { Kind = TokenKind.Else };
        case "end":
          return new Token { Kind = TokenKind.End };
        case "if":
        case "elseif":
        case "foreach":
          SkipSpaces();
          if (Skip("("))
          {
            Token token = name == "foreach" ? ReadForeachHead() :
              new Token { Kind = name == "if" ? TokenKind.If : TokenKind.ElseIf, Expression = ReadOr() };
            Expect(")");
            return token;
          }
          break;
      }
      myPos = start;
      return null;
    }

    private Token ReadForeachHead()
    {
      SkipSpaces();
      Reference variable = At('$') ? ReadReference() : null;
      if (variable == null || variable.Members.Count > 0)
      {
        throw Error(LineAt(myPos), "#foreach needs a $variable");
      }
      Expect("in");
      return new Token { Kind = TokenKind.Foreach, Variable = variable.Root, Expression = ReadPrimary() };
    }

    // ---- conditions: or := and ('||' and)*, and := not ('&&' not)*, not := '!' not | comparison,
    // comparison := primary (('==' | '!=') primary)?

    private Expression ReadOr()
    {
      Expression left = ReadAnd();
      while (SkipSpaces() && Skip("||"))
      {
        Expression l = left, r = ReadAnd();
        left = s => IsTrue(l(s)) || IsTrue(r(s));
      }
      return left;
    }

    private Expression ReadAnd()
    {
      Expression left = ReadNot();
      while (SkipSpaces() && Skip("&&"))
      {
        Expression l = left, r = ReadNot();
        left = s => IsTrue(l(s)) && IsTrue(r(s));
      }
      return left;
    }

    private Expression ReadNot()
    {
      SkipSpaces();
      if (Skip("!"))
      {
        Expression operand = ReadNot();
        return s => !IsTrue(operand(s));
      }
      bool leftQuiet = StartsQuiet();
      Expression left = ReadPrimary();
      SkipSpaces();
      bool equal = Skip("==");
      if (!equal && !Skip("!="))
      {
        return left;
      }
      bool rightQuiet = StartsQuiet();
      Expression right = ReadPrimary();
      return s => AreEqual(Rendered(left(s), leftQuiet), Rendered(right(s), rightQuiet)) == equal;
    }

    private bool StartsQuiet()
    {
      SkipSpaces();
      return string.CompareOrdinal(myText, myPos, "$!", 0, 2) == 0;
    }

    /// <summary>
    /// A quiet reference compares as it renders: a null value as "".
    /// </summary>
    private static object Rendered(object value, bool quiet)
    {
      return value == null && quiet ? "" : value;
    }

    private Expression ReadPrimary()
    {
      SkipSpaces();
      int start = myPos;
      if (Skip("("))
      {
        Expression inner = ReadOr();
        Expect(")");
        return inner;
      }
      if (At('$'))
      {
        Reference reference = ReadReference();
        if (reference != null)
        {
          return reference.Evaluate;
        }
      }
      else if (At('"') || At('\''))
      {
        int end = myText.IndexOf(myText[myPos], myPos + 1);
        if (end >= 0)
        {
          myPos = end + 1;
          string value = myText.Substring(start + 1, end - start - 1);
          return s => value;
        }
      }
      else
      {
        while (myPos < myText.Length && (char.IsLetterOrDigit(myText[myPos]) || At('-') || At('.')))
        {
          myPos++;
        }
        string word = myText.Substring(start, myPos - start);
        if (word == "true" || word == "false")
        {
          bool value = word == "true";
          return s => value;
        }
        double number;
        if (double.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
          // A number literal stays its own text here and so compares by string: $x == 1 is true
          // only when $x renders as "1". NVelocity reads the literal as a number and compares it
          // as one.
          return s => word;
        }
      }
      throw Error(LineAt(start), "bad operand in a condition");
    }

    // ---- lines and blocks

    /// <summary>
    /// On a line with a directive or comment and otherwise only whitespace, removes the whitespace and
    /// the line break; comments are removed everywhere.
    /// </summary>
    private void DropDirectiveLines()
    {
      int lineStart = 0;
      for (int i = 0; i < myTokens.Count; i++)
      {
        if (i + 1 < myTokens.Count && !(myTokens[i].Kind == TokenKind.Text && myTokens[i].Text.EndsWith("\n")))
        {
          continue;
        }
        List<Token> line = myTokens.GetRange(lineStart, i + 1 - lineStart);
        if (line.Exists(t => t.Kind != TokenKind.Text && t.Kind != TokenKind.Reference) &&
            line.TrueForAll(t => t.Kind != TokenKind.Reference && (t.Kind != TokenKind.Text || t.Text.Trim().Length == 0)))
        {
          myTokens.RemoveRange(lineStart, line.Count);
          myTokens.InsertRange(lineStart, line.FindAll(t => t.Kind != TokenKind.Text));
          i = lineStart + line.Count - 1 - line.FindAll(t => t.Kind == TokenKind.Text).Count;
        }
        lineStart = i + 1;
      }
      myTokens.RemoveAll(t => t.Kind == TokenKind.Comment);
    }

    /// <summary>
    /// Reads nodes up to the end of the text or to an #elseif, #else or #end, which is left unread.
    /// </summary>
    private List<Node> ParseBlock()
    {
      var nodes = new List<Node>();
      for (; myNext < myTokens.Count; myNext++)
      {
        Token token = myTokens[myNext];
        switch (token.Kind)
        {
          case TokenKind.Text:
            nodes.Add(new TextNode { Text = token.Text });
            break;
          case TokenKind.Reference:
            nodes.Add(new ReferenceNode { Reference = token.Reference });
            break;
          case TokenKind.Foreach:
            myNext++;
            nodes.Add(new ForeachNode { Variable = token.Variable, List = token.Expression, Body = ParseBlock() });
            ExpectEnd(token, TokenKind.End);
            break;
          case TokenKind.If:
            var node = new IfNode();
            for (Token branch = token; branch.Kind != TokenKind.End; branch = myTokens[myNext])
            {
              myNext++;
              if (branch.Kind == TokenKind.Else)
              {
                node.ElseBody = ParseBlock();
                ExpectEnd(token, TokenKind.End);
                break;
              }
              node.Conditions.Add(branch.Expression);
              node.Bodies.Add(ParseBlock());
              ExpectEnd(token, TokenKind.ElseIf, TokenKind.Else, TokenKind.End);
            }
            nodes.Add(node);
            break;
          default:
            return nodes;
        }
      }
      return nodes;
    }

    private void ExpectEnd(Token opening, params TokenKind[] kinds)
    {
      if (myNext >= myTokens.Count || System.Array.IndexOf(kinds, myTokens[myNext].Kind) < 0)
      {
        throw Error(opening.Line, "#" + opening.Kind.ToString().ToLower() + " without #end");
      }
    }

    // ---- characters

    private bool At(char c)
    {
      return myPos < myText.Length && myText[myPos] == c;
    }

    private bool Skip(string s)
    {
      if (string.CompareOrdinal(myText, myPos, s, 0, s.Length) != 0)
      {
        return false;
      }
      myPos += s.Length;
      return true;
    }

    /// <summary>
    /// Always true, so it can lead a condition.
    /// </summary>
    private bool SkipSpaces()
    {
      while (myPos < myText.Length && char.IsWhiteSpace(myText[myPos]))
      {
        myPos++;
      }
      return true;
    }

    private void Expect(string s)
    {
      SkipSpaces();
      if (!Skip(s))
      {
        throw Error(LineAt(myPos), "'" + s + "' expected");
      }
    }

    private bool IsIdentifierStart(int pos)
    {
      return pos < myText.Length && (char.IsLetter(myText[pos]) || myText[pos] == '_');
    }

    private string ReadIdentifier()
    {
      if (!IsIdentifierStart(myPos))
      {
        return null;
      }
      int start = myPos;
      while (myPos < myText.Length && (char.IsLetterOrDigit(myText[myPos]) || myText[myPos] == '_'))
      {
        myPos++;
      }
      return myText.Substring(start, myPos - start);
    }

    private int LineAt(int pos)
    {
      int line = 1;
      for (int i = 0; i < pos && i < myText.Length; i++)
      {
        if (myText[i] == '\n')
        {
          line++;
        }
      }
      return line;
    }

    private System.FormatException Error(int line, string message)
    {
      // A malformed template gives System.FormatException in this stub, unlike NVelocity, which
      // reports template syntax errors with its ParseErrorException.
      return new System.FormatException(myName + ", line " + line + ": " + message);
    }
  }
}
