/*
 * Generates a navigation method that leads from a child back to its parent. Its name is "getBy"
 * plus the getter name, passed through TargetLanguage.capitalizeMethodName, and its grammar path
 * is the inverse of the given path. The start nonterminal comes from the role at the end of the
 * given path. The method is rendered from the "NavigationMethod" template, with the parameter type
 * supplied by the caller.
 */
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedNavigationMethod : GeneratedMethod
  {
    private readonly Grammar.Path myGrammarPath;
    private readonly bool myIsSemantic;
    private readonly INamedValueType myParameterType;

    public GeneratedNavigationMethod(string getterName, Grammar.Path path, INamedValueType paramType, bool isSemantic)
    {
      Nonterminal lastNonterminal = path.LastElement.Nonterminal;
      Role lastChildRole = lastNonterminal.GetRoleByConstantName(path.LastElement.ChildRole);
      // If no role with that constant name exists, the start nonterminal is left unassigned.
      if (lastChildRole != null)
      {
        myStartNonterminal = lastChildRole.getNonterminal();
      }

      myName = GetNavigationMethodNameByGetterName(getterName);

      // The path is stored inverted, so it runs from the child back towards the parent.
      myGrammarPath = path.Invert();

      myParameterType = paramType;

      myReturnType = CalcReturnType(null);

      myIsSemantic = isSemantic;
    }

    public static string GetNavigationMethodNameByGetterName(string getterName)
    {
      return TargetLanguage.capitalizeMethodName("getBy" + getterName);
    }

    public override string generate(CodeWriter writer)
    {
      // The return type is computed again before rendering, and the stored value is what the
      // template reads.
      CalcReturnType(null);

      var context = new VelocityContext();
      context.Put("name", getName());
      context.Put("returntype", generateReturnTypeForNavigator(myReturnType));
      context.Put("paramtype", myParameterType.GetGeneratedText());
      context.Put("body", generateGetterBody(writer, false));
      context.Put("ismultiple", isMultiple() ? "yes" : "no");
      if (isMultiple())
      {
        // The element type is supplied only for multiple results.
        context.Put("elementreturntype", myReturnType.Item1.GetGeneratedText());
      }

      return writer.ExpandTemplateToString("NavigationMethod", context);
    }


    public override bool isSemantic()
    {
      return myIsSemantic;
    }

    protected override bool unifies(GeneratedMethod method)
    {
      // Two navigation methods unify only when their parameter types are equal; no other kind of
      // method unifies with this one.
      return method is GeneratedNavigationMethod &&
             myParameterType.Equals(((GeneratedNavigationMethod) method).myParameterType);
    }

    public INamedValueType getParameterType()
    {
      return myParameterType;
    }

    public override Grammar.Path GrammarPath
    {
      get { return myGrammarPath; }
    }
  }
}
