/*
 * Generates a check that reports an error when any of a set of referenced names is non-null. The
 * rule consumes no input: its terminal and PSI first sets are empty and firstK adds nothing, yet
 * firstHasEpsilon reports true. The names are exposed as phantoms. generateParser turns them into
 * a disjunction of null tests and fills the ErrorIfNonNullRule.Parser template with it, the
 * phantom error element built by Rule and the tree-add snippet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public class ErrorIfNonNullRule : Rule
  {
    private readonly string myErrorMessage;
    /// <summary>
    /// These names are printed and tested in the generated condition; the array is stored as given,
    /// and getPhantoms returns this same array.
    /// </summary>
    private readonly string[] myReferencedNames;

    public ErrorIfNonNullRule(string[] referencedNames, string errorMessage)
    {
      myReferencedNames = referencedNames;
      myErrorMessage = errorMessage;
    }

    public override bool firstHasEpsilon()
    {
      return true;
    }

    public override string[] getPhantoms()
    {
      return myReferencedNames;
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
    }

    public override bool psiFirstHasEpsilon()
    {
      return false;
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      
    }

    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      return "";
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      return "";
    }

    public override void print(StringBuilder buffer)
    {
      buffer.Append("error(");
      int i;
      for (i = 0; i < myReferencedNames.Length; i++)
      {
        string name = myReferencedNames[i];
        if (i > 0)
        {
          buffer.Append(",");
        }

        buffer.Append(name);
      }
      // Separates the names from the message, so names a, b with message m print error(a,b,'m'),
      // while no names print error('m').
      if (i > 0)
      {
        buffer.Append(",");
      }
      buffer.Append("'");
      buffer.Append(myErrorMessage);
      buffer.Append("')");
    }

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {

    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      // With no names there is nothing to test, so no code is produced at all instead of a
      // template with an empty condition.
      if (myReferencedNames.Length == 0)
        return "";

      var context = new VelocityContext();

      var condition = new StringBuilder();
      // Joins one null test per name with ||, so a and b give "a != null||b != null".
      for (int i = 0; i < myReferencedNames.Length; i++)
      {
        string name = myReferencedNames[i];
        if (i > 0)
          condition.Append("||");
        condition.Append(name + " != null");
      }
      context.Put("condition", condition.ToString());
      context.Put("errphantom", generateErrorElementForPhantoms(myErrorMessage, myReferencedNames, printer));
      context.Put("treeadd", generateTreeAdd(printer));

      return printer.ExpandTemplateToString("ErrorIfNonNullRule.Parser", context);
    }

    public override Rule[] getFirstSubRules()
    {
      return new Rule[0];
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitErrorIfNonNullRule(this);
    }
  }
}
