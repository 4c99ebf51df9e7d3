/*
 * Generates a setter named "Set" plus the name, passed through capitalizeMethodName, reusing the
 * getter's grammar path and source line. A path of several elements gives a complex setter: the
 * path is split at the start nonterminal, code climbs through the parent interfaces and descends
 * by getters, then calls the setter that the last nonterminal already has. A single-element path
 * makes MyRuleVisitor walk the start nonterminal's rule along the rule paths leading to the role
 * and its alternatives. Each visit returns code that advances over PSI children, and inside the
 * rule of interest the code creates the new child. Each kind of rule is expanded through its own
 * Velocity template.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedSetter : GeneratedWriteMethodBase
  {
    public GeneratedSetter(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType,
                           GeneratedMethod getter)
      : base(startNonterminal, TargetLanguage.capitalizeMethodName("Set" + name), returnType, getter.GrammarPath, getter.SourceLine)
    {
    }

    private class MyRuleVisitor : RuleVisitorBase
    {
      /// <summary>
      /// The final rule of each path; an or-rule containing all of them is where the new child is
      /// chosen.
      /// </summary>
      private readonly HashSet<Rule> myPathEnds = new HashSet<Rule>();

      public MyRuleVisitor(HashSet<List<Rule>> paths, GenerationContext context, GeneratedWriteMethodBase owner)
        : base(paths, context, owner)
      {
        foreach (var path in paths)
        {
          myPathEnds.Add(path[path.Count - 1]);
        }
      }

      public override object VisitRoledRule(RoledRule r)
      {
        // Once the visitor has passed the rule of interest, later rules contribute no code.
        if (isAfterRuleOfInterest()) return "";

        enterLeafRule(r);

        // The match flag is set when this rule ends a path, and the create flag when the visitor
        // is inside the rule of interest.
        string result = GeneratePsiAdvance(r.GetReferencedSymbol(), isEndOfPath(r), isInRuleOfInterest(), myContext);

        leaveLeafRule(r);

        return result;
      }

      public override object VisitOrRule(OrRule r)
      {
        if (isAfterRuleOfInterest()) return "";

        var subRulesList = r.SubRules;
        // The or-rule becomes the rule of interest only if it contains every path end and all its
        // alternatives are roled rules. For example, paths ending at A and B in "A | B | C"
        // qualify, but not if any alternative is a sequence.
        bool isEndOfPaths = myPathEnds.All(subRulesList.Contains) && IsSimpleOrRule(r);

        if (isEndOfPaths)
        {
          enterRuleOfInterest();
        }

        var actionsList = new List<string>();
        Rule singular = null;
        var isFirst = true;
        for (int i = 0; i < subRulesList.Count; i++)
        {
          Rule rule = subRulesList[i];

          if (IsOnPath(rule))
          {
            // The first alternative that lies on a path becomes the candidate for creating the
            // child.
            if (singular == null)
            {
              singular = rule;
            }
          }

          StringBuilder ruleCode = new StringBuilder();
          HashSet<Symbol> psiFirst = rule.GetPsiFirst();
          string lookahead = Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true);
          // Alternatives with an empty PSI lookahead get no branch. The rest become an if / else
          // if chain, and only the first branch lacks "else".
          if (!string.IsNullOrEmpty(lookahead))
          {
            if (!isFirst)
            {
              ruleCode.Append(" else ");
            }
            ruleCode.Append("if (");

            ruleCode.Append(lookahead);

            ruleCode.Append(") {\n");
            ruleCode.Append(rule.accept(this) + "\n");
            ruleCode.Append("}\n");
            actionsList.Add(ruleCode.ToString());
            isFirst = false;
          }
        }

        var contextOrRule = new VelocityContext();
        contextOrRule.Put("actionlist", actionsList);
        contextOrRule.Put("create", isInRuleOfInterest() ? "yes" : "");

        if (singular != null)
        {
          var psiFirstOfSingular = singular.GetPsiFirst();
          // Creation details are supplied only when the chosen alternative starts with exactly one
          // PSI symbol. In that case the alternative is visited again for its subrule text.
          var singularFlag = psiFirstOfSingular.Count() == 1;
          contextOrRule.Put("singular", singularFlag ? "yes" : "");
          if (singularFlag)
          {
            contextOrRule.Put("subrule", singular.accept(this));
            contextOrRule.Put("eltype", psiFirstOfSingular.First().GetQualifiedElementType());
          }
        }

        if (isEndOfPaths)
        {
          // Paired with the enter above, so the rule-of-interest state does not leak to rules
          // after this one.
          leaveRuleOfInterest();
        }

        return myContext.getCodeWriter().ExpandTemplateToString("OrRule.SetChild", contextOrRule);
      }

      public override object VisitQuestionRule(QuestionRule r)
      {
        if (isAfterRuleOfInterest()) return "";

        var psiFirst = r.GetSubRule().GetPsiFirst();
        var isSingular = psiFirst.Count() == 1;

        var context = new VelocityContext();
        context.Put("lookahead",
                    Rule.GeneratePsiLookahead(myOwner.myStartNonterminal.Grammar, psiFirst, myContext.getCodeWriter(), true));

        // An optional rule on a path is where the child is created, so its sub-rule is visited
        // inside the rule of interest.
        if (IsOnPath(r)) // if we create here
        {
          context.Put("create", "yes");
          enterRuleOfInterest();

          context.Put("subrule", r.GetSubRule().accept(this));

          leaveRuleOfInterest();
          context.Put("singular", isSingular ? "yes" : "");
          // The element type is known only when the sub-rule starts with exactly one PSI symbol.
          if (psiFirst.Count == 1)
          {
            context.Put("eltype", psiFirst.First().GetQualifiedElementType());
          }
        }
        else
        {
          context.Put("subrule", r.GetSubRule().accept(this));
        }

        return myContext.getCodeWriter().ExpandTemplateToString("QuestionRule.SetChild", context);
      }
    }

    private static string GeneratePsiAdvance(Symbol symbol, bool match, bool create, GenerationContext context)
    {
      var symbols = new HashSet<Symbol>();
      if (symbol is Nonterminal)
      {
        ((Nonterminal) symbol).GetAllExtendingLeaves(symbols);
      }
      else
      {
        symbols.Add(symbol);
      }

      // The per-call keys are set on a clone of the common context.
      var pseudoContext = (VelocityContext) context.getCommonContext().Clone();
      pseudoContext.Put("create", create ? "yes" : "");
      pseudoContext.Put("match", match ? "yes" : "");
      pseudoContext.Put("eltype", symbol.GetQualifiedElementType());
      // Creation is ruled out only for nonterminals that are interfaces.
      pseudoContext.Put("cancreate", !(symbol is Nonterminal) || !((Nonterminal) symbol).IsInterface);
      pseudoContext.Put("lookahead",
                        Rule.GeneratePsiLookahead(symbol.Grammar, symbols, context.getCodeWriter(),
                                                  true));
      return context.getCodeWriter().ExpandTemplateToString("SetChild.PsiAdvance", pseudoContext);
    }

    private static bool IsSimpleOrRule(OrRule r)
    {
      var subRules = r.SubRules;
      // An or-rule with no alternatives counts as simple.
      for (int i = 0; i < subRules.Count(); i++)
      {
        Rule subRule = subRules[i];

        if (!(subRule is RoledRule))
        {
          return false;
        }
      }

      return true;
    }

    public override string generate(CodeWriter writer)
    {
      VelocityContext context = GetContextForPrototype();

      // A path of several elements means the child lives below an intermediate nonterminal, so a
      // complex setter is generated.
      if (GrammarPath.PathElements.Count > 1)
      {
        Tuple<Grammar.Path, Grammar.Path> split = GrammarPath.Split(myStartNonterminal);
        Grammar.PathElem[] pathForSetters = split.Item1.GetPathAsArray();
        Grammar.PathElem[] pathForGetters = split.Item2.GetPathAsArray();

        var stepsUp = new List<string>();
        for (int i = 0; i < pathForSetters.Length; i++)
        {
          stepsUp.Add(pathForSetters[i].Nonterminal.GetFqSourcePsiInterfaceName());
        }

        var stepsDown = new List<string>();
        // One step-down per adjacent pair, leading from element i through its role to the
        // interface of element i+1. A getter-side path of 3 elements gives 2 steps.
        for (int i = 0; i < pathForGetters.Length - 1; i++)
        {
          var pseudoContext = new VelocityContext();
          pseudoContext.Put("type", pathForGetters[i].Nonterminal.GetPsiStubName());
          pseudoContext.Put("role", pathForGetters[i].ChildRole);
          pseudoContext.Put("childtype", pathForGetters[i + 1].Nonterminal.GetFqSourcePsiInterfaceName());
          stepsDown.Add(writer.ExpandTemplateToString("Setter.Complex.StepDown", pseudoContext));
        }
        Grammar.PathElem last = pathForGetters[pathForGetters.Length - 1];
        GeneratedMethod generatedSetter = last.Nonterminal.GetGenerationInfo().GetSetterByConstantName(last.ChildRole);
        if (generatedSetter == null)
        {
          // A missing setter is reported, but the template is still expanded, without the
          // lasttype, setter and paramtype keys.
          myStartNonterminal.Grammar.GetDiagnostics().addError(SourceLine, "Cannot find Set method in the nonterminal \"" + last.Nonterminal.Name + "\" for child role:\"" + last.ChildRole + "\"");
        }
        else
        {

          context.Put("lasttype", last.Nonterminal.GetPsiStubName());
          context.Put("setter", generatedSetter.getName());
          context.Put("paramtype", generatedSetter.getReturnType().Item1.GetGeneratedText());
        }
        context.Put("stepsUp", stepsUp);
        context.Put("stepsDown", stepsDown);

        return writer.ExpandTemplateToString("Setter.Complex", context);
      }
      else
      {
        var paths = new HashSet<List<Rule>>();

        List<Role> rolesList = myStartNonterminal.GetRolesByConstantName(GrammarPath.LastElement.ChildRole);
        var rolesOfInterest = new HashSet<Role>(rolesList);
        for (int i = 0; i < rolesList.Count; i++)
        {
          Role role = rolesList[i];
          // When a role sits in an or-rule, all roled alternatives of that or-rule also become
          // roles of interest. For example, X in "X | Y" adds Y, so the setter can replace either
          // alternative.
          Rule parentRule = role.Rule.getParentRule();
          if (!(parentRule is OrRule))
            continue;

          var parentRuleSubrules = parentRule.SubRules;
          for (int j = 0; j < parentRuleSubrules.Count; j++)
          {
            var rr = parentRuleSubrules[j] as RoledRule;
            if (rr != null)
              rolesOfInterest.Add(rr.Role);
            else
            {
              // Non-roled alternatives are only warned about and are left out of the roles of
              // interest.
              myStartNonterminal.Grammar.GetDiagnostics().addWarning(parentRule, "Generation of setters for complex alternatives is not fully supported yet");
            }
          }
        }

        // Fills paths with the rule paths from the start rule to every role of interest; the
        // visitor relies on them.
        myStartNonterminal.Rule.FindPathsToRoles(paths, rolesOfInterest);

        var visitor = new MyRuleVisitor(paths, new GenerationContext(writer, context), this);
        context.Put("rule", myStartNonterminal.Rule.accept(visitor));

        return writer.ExpandTemplateToString("Setter", context);
      }
    }

    public override bool isSemantic()
    {
      return true;
    }
  }
}
