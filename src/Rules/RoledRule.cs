/*
 * Ties a rule to an optional Role, links that role back to the rule and acts as its child parser
 * generator. With a role, parser generation goes through Role.generateParserForChild; without one
 * it calls the abstract generateParser(false, ...) overload directly. Role collection, role info,
 * validation and role-path search all treat a null Role as contributing nothing.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.MelbeTra.PsiGen.Data;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public abstract class RoledRule : Rule, Role.ChildParserGenerator
  {
    /// <summary>
    /// The property set by this rule.
    /// </summary>
    public Role Role { get; private set; }

    protected RoledRule(Role role)
    {
      Role = role;
      if (role != null)
        role.Rule = this;
    }

    public override Rule expandPrivateNonterminals(ParameterBinding parameterBinding, Stack<NonterminalRule> context)
    {
      if (isSkipInTree())
        return null;

      var result = (RoledRule)base.expandPrivateNonterminals(parameterBinding, context);
      if (Role != null)
      {
        // Each expanded copy gets its own Role built with the parameter binding and pointing back
        // at the copy, because MemberwiseClone alone would leave both rules sharing the original
        // Role.
        result.Role = new Role(Role, parameterBinding);
        result.Role.Rule = result;
      }

      return result;
    }

    public override void roles(List<Role> list)
    {
      if (Role != null)
      {
        // Unlike Rule.roles, this does not descend into subrules.
        list.Add(Role);
      }
    }

    public override string generateParser(IGeneratorHelper helper, CodeWriter printer)
    {
      if (Role == null)
        return generateParser(false, helper, printer);
      
      return Role.generateParserForChild(this, helper, printer);
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitRoledRule(this);
    }

    public override void validateParser(Diagnostics diagnostics)
    {
      base.validateParser(diagnostics);
      if (Role != null)
        Role.validate(diagnostics);
    }

    public override Nonterminal.RoleInfo calcRoleInfo()
    {
      if (Role != null)
        return new Nonterminal.RoleInfo(Role.getSymbol(), new Role(Role));

      return new Nonterminal.RoleInfo();
    }

    protected bool CheckRole(Role role)
    {
      if (role == null || Role == null)
        return false;

      // Compares against new Role(Role), the same form that calcRoleInfo returns; a null on either
      // side gives false.
      return role.Equals(new Role(Role));
    }

    public override void FindPathsToRoles(HashSet<List<Rule>> pathSet, ICollection<Role> roles)
    {
      if (Role != null)
      {
        if (roles.Contains(Role))
        {
          var path = new List<Rule>();
          // Walks up through the parent rules, inserting each at the front, so the path runs from
          // the topmost rule down to this one; a parent S under root R gives [R, S, this].
          for (Rule rule = this; rule != null; rule = rule.getParentRule())
            path.Insert(0, rule);
          pathSet.Add(path);
        }
      }

      base.FindPathsToRoles(pathSet, roles);
    }

    public abstract string generateParser(bool isEssential, IGeneratorHelper helper, CodeWriter printer);

    public abstract string getErrorMessage();

    public abstract bool canFail();

    public override void GetTrailingLeafRules(ICollection<Rule> collection)
    {
      // Unlike Rule, which descends into its last subrule, a roled rule reports itself and stops.
      collection.Add(this);
    }

    public abstract void SetReturnTypeForRole();

    public abstract Symbol GetReferencedSymbol();
  }
}
