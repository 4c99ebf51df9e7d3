using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// Sub-rules one after another. First sets run through the leading sub-rules that can be empty,
  /// up to and including the first one that cannot.
  /// </summary>
  public class SequenceRule : Rule
  {
    public SequenceRule()
    {
    }

    public override bool firstHasEpsilon()
    {
      foreach (Rule rule in SubRules)
      {
        if (!rule.firstHasEpsilon())
          return false;
      }
      return true;
    }

    /// <summary>
    /// The phantoms the sequence starts with: those of the leading sub-rules that can be empty and
    /// of the first one that cannot.
    /// </summary>
    public override string[] getPhantoms()
    {
      var result = new List<string>();
      foreach (Rule rule in SubRules)
      {
        result.AddRange(rule.getPhantoms());
        if (!rule.firstHasEpsilon())
          break;
      }
      return result.ToArray();
    }

    public override void First(HashSet<TerminalOccurence> result)
    {
      foreach (Rule rule in getFirstSubRules())
        rule.First(result);
    }

    /// <summary>
    /// Concatenates the sub-rules' first-k sets. A sub-rule that can be empty but gives no
    /// sequence at all (a phantom, errorIfNonNull) is passed over.
    /// </summary>
    public override void firstK(int k, HashSet<KSeq> result)
    {
      var current = new HashSet<KSeq> { KSeq.Epsilon(k) };
      foreach (Rule rule in SubRules)
      {
        HashSet<KSeq> sub = rule.getFirstK(k);
        if (!sub.Any() && rule.firstHasEpsilon())
          continue;
        var next = new HashSet<KSeq>();
        KSeq.Append(next, current, sub);
        current = next;
      }
      result.addAll(current);
    }

    public override bool psiFirstHasEpsilon()
    {
      foreach (Rule rule in SubRules)
      {
        if (!rule.psiFirstHasEpsilon())
          return false;
      }
      return true;
    }

    public override void PsiFirst(HashSet<Symbol> result)
    {
      foreach (Rule rule in SubRules)
      {
        rule.PsiFirst(result);
        if (!rule.psiFirstHasEpsilon())
          break;
      }
    }

    /// <summary>
    /// The creation code of every sub-rule in turn; null when one of them cannot be created.
    /// </summary>
    public override string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context)
    {
      var result = new StringBuilder();
      foreach (Rule rule in SubRules)
      {
        string sub = rule.generateCreateElementWithRole(printer, role, context);
        if (sub == null)
          return null;
        if (sub.Length > 0)
          result.Append(sub).Append("\n");
      }
      return result.ToString();
    }

    public override string generateGetChildRole(CodeWriter printer)
    {
      var result = new StringBuilder();
      foreach (Rule rule in SubRules)
        result.Append(rule.generateGetChildRole(printer)).Append("\n");
      return result.ToString();
    }

    public override void print(StringBuilder buffer)
    {
      for (int i = 0; i < SubRules.Count; i++)
      {
        if (i > 0)
          buffer.Append(" ");
        SubRules[i].print(buffer);
      }
    }

    public override void updateTails(HashSet<NonterminalTail> nonterminalTails)
    {
      foreach (Rule rule in SubRules)
        rule.updateTails(nonterminalTails);
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      var result = new StringBuilder();
      foreach (Rule rule in SubRules)
        result.Append(rule.generateParser(helper, printer)).Append("\n");
      return result.ToString();
    }

    public override Rule[] getFirstSubRules()
    {
      var result = new List<Rule>();
      foreach (Rule rule in SubRules)
      {
        result.Add(rule);
        if (!rule.firstHasEpsilon())
          break;
      }
      return result.ToArray();
    }

    /// <summary>
    /// A role met twice in a sequence holds several children.
    /// </summary>
    public override Nonterminal.RoleInfo calcRoleInfo()
    {
      var result = new Nonterminal.RoleInfo();
      foreach (Rule rule in SubRules)
        result.JoinWithSeq(rule.calcRoleInfo());
      return result;
    }

    /// <summary>
    /// The last sub-rule ends the sequence, and so does each one before it while everything after
    /// it can be missing from the tree.
    /// </summary>
    public override void GetTrailingLeafRules(ICollection<Rule> collection)
    {
      for (int i = SubRules.Count - 1; i >= 0; i--)
      {
        SubRules[i].GetTrailingLeafRules(collection);
        if (!SubRules[i].psiFirstHasEpsilon())
          break;
      }
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitSequenceRule(this);
    }
  }
}
