/*
 * Models a separated list: one element rule repeated with a separator terminal between
 * occurrences. The constructor appends a TerminalRule for the separator as a second subrule, so
 * GetSubRule still yields the element while role collection, role info and role-path searches also
 * reach the separator. First sets come from the element alone, and firstK grows the element's
 * sequences by separator-and-element units round by round. updateTails threads the separator
 * through the element's follow contexts. Parser and child-role generation fill the ListRule
 * templates with the element's code twice, plus the separator's code and a separator lookahead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;
using Symbol = JetBrains.MelbeTra.PsiGen.Symbol;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public class ListRule : MultiRule
  {
    private readonly Terminal mySeparator;

    /// <summary>
    /// Holds only the separator occurrence and serves as the lookahead set passed to
    /// GenerateLookaheadCheck in generateParser.
    /// </summary>
    private readonly HashSet<TerminalOccurence> mySeparatorSigleton;

    /// <summary>
    /// Not readonly because expandPrivateNonterminals replaces it on the expanded copy.
    /// </summary>
    private TerminalRule mySeparatorRule;

    public ListRule(Rule subRule, Terminal separator, Role role)
      : base(subRule)
    {
      mySeparator = separator;
      mySeparatorSigleton = new HashSet<TerminalOccurence>();
      mySeparatorSigleton.Add(new TerminalOccurence(separator, null));
      mySeparatorRule = new TerminalRule(separator, role);
      // Added after the base constructor set the element, so the element stays at index 0 where
      // GetSubRule finds it, and the separator rule becomes the second subrule with this list as
      // its parent.
      addSubRule(mySeparatorRule);
      mySeparatorRule.SetReturnTypeForRole();

      // The role given for the separator is flagged as an array, since a list can contain several
      // separators.
      if (role != null)
        role.setArray(true);
    }

    public override Rule expandPrivateNonterminals(ParameterBinding parameterBinding, Stack<NonterminalRule> context)
    {
      if (isSkipInTree())
        return null;

      var result = (ListRule)base.expandPrivateNonterminals(parameterBinding, context);
      // MemberwiseClone copied this field's reference, so without this step the copy would keep
      // pointing at the unexpanded separator rule.
      result.mySeparatorRule = (TerminalRule)mySeparatorRule.expandPrivateNonterminals(parameterBinding, context);

      return result;
    }

    public Terminal getSeparator()
    {
      return mySeparator;
    }

    public TerminalRule getSeparatorRule()
    {
      return mySeparatorRule;
    }

    public override void roles(List<Role> list)
    {
      base.roles(list);
      // MultiRule.roles only walks the element, so the separator's roles are collected here.
      mySeparatorRule.roles(list);
    }

    /// <summary>
    /// Returns the role info for this rule.
    /// </summary>
    /// <returns></returns>
    public override Nonterminal.RoleInfo calcRoleInfo()
    {
      Nonterminal.RoleInfo result = base.calcRoleInfo();
      result.JoinWith(mySeparatorRule.calcRoleInfo());
      return result;
    }

    public override bool firstHasEpsilon()
    {
      // Every first-k sequence starts with an element, so the list is nullable exactly when the
      // element is.
      return GetSubRule().firstHasEpsilon();
    }

    public override string[] getPhantoms()
    {
      return new string[0];
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
      GetSubRule().First(result);
    }

    /// <summary>
    /// Augments the first cache.
    /// </summary>
    /// <param name="k">The k.</param>
    /// <param name="result">The result.</param>
    public override void firstK(int k, HashSet<KSeq> result)
    {
      var kapp = new HashSet<KSeq>();
      Rule subrule = GetSubRule();
      HashSet<KSeq> kplus = subrule.getFirstK(k);

      // Holds the first-k sequences of one separator followed by the element, the unit repeated
      // after the first element.
      var separatorThenElement = new HashSet<KSeq>();
      KSeq.Append(
          separatorThenElement, 
          new HashSet<KSeq> { new KSeq(new TerminalOccurence(mySeparator)) },
          kplus
      );

      // Starts from the sequences of a single element; each round appends one more
      // separator-and-element unit to the previous round's sequences. For example, element first a
      // and separator ',' give a in the first round, then a followed by ', a'.
      var kprev = new HashSet<KSeq>(kplus);
      while (true)
      {
        kapp.addAll(kprev);
        var next = new HashSet<KSeq>();
        // The loop ends only when KSeq.Append returns false; until then result is untouched, and
        // on exit the sequences of all rounds are added to it at once.
        if (!KSeq.Append(next, kprev, separatorThenElement)) {
          result.addAll(kapp);
          return;
        }
        kprev = next;
      }
    }

    public override bool psiFirstHasEpsilon()
    {
      return GetSubRule().psiFirstHasEpsilon();
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      GetSubRule().PsiFirst(result);
    }

    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      return GetSubRule().generateCreateElementWithRole(printer, role, context);
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      Rule subrule = GetSubRule();

      var context = new VelocityContext();
      // The element's child-role code is generated twice, into the separate slots subrule1 and
      // subrule2.
      context.Put("subrule1", subrule.generateGetChildRole(printer));
      // We can check only next token because we know it should not be separator if we are not in the rule.
      context.Put("lookahead", GeneratePsiLookahead(mySeparator, printer, false));
      context.Put("seprule", mySeparatorRule.generateGetChildRole(printer));
      context.Put("subrule2", subrule.generateGetChildRole(printer));

      return printer.ExpandTemplateToString("ListRule.GetChildRole", context);
    }

    public override void print(StringBuilder buffer)
    {
      // For example, element a with separator ',' prints LIST a SEP , with each part spelled by
      // its own print or Write.
      buffer.Append("LIST ");
      GetSubRule().print(buffer);
      buffer.Append(" SEP ");
      mySeparator.Write(buffer);
    }

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      Rule subrule = GetSubRule();
      subrule.updateTails(nonterminalTails);
      // Two futures are taken from the tails. res[0] gets epsilon appended, for the list ending
      // here. res[1] gets the separator, then the element's own tails, then the separator again.
      // Both are then merged back into nonterminalTails.
      HashSet<NonterminalTail>[] res = NonterminalTail.SplitFuture(nonterminalTails, 2);

      NonterminalTail.AppendEpsion(res[0]);

      HashSet<NonterminalTail> fut = res[1];
      Terminal s = mySeparator;
      NonterminalTail.AppendTerminal(s, fut);
      subrule.updateTails(fut);
      NonterminalTail.AppendTerminal(s, fut);

      NonterminalTail.MergeFutures(nonterminalTails, res);
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      Rule subrule = GetSubRule();

      var context = new VelocityContext();
      // subrule.generateParser is called twice, giving independent text for the subrule1 and
      // subrule2 slots; labnull adds one null assignment per label found under the element.
      context.Put("subrule1", subrule.generateParser(helper, printer));
      context.Put("gettokentype", helper.GenerateGetTokenType(printer));
      context.Put("lookahead", helper.GenerateLookaheadCheck(mySeparatorSigleton, printer));
      context.Put("seprule", mySeparatorRule.generateParser(helper, printer));
      context.Put("labnull", generateLabelsNullification(helper, printer));
      context.Put("subrule2", subrule.generateParser(helper, printer));
      return printer.ExpandTemplateToString("ListRule.Parser", context);
    }

    public override Rule[] getFirstSubRules()
    {
      // Only the element can start a list; the separator never comes first.
      return new[] { GetSubRule() };
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitListRule(this);
    }

    public override void FindPathsToRoles(HashSet<List<Rule>> pathSet, ICollection<Role> roles)
    {
      base.FindPathsToRoles(pathSet, roles);
      // After the base walk over SubRules, the separator rule held in the field is searched as
      // well.
      mySeparatorRule.FindPathsToRoles(pathSet, roles);
    }
  }
}
