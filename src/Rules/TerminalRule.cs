/*
 * Models a grammar rule that matches exactly one terminal. It can never derive the empty sequence,
 * so its FIRST, first-k and PSI FIRST sets are just this terminal. Lookahead sets hold the
 * terminal together with its exclusion, which serves as the checking method. Parser code expands
 * the TerminalRule.Parser template from three generated pieces: the match, the label assignment
 * and the tree addition. Creation code expands ElementCreation.TerminalRule.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// Matches one terminal. A "^X" exclusion makes the terminal checked by the parser method
  /// expectX(), both in lookaheads and when it is matched.
  /// </summary>
  public class TerminalRule : RoledRule
  {
    private readonly Terminal myTerminal;
    private readonly Label myLabel;
    /// <summary>
    /// Null when the grammar gives no "^X"; then occurrences carry no checking method and print
    /// writes no caret.
    /// </summary>
    private readonly string myExclusion;

    public TerminalRule(Terminal terminal, Role role)
      : this(terminal, null, role, null)
    {
    }

    public TerminalRule(Terminal terminal, string labelName, Role role, string exclusion)
      : base(role)
    {
      myTerminal = terminal;
      myLabel = Label.createLabel(labelName, terminal, role);
      myExclusion = exclusion;
    }

    public Terminal GetTerminal()
    {
      return myTerminal;
    }

    /// <summary>
    /// A new object on each call is enough, since occurrences compare by terminal name and checking
    /// method, so duplicates collapse in the sets.
    /// </summary>
    private TerminalOccurence GetOccurence()
    {
      return new TerminalOccurence(myTerminal, myExclusion);
    }

    public override bool firstHasEpsilon()
    {
      return false;
    }

    public override string[] getPhantoms()
    {
      return new string[0];
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
      result.Add(GetOccurence());
    }

    public override void firstK(int k, HashSet<KSeq> result)
    {
      // Appending the one-occurrence sequence to the single empty sequence gives exactly one
      // sequence, holding this occurrence.
      KSeq.Append(result, new HashSet<KSeq> { KSeq.Epsilon(k) }, new HashSet<KSeq> { new KSeq(GetOccurence()) });
    }

    public override bool psiFirstHasEpsilon()
    {
      return false;
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      result.Add(myTerminal);
    }

    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      var c = new VelocityContext();
      // The element type is the tokenTypePrefix option followed by the terminal's name.
      c.Put("eltype", myTerminal.GetElementType());
      c.Put("stubpackage", myTerminal.Grammar.Options.GetTokenTypePackageName());
      return printer.ExpandTemplateToString("ElementCreation.TerminalRule", c);
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      // A rule without a role passes null as the constant name.
      return myTerminal.GenerateGetChildRole(Role == null ? null : Role.ConstantName, printer);
    }

    public override void print(StringBuilder buffer)
    {
      myTerminal.Write(buffer);
      if (myExclusion != null)
      {
        buffer.Append('^');
        buffer.Append(myExclusion);
      }
      if (Role != null)
        Role.print(buffer);
    }

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      foreach (NonterminalTail nonterminalTail in nonterminalTails)
        nonterminalTail.Tail.Append(GetOccurence());
    }

    public override void labels(List<Label> list)
    {
      if (myLabel != null)
        list.Add(myLabel);
    }

    protected override void specialCheckings(HashSet<string> result)
    {
      // Reports the exclusion so that its checking method is known to be needed.
      if (myExclusion != null)
        result.Add(myExclusion);
    }

    public override string generateParser(bool isEssential, IGeneratorHelper helper, CodeWriter printer)
    {
      var context = new VelocityContext();
      context.Put("match", helper.GenerateMatch(myTerminal, myExclusion, printer));
      context.Put("label", generateLabel(myLabel, printer));
      context.Put("treeadd", generateTreeAdd(printer));
      return printer.ExpandTemplateToString("TerminalRule.Parser", context);
    }

    public override string getErrorMessage()
    {
      // For a terminal named PLUS this gives "'PLUS' expected".
      return "'" + myTerminal.Name + "' expected";
    }

    public override bool canFail()
    {
      return true;
    }

    public override void SetReturnTypeForRole()
    {
      if (Role != null)
        Role.obtainReturnType(myTerminal);
    }

    public override Symbol GetReferencedSymbol()
    {
      return myTerminal;
    }

    public override Rule[] getFirstSubRules()
    {
      return new Rule[0];
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitTerminalRule(this);
    }
  }
}
