/*
 * Generates a getter for one child role of a start nonterminal. It fills a Velocity context from
 * the return type, the role and the nonterminal, then expands the "Getter" template, or
 * "GetterPlural" when the return type's flag marks several children. Its grammar path is a single
 * element naming the start nonterminal and the role's constant.
 */
using NVelocity;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedGetter : GeneratedMethod
  {
    private readonly Role myChildRole;

    public GeneratedGetter(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType,
                           Role childRole)
      : base(startNonterminal, name, returnType, childRole.SourceLine)
    {
      myChildRole = childRole;
    }

    public override string generate(CodeWriter writer)
    {
      if (myReturnType == null)
      {
        // Generation stops with an exception instead of producing a getter without a type.
        throw new System.Exception("type == null for " + myName);
      }

      bool isMultiple = myReturnType.Item2;

      var context = new VelocityContext();
      context.Put("returntype", generateReturnType(myReturnType));
      context.Put("returntypeEnumerable", generateReturnTypeEnumerable(myReturnType));
      context.Put("elemreturntype", GenerateElemReturnType());
      context.Put("resultname", getReturnType().Item1.GetVariableName());
      context.Put("name", myName);
      context.Put("nameEnumerable", myName + ENUMERABLE_SUFFIX);
      context.Put("const", myChildRole.ConstantName);
      // "yes" only when the role carries the cached named parameter.
      context.Put("cached", myChildRole.getNamedParameter(Role.CACHED_PARAMETER) != null ? "yes" : "no");
      context.Put("cacheName", myChildRole.GetCacheName());
      // Getters become overrides when the start nonterminal is set to override them, and virtual
      // otherwise.
      context.Put("modifier", myStartNonterminal.OverrideGetters ? "override" : "virtual");

      string template = isMultiple ? "GetterPlural" : "Getter";

      return writer.ExpandTemplateToString(template, context);
    }

    public override bool isSemantic()
    {
      return myReturnType.Item1.IsSemantic();
    }

    public override Grammar.Path GrammarPath
    {
      get { return new Grammar.Path(new Grammar.PathElem(myStartNonterminal, myChildRole.ConstantName)); }
    }

    public override string generatePrototype(CodeWriter writer)
    {
      return writer.ExpandTemplateToString("GetterPrototype", GetContextForPrototype());
    }

    public override string generatePrototypeEnumerable(CodeWriter writer)
    {
      // Only plural getters get an enumerable prototype; the empty string tells GeneratedInterface
      // to emit an empty entry with no "new" prefix.
      if (!myReturnType.Item2) return "";
      return writer.ExpandTemplateToString("GetterPrototype", getContextForPrototypeEnumerable());
    }
  }
}
