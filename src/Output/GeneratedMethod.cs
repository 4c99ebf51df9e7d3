/*
 * Base for methods that are emitted into generated PSI classes. Each method holds a start
 * nonterminal, a name, and a return type given as a pair: the element type, and a flag that is
 * true when the result is a collection. CalcReturnType derives that pair from GrammarPath, which
 * is split at the start nonterminal. generateGetterBody turns the same split into Velocity
 * template contexts, and TopDownPathExpander nests one step-down snippet for each path element.
 * The static FindCommonMethods and unifyReturnType helpers intersect the method sets of several
 * classes and widen return types to a common type on shallow copies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.MelbeTra.PsiGen.Generator;
using static JetBrains.MelbeTra.PsiGen.Grammar;
using JetBrains.MelbeTra.PsiGen.Util;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Output {
  public abstract class GeneratedMethod {
    protected GeneratedClass myEnclosingClass;
    protected string myName;
    /// <summary>
    /// Item1 is the element type; Item2 is true when the method returns a collection of such
    /// elements.
    /// </summary>
    protected Tuple<INamedValueType, bool> myReturnType;
    public Nonterminal myStartNonterminal;

    /// <summary>
    /// Line in the grammar source used when reporting diagnostics; the shorter constructor sets it
    /// to -1.
    /// </summary>
    public int SourceLine { get; set; }

    /// <summary>
    /// Appended to the method name for the enumerable variant of the prototype.
    /// </summary>
    public static string ENUMERABLE_SUFFIX = "Enumerable";

    public GeneratedMethod(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType) : this(startNonterminal, name, returnType, -1) {
    }

    public GeneratedMethod(Nonterminal startNonterminal, string name, Tuple<INamedValueType, bool> returnType, int sourceLine) {
      myStartNonterminal = startNonterminal;
      myName = name;
      myReturnType = returnType;
      this.SourceLine = sourceLine;
    }

    public GeneratedMethod() {}

    /// <summary>
    /// Keeps only the keys for which both sets yield a non-null method. Each result is a copy of
    /// the first set's method, with its return type widened to the common type of both methods.
    /// </summary>
    public static Dictionary<string, GeneratedMethod> FindCommonMethods(Dictionary<string, GeneratedMethod> firstMethodSet, Dictionary<string, GeneratedMethod> secondMethodSet) {
      Dictionary<string, GeneratedMethod> result = new Dictionary<string, GeneratedMethod>();
      foreach(KeyValuePair<string, GeneratedMethod> currentOfFirst in firstMethodSet) {
        GeneratedMethod currentOfSecond = secondMethodSet.TryGetValue(currentOfFirst.Key);
        if (currentOfFirst.Value != null && currentOfSecond != null) {
          result.Add(currentOfFirst.Key, currentOfFirst.Value.unifyReturnType(currentOfSecond.getReturnType()));
        }
      }
      return result;
    }

    /// <summary>
    /// Works in two passes. The first intersects the key sets of all dictionaries, starting from
    /// the first one. The second unifies the methods under each remaining name across all sets, and
    /// drops the name when unification fails. Example: sets {A,B} and {B,C} leave only B, and its
    /// return type becomes the common type of both B methods. An empty list gives an empty result.
    /// </summary>
    public static Dictionary<string, GeneratedMethod> FindCommonMethods(List<Dictionary<string, GeneratedMethod>> methodSet) {
      Dictionary<string, GeneratedMethod> result = new Dictionary<string, GeneratedMethod>();
      if (!methodSet.Any()) return result;
      result.AddRange(methodSet[0]);
      for (int i = 1; i < methodSet.Count; i++) {
        // ToList takes a snapshot, so removing keys does not change the dictionary while it is
        // being enumerated.
        foreach (KeyValuePair<string, GeneratedMethod> element in result.ToList()) {
          if (!methodSet[i].ContainsKey(element.Key)) result.Remove(element.Key);
        }
      }

      foreach(string key in result.Keys.ToList()) {
        List<GeneratedMethod> methodsOfInterest = new List<GeneratedMethod>();
        for (int i = 0; i < methodSet.Count; i++) {
          GeneratedMethod methodOfInterest = methodSet[i].TryGetValue(key);
          if (methodOfInterest != null) methodsOfInterest.Add(methodOfInterest);
        }
        GeneratedMethod unified = GeneratedMethod.unifyReturnType(methodsOfInterest);
        if (unified != null) {
          result[key] = unified;
        } else {
          result.Remove(key);
        }
      }
      return result;
    }


    

    public abstract string generate(CodeWriter writer);

    public virtual void setEnclosingClass(GeneratedClass enclosingClass) {
      myEnclosingClass = enclosingClass;
    }

    public virtual string getName() {
      return myName;
    }

    public virtual Tuple<INamedValueType, bool> getReturnType() {
      return myReturnType;
    }

    /// <summary>
    /// Returns if this method is part of a sequence.
    /// </summary>
    /// <returns></returns>
    public virtual bool isMultiple() {
      // Item2 of the return type tuple is the multiple flag.
      return getReturnType().Item2;
    }

    public virtual void setReturnType(Tuple<INamedValueType, bool> type) {
      myReturnType = type;
    }

    /// <summary>
    /// Make this method method be of a return type which is the unification of this method's return type and the other method's return type.
    /// E.g., if the return type of each method is Expression, the result is a method whose return type is Expression, if there is an Expression|Statement,
    /// the result is a method whose return type is Node.
    /// </summary>
    /// <param name="otherReturnType"></param>
    /// <returns></returns>
    public GeneratedMethod unifyReturnType(Tuple<INamedValueType, bool> otherReturnType) {
      GeneratedMethod result;
      try {
        // MemberwiseClone makes a shallow copy, so only the copy gets the widened return type; the
        // name and start nonterminal are shared.
        result = (GeneratedMethod)MemberwiseClone();
      } catch (System.Exception) {
        return null;
      }
      result.myReturnType = Nonterminal.FindCommonType(result.getReturnType(), otherReturnType);
      return result;
    }

    /// <summary>
    /// Two methods may be unified only when they have the same name.
    /// </summary>
    protected virtual bool unifies(GeneratedMethod method) {
      return myName.Equals(method.myName);
    }

    /// <summary>
    /// Returns null for an empty list or when any pair fails unifies. Otherwise it returns a
    /// shallow copy of the first method, with a return type that is the common type of all the
    /// methods' return types.
    /// </summary>
    public static GeneratedMethod unifyReturnType(List<GeneratedMethod> methods) {
      if (methods.Count == 0) {
        return null;
      }
      GeneratedMethod result;
      try {
        result = (GeneratedMethod)methods[0].MemberwiseClone();
      } catch (System.Exception) {
        return null;
      }

      // Checks every pair, calling unifies on the later method with the earlier one as the
      // argument.
      for (int i = 0; i < methods.Count(); i++) {
        GeneratedMethod current = methods[i];
        for (int j = i+1; j < methods.Count(); j++) {
          GeneratedMethod other = methods[j];
          if (!other.unifies(current)) {
            return null;
          }
        }
      }

      List<Tuple<INamedValueType, bool>> returnTypes = new List<Tuple<INamedValueType, bool>>();
      for (int i = 0; i < methods.Count(); i++) {
        GeneratedMethod current = methods[i];
        returnTypes.Add(current.getReturnType());
      }

      result.myReturnType = Nonterminal.FindCommonType(returnTypes);
      return result;
    }

    /// <summary>
    /// Fills the type and name variables of a prototype template; the enumerable variant below uses
    /// the enumerable type text and the suffixed name.
    /// </summary>
    protected VelocityContext GetContextForPrototype() {
      VelocityContext context = new VelocityContext();
      context.Put("type", generateReturnType(myReturnType));
      context.Put("name", getName());

      return context;
    }

    protected VelocityContext getContextForPrototypeEnumerable()
    {
      VelocityContext context = new VelocityContext();
      context.Put("type", generateReturnTypeEnumerable(myReturnType));
      context.Put("name", getName()+ENUMERABLE_SUFFIX);

      return context;
    }

    protected string GenerateElemReturnType() {
      return myReturnType.Item1.GetGeneratedText();
    }

    /// <summary>
    /// Example: an element type with the multiple flag becomes TreeNodeCollection of its generated
    /// name; without the flag, the bare generated name is returned.
    /// </summary>
    public static string generateReturnType(Tuple<INamedValueType, bool> returnType) {
      if (returnType.Item2) {
        return string.Format("JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<{0}>", returnType.Item1.GetGeneratedText());
      } else {
        return returnType.Item1.GetGeneratedText();
      }
    }

    public static string generateReturnTypeEnumerable(Tuple<INamedValueType, bool> returnType)
    {
      if (returnType.Item2)
      {
        return string.Format("JetBrains.MelbeTra.Psi.Tree.TreeNodeEnumerable<{0}>", returnType.Item1.GetGeneratedText());
      }
      else
      {
        return returnType.Item1.GetGeneratedText();
      }
    }

    /// <summary>
    /// Produces the same text as generateReturnType.
    /// </summary>
    public static string generateReturnTypeForNavigator(Tuple<INamedValueType, bool> returnType) {
      if (returnType.Item2) {
        return string.Format("JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<{0}>", returnType.Item1.GetGeneratedText());
      } else {
        return returnType.Item1.GetGeneratedText();
      }
    }

    public virtual string generatePrototype(CodeWriter writer) {
      return generateReturnType(myReturnType) + " " + myName;
    }

    /// <summary>
    /// The base form yields no enumerable prototype.
    /// </summary>
    public virtual string generatePrototypeEnumerable(CodeWriter writer){
      return "";
    }

    /// <summary>
    /// Example: a multiple method named Items gives Item. A single method, or a name without a
    /// trailing s, is returned unchanged.
    /// </summary>
    public string getSingularName() {
      string name = getName();
      return (isMultiple()) && (name.EndsWith("s")) ? name.Substring(0, name.Length - 1) : name;
    }

    public bool isInternal() {
      return myName.EndsWith("Internal");
    }

    public abstract bool isSemantic();

    public virtual void CalcReturnType() {
      myReturnType = CalcReturnType(null);
    }

    /// <summary>
    /// Takes the second part of GrammarPath split at the start nonterminal. If that part has
    /// elements, the result is multiple when any element's role is an array, and the type is the
    /// unification of all roles matching the last element's child role. If that part is empty, the
    /// type is the last nonterminal's representing nonterminal, single valued. A semantic method
    /// then maps the type to its semantic form, and a non-null custom type replaces it but keeps
    /// the multiple flag.
    /// </summary>
    protected Tuple<INamedValueType, bool> CalcReturnType(INamedValueType customReturnType) {
      PathElem leaveElement = GrammarPath.LastElement;
      Nonterminal lastNonterminal = leaveElement.Nonterminal;
      Path xup = GrammarPath.Split(myStartNonterminal).Item2;
      INamedValueType resultType = null;
      bool resultMultiple = false;
      if (xup.PathElements.Any()) {
        foreach (PathElem pathElementOfInterest in xup.PathElements) {
          Nonterminal nonterminalOfInterest = pathElementOfInterest.Nonterminal;
          List<Role> rolesOfInterest = nonterminalOfInterest.GetRolesByConstantName(pathElementOfInterest.ChildRole);
          // The inner break stops at the first array role, and the outer check then stops
          // scanning, because one array step already makes the result multiple.
          foreach(Role roleOfInterest in rolesOfInterest) {
            if (nonterminalOfInterest.IsRoleArray(roleOfInterest)) {
              resultMultiple = true;
              break;
            }
          }
          if (resultMultiple) {
            break;
          }
        }

        List<Role> roles = lastNonterminal.GetRolesByConstantName(leaveElement.ChildRole);
        // No matching role only reports an error. resultType then stays null, and the semantic
        // conversion below is skipped.
        if (!roles.Any()) {
          lastNonterminal.Grammar.GetDiagnostics().addError(SourceLine, string.Format("Nonterminal {0} does not have children with role {1}", lastNonterminal.Name, leaveElement.ChildRole));
        }
        // Roles that share the constant name are widened one at a time. Example: roles typed
        // Expression and Statement give the type of their common super nonterminal.
        foreach (Role role in roles) {
          if (resultType == null) {
            resultType = role.getType();
          } else {
            resultType = resultType.UnifyType(role.getType());
          }
        }
      } else {
        resultType = NonterminalNamedValueType.createTypeForSymbol(lastNonterminal.GetRepresentingNonterminal(), null);
      }

      // Skipped when resultType is null, so a missing role leaves a null element type unless a
      // custom type is given.
      if (isSemantic() && resultType != null) {
        resultType = resultType.GetSemanticType();
      }

      if (customReturnType != null) {
        resultType = customReturnType;
      }
      return new Tuple<INamedValueType, bool>(resultType, resultMultiple);
    }

    /// <summary>
    /// Builds the getter from the GetterBody template. Each element of the first part of the split
    /// path becomes a CheckedStepUp snippet. For a collection getter, the second part becomes a
    /// nested step-down expression; for an enumerable getter, it becomes a comma-separated list of
    /// stub type and role names.
    /// </summary>
    protected string generateGetterBody(CodeWriter writer, bool enumerable) {
      Tuple<Path, Path> pathes = GrammarPath.Split(myStartNonterminal);
      Path xdown = pathes.Item1;
      Path xup = pathes.Item2;
      VelocityContext context = new VelocityContext();
      context.Put("returntype", GenerateElemReturnType());

      List<string> stepUpSnippets = new List<string>();
      List<string> stepDownSnippets = new List<string>();

      if (xdown.PathElements.Any()) {
        foreach (PathElem pathElement in xdown.PathElements) {
          VelocityContext stepUpContext = new VelocityContext();
          Nonterminal currentNonterminal = pathElement.Nonterminal.GetRepresentingNonterminal();

          stepUpContext.Put("collectionType", enumerable ? "Enumerable": "Collection");
          stepUpContext.Put("role", pathElement.ChildRole);
          stepUpContext.Put("type", currentNonterminal.GetFqPsiStubName());
          stepUpContext.Put("returntype", GenerateElemReturnType());
          stepUpContext.Put("multiple", (getReturnType().Item2) ? "yes" : "");
          stepUpSnippets.Add(writer.ExpandTemplateToString("AdvancedGetter.CheckedStepUp", stepUpContext));
        }
      } else {
        stepUpSnippets = new List<string>();
      }

      //generate top-down path
      bool optimized = true;
      // The path counts as optimized only when no role before the last element is an array; the
      // last element itself is not checked.
      if (xup.PathElements.Any() && !enumerable) {
        PathElem[] toptodown = xup.GetPathAsArray();
        for(int i = 0; i < toptodown.Length - 1; i++) {
          PathElem currentElement = toptodown[i];
          Role currentRole = currentElement.Nonterminal.GetRoleByConstantName(currentElement.ChildRole);
          if (currentRole.isArray()) {
            optimized = false;
            break;
          }
        }
        context.Put("stepDown", new TopDownPathExpander(0, this, optimized, enumerable, toptodown, writer).expand());
      }
      else if (enumerable)
      {
        // With an empty second part, roles becomes an empty string. Example: elements (A, Child)
        // and (B, Item) give the fully qualified stub names of A and B, each followed by .Child
        // and .Item, joined by a comma.
        StringBuilder roles = new StringBuilder();
        PathElem[] toptodown = xup.GetPathAsArray();
        for(int i = 0; i < toptodown.Length; i++) {
          PathElem currentElement = toptodown[i];
          if (i != 0) {
            roles.Append(", ");
          }
          roles.Append(currentElement.Nonterminal.GetRepresentingNonterminal().GetFqPsiStubName());
          roles.Append(".");
          roles.Append(currentElement.ChildRole);
        }
        context.Put("roles", roles.ToString());
      }

      context.Put("resultname", NamedValueTypeUtil.GetVariableName(getReturnType().Item1));
      context.Put("collectionType", enumerable ? "Enumerable": "Collection");
      context.Put("optimized", optimized ? "yes" :"");
      context.Put("stepUpList", stepUpSnippets);
      context.Put("stepDownList", stepDownSnippets);
      // onlyUp is set when the second part of the path is empty.
      context.Put("onlyUp", (!xup.PathElements.Any()) ? "yes" : "");
      context.Put("multiple", (getReturnType().Item2) ? "yes" : "");
      return writer.ExpandTemplateToString("GetterBody", context);
    }

    /// <summary>
    /// Each instance expands one path element and embeds the expansion of the next element as
    /// nextstep. The recursion therefore runs once per element, plus one last call, with the index
    /// equal to the length, that renders StepDownFinal.
    /// </summary>
    class TopDownPathExpander {
      private readonly bool myEnumerable;
      private readonly bool myOptimized;
      protected readonly GeneratedMethod myOwner;
      private readonly int myPathEntry;
      private readonly PathElem[] myTopDownPathAsArray;
      private readonly CodeWriter myWriter;

      public TopDownPathExpander(int i, GeneratedMethod owner, bool optimized, bool enumerable, PathElem[] topDownPathAsArray, CodeWriter writer) {
        myPathEntry = i;
        myOwner = owner;
        myOptimized = optimized;
        myEnumerable = enumerable;
        myTopDownPathAsArray = topDownPathAsArray;
        myWriter = writer;
      }

      public string expand() {
        VelocityContext context = new VelocityContext();

        context.Put("currInd", myPathEntry);
        // Example: at index 2, currInd is 2 and prevInd is 1; at index 0, prevInd is empty.
        context.Put("prevInd", myPathEntry == 0 ? "" : (myPathEntry - 1).ToString());
        context.Put("returntype", myOwner.GenerateElemReturnType());
        context.Put("optimized", myOptimized ? "yes" : "");
        context.Put("collectionType", myEnumerable ? "Enumerable" : "Collection");
        context.Put("sourceroot", NamedValueTypeUtil.GetVariableName(NamedValueTypeConsts.SOURCE_ROOT_TYPE));

        if (myPathEntry == myTopDownPathAsArray.Length) {
          context.Put("multiple", (myOwner.getReturnType().Item2) ? "yes" : "");
          return myWriter.ExpandTemplateToString("AdvancedGetter.StepDownFinal", context);
        }

        PathElem current = myTopDownPathAsArray[myPathEntry];
        Nonterminal currentNonterminal = current.Nonterminal;
        Role currentRole = currentNonterminal.GetRoleByConstantName(current.ChildRole);

        // leaf marks the last real path element, one index before the final snippet.
        context.Put("leaf", myPathEntry == myTopDownPathAsArray.Length - 1 ? "yes" : "");
        context.Put("role", current.ChildRole);

        bool currentRoleArray = currentNonterminal.IsRoleArray(currentRole);

        Nonterminal currentType = currentNonterminal.GetRepresentingNonterminal();
        context.Put("nextstep", new TopDownPathExpander(myPathEntry + 1, myOwner, myOptimized, myEnumerable, myTopDownPathAsArray, myWriter).expand());
        context.Put("type", currentType.GetFqPsiStubName());

        // The plural or single template is chosen by whether this element's role is an array.
        if (currentRoleArray) {
          return myWriter.ExpandTemplateToString("AdvancedGetter.StepDownPlural", context);
        } else {
          return myWriter.ExpandTemplateToString("AdvancedGetter.StepDownSingle", context);
        }
      }

    }

    /// <summary>
    /// Orders methods by name with the default string comparison; the cast throws when o is not a
    /// GeneratedMethod.
    /// </summary>
    public int CompareTo(object o) {
      GeneratedMethod other = (GeneratedMethod)o;
      return getName().CompareTo(other.getName());
    }

    /// <summary>
    /// True when the grammar path has exactly one element.
    /// </summary>
    public bool isSingleStep() {
      return this.GrammarPath.PathElements.Count == 1;
    }

    /// <summary>
    /// The grammar path the method navigates; CalcReturnType and generateGetterBody split it at the
    /// start nonterminal.
    /// </summary>
    public abstract Path GrammarPath { get; }
  }
}
