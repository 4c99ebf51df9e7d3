/*
 * Builds the prototype list of one generated interface. Methods added under a name already present
 * have their return types unified, and intersections keep only shared methods. Super-interface
 * methods must be pulled up before generateMethodPrototypes runs, because that call reads the
 * pulled-up and redeclared sets to decide what to skip or prefix.
 */
using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  /// <summary>
  /// Collects method prototypes for one interface; names in myPulledUpMethods are declared by a
  /// super-interface and are skipped on output, unless several super-interfaces declare them
  /// (myRedeclaredMethods): those are declared again with "new", so that a call is not ambiguous.
  /// </summary>
  public class GeneratedInterface
  {
    /// <summary>
    /// Names declared by at least one super-interface.
    /// </summary>
    private readonly HashSet<string> myPulledUpMethods = new HashSet<string>();

    /// <summary>
    /// Names pulled up more than once, i.e. declared by several super-interfaces.
    /// </summary>
    private readonly HashSet<string> myRedeclaredMethods = new HashSet<string>();

    private Dictionary<string, GeneratedMethod> myMethods = new Dictionary<string, GeneratedMethod>();

    public GeneratedMethod AddMethod(GeneratedMethod newMethod)
    {
      string methodName = newMethod.getName();
      GeneratedMethod actualMethod;
      GeneratedMethod methodToAdd;
      if (!myMethods.TryGetValue(methodName, out actualMethod))
      {
        methodToAdd = newMethod;
      }
      else
      {
        // A repeated name does not replace the stored method; the stored method's return type is
        // unified with the new one. The result is stored and returned, so callers can use the
        // unified method.
        methodToAdd = actualMethod.unifyReturnType(newMethod.getReturnType());
      }
      myMethods[methodToAdd.getName()] = methodToAdd;
      return methodToAdd;
    }

    public ICollection<GeneratedMethod> GetMethods()
    {
      var result = new List<GeneratedMethod>(myMethods.Values);
      result.Sort(GeneratedMethodComparator.INSTANCE);
      return result;
    }

    public List<string> generateMethodPrototypes(CodeWriter printer)
    {
      var result = new List<string>();
      // sort methods with core comparator
      foreach (GeneratedMethod method in GetMethods())
      {
        // Pulled-up methods stay in myMethods for intersection but are not re-declared here, unless
        // several super-interfaces declare them.
        bool redeclared = myRedeclaredMethods.Contains(method.getName());
        if (myPulledUpMethods.Contains(method.getName()) && !redeclared) continue;
        string modifier = redeclared ? "new " : "";
        // Each emitted method adds two entries, its prototype and its enumerable prototype. The
        // second is "" for a non-plural method.
        result.Add(modifier + method.generatePrototype(printer));
        string enumerable = method.generatePrototypeEnumerable(printer);
        result.Add(enumerable == "" ? "" : modifier + enumerable);
      }

      return result;
    }

    public bool intersectWith(GeneratedInterface other)
    {
      // Replaces the table with the shared methods, and the result tells whether any are left.
      myMethods = GeneratedMethod.FindCommonMethods(myMethods, other.myMethods);
      return myMethods.Count > 0;
    }

    // common operations

    public static GeneratedInterface findCommonInterface(GeneratedInterface[] interfaces)
    {
      var result = new GeneratedInterface();
      var methodsList = new List<Dictionary<string, GeneratedMethod>>(interfaces.Length);
      for (int i = 0; i < interfaces.Length; i++)
      {
        methodsList.Add(interfaces[i].myMethods);
      }
      // The result has empty pulled-up and redeclared sets.
      result.myMethods = GeneratedMethod.FindCommonMethods(methodsList);
      return result;
    }

    public void joinWith(GeneratedInterface other)
    {
      foreach (KeyValuePair<string, GeneratedMethod> pair in other.myMethods)
        myMethods[pair.Key] = pair.Value;
    }

    public bool isEmpty()
    {
      return myMethods.Count == 0;
    }

    public void pullUpMethod(GeneratedMethod method)
    {
      // HashSet.Add returns false the second time a name arrives. For example, if two
      // super-interfaces both declare "GetName", the second call marks it redeclared and it is
      // emitted with "new ".
      if (!myPulledUpMethods.Add(method.getName()))
        myRedeclaredMethods.Add(method.getName());
    }

    public void pullUpMethods(GeneratedInterface superInterface)
    {
      foreach (GeneratedMethod method in superInterface.GetMethods())
      {
        pullUpMethod(method);
      }
    }
  }
}
