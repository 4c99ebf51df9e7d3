using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  /// <summary>
  /// Represents a rule - value that can be bound to an identifier.
  /// </summary>
  public abstract class Rule : GrammarNode
  {
    /// <summary>
    /// Should the node be marked as is-token-node in the tree.
    /// </summary>
    private bool mySkipInTree;

    /// <summary>
    /// skipInTree property specified by the user explicitly.
    /// </summary>
    private bool myUserSkipInTree;

    /// <summary>
    /// Gets the list of child rules.
    /// </summary>
    /// <value>The subrules.</value>
    public List<Rule> SubRules { get; private set; }

    public Rule()
    {
      Owner = null;
      SubRules = new List<Rule>();
    }

    public Rule(Rule subRule)
    {
      Owner = null;
      setSubRule(subRule);
    }

    public Rule(Rule[] subRules)
    {
      Owner = null;
      setSubRules(subRules.ToList());
    }

    protected Rule myParentRule = null;

    protected bool myReentered = false;

    /// <summary>
    /// Inlines private nonterminals by immediately substituting their rules.
    /// </summary>
    /// <param name="parameterBinding">The parameter binding.</param>
    /// <param name="context">The expansion context.</param>
    /// <returns>An expanded rule.</returns>
    public virtual Rule expandPrivateNonterminals(ParameterBinding parameterBinding, Stack<NonterminalRule> context)
    {
      // A rule marked skip-in-tree expands to nothing, and callers drop null results from their
      // subrule lists.
      if (isSkipInTree())
        return null;


      // MemberwiseClone is shallow, so the clone still shares the old SubRules list until it is
      // replaced below; children are cloned one by one so the original tree is never mutated.
      Rule result = (Rule) MemberwiseClone();
      var subRules = new List<Rule>();
      foreach (Rule rule in SubRules)
      {
        Rule expanded = rule.expandPrivateNonterminals(parameterBinding, context);
        if (expanded != null)
        {
          // Each expanded child is re-parented to the clone, since the copied child still points
          // at the original parent.
          expanded.setParentRule(result);
          subRules.Add(expanded);
        }
      }
      result.SubRules = subRules;

      return result;
    }

    /// <summary>
    /// Applies simplifications to the subrules tree.
    /// </summary>
    public virtual void reduce()
    {
      var removables = new List<Rule>();
      // Iterates over a copy and removes afterwards, because removing from SubRules while
      // enumerating it would throw.
      foreach (var rule in SubRules.ToList())
      {
        if (rule.isSkipInTree())
          removables.Add(rule);
        else
          rule.reduce();
      }

      foreach (var toRemove in removables)
      {
        SubRules.Remove(toRemove);
      }
    }

    /// <summary>
    /// Gets the sub rule.
    /// </summary>
    /// <returns>Returns subrule or null if there's no subrules.</returns>
    public Rule GetSubRule()
    {
      // Only the first subrule is returned; rules with more children, such as a list with its
      // separator, expose the rest elsewhere.
      return !SubRules.Any() ? null : SubRules[0];
    }

    /// <summary>
    /// Sets the sub rules.
    /// </summary>
    /// <param name="rule">The rule.</param>
    private void setSubRule(Rule rule)
    {
      setSubRules(new List<Rule> {rule});
    }

    /// <summary>
    /// Sets the sub rules.
    /// </summary>
    /// <value>Subrules.</value>
    public void setSubRules(List<Rule> subRules)
    {
      // The list is taken as is, not copied, so later changes by the caller show up in this rule.
      SubRules = subRules;
      foreach (Rule rule in subRules)
        rule.setParentRule(this);
    }

    /// <summary>
    /// Adds the sub rule.
    /// </summary>
    /// <param name="rule">The rule.</param>
    public virtual void addSubRule(Rule rule)
    {
      SubRules.Add(rule);
      rule.setParentRule(this);
    }

    public virtual bool isSkipInTree()
    {
      return mySkipInTree;
    }

    /// <summary>
    /// Sets whether to node should be marked as non-nonterminal node in the tree.
    /// </summary>
    /// <param name="value"></param>
    public void setSkipInTree(bool value)
    {
      mySkipInTree = value;
      // Skip-in-tree propagates down the whole subtree, so one call hides every descendant from
      // the tree.
      for (int i = 0; i < SubRules.Count(); i++)
      {
        SubRules[i].setSkipInTree(value);
      }
    }

    /// <summary>
    /// Sets the user skip in tree.
    /// </summary>
    public void setUserSkipInTree()
    {
      // Remembers that the user asked for it, separately from skip flags set by propagation from a
      // parent.
      myUserSkipInTree = true;
      setSkipInTree(true);
    }

    public bool isUserSkipInTree()
    {
      return myUserSkipInTree;
    }

    /// <summary>
    /// Determines whether the first set of this rule contains epsilon.
    /// </summary>
    public abstract bool firstHasEpsilon();

    /// <summary>
    /// Gets the phantoms.
    /// </summary>
    public abstract string[] getPhantoms();

    /// <summary>
    /// Gets the first terminal occurences in this rule.
    /// </summary>
    /// <param name="result">The result.</param>
    public abstract void First(HashSet<TerminalOccurence> result);

    /// <summary>
    /// Returns the first terminal occurences of this rule.
    /// </summary>
    public HashSet<TerminalOccurence> getFirst()
    {
      var result = new HashSet<TerminalOccurence>();
      First(result);
      return result;
    }

    public abstract void firstK(int k, HashSet<KSeq> result);

    public abstract bool psiFirstHasEpsilon();

    protected string generateTreeAdd(CodeWriter printer)
    {
      return mySkipInTree
               ? ""
               : printer.ExpandTemplateToString("Rule.TreeAdd", null);
    }

    /// <summary>
    /// Collects the labels of the subrules.
    /// </summary>
    /// <param name="list">The list.</param>
    public virtual void labels(List<Label> list)
    {
      // Guards against cycles through nonterminals; the flag is per instance and is reset after
      // the walk, so it is not safe for concurrent walks.
      if (myReentered)
        return;

      myReentered = true;
      foreach (Rule rule in SubRules)
        rule.labels(list);
      myReentered = false;
    }

    /// <summary>
    /// Collects the roles of the subrules.
    /// </summary>
    /// <param name="list">The list.</param>
    public virtual void roles(List<Role> list)
    {
      if (myReentered)
        return;

      myReentered = true;
      foreach (Rule rule in SubRules)
        rule.roles(list);
      myReentered = false;
    }

    public override string ToString()
    {
      var buffer = new StringBuilder();
      print(buffer);
      return buffer.ToString();
    }

    /// <summary>
    /// Generates the label declaration if necessary.
    /// </summary>
    protected static string generateLabel(Label label, CodeWriter printer)
    {
      if (label == null)
        return "";

      var context = new VelocityContext();
      context.Put("label", label.getName());
      return printer.ExpandTemplateToString("Rule.Label", context);
    }

    public static string GeneratePsiLookahead(Grammar grammar, HashSet<Symbol> firstInPsi, CodeWriter printer, bool next)
    {
      // At or above the threshold a single bitset lookup is generated instead of a chain of
      // comparisons; for example with threshold 4, three symbols give three tests joined by "||".
      if (firstInPsi.Count >= grammar.Options.TokenBitsetThreshold)
      {
        string nodeSetName = grammar.GetNodeSet().GenerateElementSet(printer, firstInPsi);
        return "TokenBitsets." + nodeSetName + "[" + (next ? "next.NodeType" : "current.NodeType") + "]";
      }

      var result = new StringBuilder();
      bool first = true;
      foreach (Symbol symbol in firstInPsi)
      {
        if (!first)
          result.Append("\n||");
        result.Append(GeneratePsiLookahead(symbol, printer, next));
        first = false;
      }
      return result.ToString();
    }

    public static string GeneratePsiLookahead(Symbol symbol, CodeWriter printer, bool next)
    {
      var context = new VelocityContext();
      context.Put("type", symbol.GetQualifiedElementType());
      return next ? printer.ExpandTemplateToString("SetChild.PsiLookahead", context) : printer.ExpandTemplateToString("Rule.PsiLookahead", context);
    }

    public static string generatePsiAdvance(CodeWriter printer)
    {
      var context = new VelocityContext();
      context.Put("nullcheck", generatePsiLookaheadNullCheck(printer));
      return printer.ExpandTemplateToString("PsiAdvance", context);
    }

    public static string generatePsiLookaheadNullCheck(CodeWriter printer)
    {
      return printer.ExpandTemplateToString("PsiLookaheadNullCheck", null);
    }

    public HashSet<string> getSpecialChecks()
    {
      var result = new HashSet<string>();
      specialCheckings(result);
      return result;
    }

    protected virtual void specialCheckings(HashSet<string> result)
    {
      foreach (Rule rule in SubRules)
      {
        rule.specialCheckings(result);
      }
    }

    /// <summary>
    /// Gets the psi first.
    /// </summary>
    /// <returns></returns>
    public HashSet<Symbol> GetPsiFirst()
    {
      var result = new HashSet<Symbol>();
      PsiFirst(result);
      return result;
    }

    /// <summary>
    /// Gets the first symbols occurences and adds them in the result.
    /// </summary>
    /// <param name="result">Hash set of symbols.</param>
    public abstract void PsiFirst(HashSet<Symbol> result);

    /// <summary>
    /// Gets the first symbols occurences and adds them in the result.
    /// </summary>
    /// <param name="nt">Nonterminal.</param>
    /// <param name="result">Hash set of symbols.</param>
    public void PsiFirst(Nonterminal nt, HashSet<Symbol> result)
    {
      // Shares myReentered with labels and roles, so a call made during one of those walks on the
      // same instance returns nothing.
      if (myReentered) return; 
      // Private nonterminals are inlined into their rule's first set, interfaces contribute all
      // their extending leaves, and any other nonterminal adds itself.
      if (nt.IsPrivate || nt.IsInterface)
      {
        if (nt.IsPrivate)
        {
          myReentered = true;
          nt.Rule.PsiFirst(result);
          myReentered = false;
        }
        else
        {
          nt.GetAllExtendingLeaves(result);
        }
      } else
        result.Add(nt);
    }

    public abstract string generateCreateElementWithRole(CodeWriter printer, Role role, TraversalContext context);

    public abstract string generateGetChildRole(CodeWriter printer);

    public void replaceBy(Rule otherRule)
    {
      // A root rule has no parent, so it is replaced as the owner's rule; otherwise it is swapped
      // in place within the parent's list, keeping the index.
      if (myParentRule == null)
      {
        GetOwner().Rule = otherRule;
        otherRule.setParentRule(null);
      }
      else
      {
        int idx = myParentRule.SubRules.IndexOf(this);
        myParentRule.SubRules[idx] = otherRule;
        otherRule.setParentRule(myParentRule);
        // The replaced rule is detached from its parent; in the root case its own parent link is
        // left unchanged.
        myParentRule = null;
      }
    }

    public abstract void print(StringBuilder buffer);

    public abstract void updateTails(HashSet<NonterminalTail> nonterminalTails);

    /// <summary>
    /// Gets the first k-sequences of this rule.
    /// </summary>
    /// <param name="k">The k.</param>
    /// <returns></returns>
    public HashSet<KSeq> getFirstK(int k)
    {
      var result = new HashSet<KSeq>();
      firstK(k, result);
      return result;
    }

    public void printEx(StringBuilder buffer)
    {
      // The hash code prefix lets distinct instances with the same printed text be told apart.
      buffer.Append(GetHashCode() + " ");
      print(buffer);
    }

    /// <summary>
    /// Generates the error element for phantoms.
    /// </summary>
    /// <param name="errorMessage">The error message.</param>
    /// <param name="referencedNames">The referenced names.</param>
    /// <param name="printer">The printer.</param>
    /// <returns></returns>
    protected static string generateErrorElementForPhantoms(string errorMessage, string[] referencedNames, CodeWriter printer)
    {
      var context = new VelocityContext();
      // The message is wrapped in quotes without escaping, so a quote inside it ends up in the
      // generated code as is.
      string error = "\"" + errorMessage + "\"";
      context.Put("errmsg", error);
      context.Put("namelist", referencedNames);

      return printer.ExpandTemplateToString("Rule.ErrorElementForPhantoms", context);
    }

    /// <summary>
    /// Sets the rule's optionality.
    /// </summary>
    /// <param name="value">if set to <c>true</c> [is optional].</param>
    public virtual void setIsOptional(bool value)
    {
      for (int i = 0; i < SubRules.Count(); i++)
      {
        SubRules[i].setIsOptional(value);
      }
    }

    public Nonterminal GetOwner()
    {
      // An explicit owner wins; otherwise the owner is looked up through the parent chain, and the
      // result is null for a detached rule with no owner set.
      if (Owner != null)
        return Owner;
      if (myParentRule != null)
        return myParentRule.GetOwner();
      
      return null;
    }

    public Nonterminal Owner { protected get; set; }

    public abstract string generateParser(IGeneratorHelper helper, CodeWriter printer);

    public virtual void ValidatePsi(Diagnostics diagnostics)
    {
      foreach (var rule in SubRules)
        rule.ValidatePsi(diagnostics);
    }

    public virtual void validateParser(Diagnostics diagnostics)
    {
      foreach(var rule in SubRules)
        rule.validateParser(diagnostics);
    }

    /// <summary>
    /// Accepts the specified visitor.
    /// </summary>
    /// <param name="visitor">The visitor.</param>
    public virtual object accept(RuleVisitor visitor)
    {
      return visitor.VisitRule(this);
    }

    public Rule getParentRule()
    {
      return myParentRule;
    }

    public void setParentRule(Rule parentRule)
    {
      myParentRule = parentRule;
    }

    /// <summary>
    /// Determines whether this instance is multiple.
    /// 
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if this instance is multiple; otherwise, <c>false</c>.
    /// </returns>
    public virtual bool isMultiple()
    {
      // Only a MultiRule ancestor makes a rule multiple; the answer is taken from the nearest
      // ancestor that overrides this.
      if (myParentRule == null)
      {
        return false;
      }
      return myParentRule.isMultiple();
    }

    public abstract Rule[] getFirstSubRules();

    /// <summary>
    /// Returns the role info for this rule.
    /// </summary>
    /// <returns></returns>
    public virtual Nonterminal.RoleInfo calcRoleInfo()
    {
      var result = new Nonterminal.RoleInfo();
      foreach (Rule rule in SubRules)
      {
        result.JoinWith(rule.calcRoleInfo());
      }
      return result;
    }

    public override List<GrammarEdge> GetInEdges()
    {
      return new List<GrammarEdge>
          {
            new GrammarEdge(GetOwner(), this)
          };
    }

    public virtual void FindPathsToRoles(HashSet<List<Rule>> pathSet, ICollection<Role> roles)
    {
      foreach (Rule subRule in SubRules)
        subRule.FindPathsToRoles(pathSet, roles);
    }

    public virtual void GetTrailingLeafRules(ICollection<Rule> collection)
    {
      if (SubRules.Any())
      {
        Rule last = SubRules[SubRules.Count - 1];
        last.GetTrailingLeafRules(collection);
      }
    }

    public MultiRule getContainingMultiRule()
    {
      Rule parentRule;
      // Walks up from this rule itself, so a MultiRule returns itself.
      for (parentRule = this; parentRule != null && !(parentRule is MultiRule); parentRule = parentRule.getParentRule())
      { }
      return parentRule == null ? null : (MultiRule)parentRule;
    }
  }
}
