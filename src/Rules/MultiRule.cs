/*
 * Serves as the base for rules whose single subrule may match more than once. roles flags every
 * role found under GetSubRule as an array before adding it. isMultiple answers true, so any
 * descendant that asks through the parent walk in Rule.isMultiple sees the repetition.
 * generateLabelsNullification turns the subrule's labels into null-assignment statements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Rules
{
  public abstract class MultiRule : Rule
  {
    public MultiRule(Rule subRule)
      :base(subRule)
    {
    }

    /// <summary>
    ///  Collects the roles of the subrule and marks them as arrays.
    /// </summary>
    /// <param name="list">The list to fill.</param>
    public override void roles(List<Role> list)
    {
      // Roles are collected into a fresh list so that only the subrule's roles get flagged, not
      // ones already in list.
      var subRoles = new List<Role>();
      GetSubRule().roles(subRoles);

      for (int i = 0; i < subRoles.Count; i++)
      {
        Role currentProperty = subRoles[i];
        currentProperty.setArray(true);
      }
      foreach (Role prop in subRoles)
        list.Add(prop);
    }

    protected string generateLabelsNullification(IGeneratorHelper helper, CodeWriter printer)
    {
      var labels = new List<Label>();
      var result = new StringBuilder();
      GetSubRule().labels(labels);
      for (int i = 0; i < labels.Count; i++)
      {
        Label label = labels[i];
        // For example, labels x and y give "x = null;\ny = null;\n".
        result.Append(label.getName() + " = null;\n");
      }
      return result.ToString();
    }

    public override bool isMultiple()
    {
      return true;
    }

    public override object accept(RuleVisitor visitor)
    {
      return visitor.VisitMultiRule(this);
    }
  }
}
