/*
 * Orders generated methods so that methods of the same class sort by name. Otherwise they follow
 * the kind order getter, advanced getter, setter, adder-before, adder-after, remover.
 */
using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedMethodComparator : IComparer<GeneratedMethod>
  {
    public static readonly GeneratedMethodComparator INSTANCE = new GeneratedMethodComparator();

    public int Compare(GeneratedMethod method1, GeneratedMethod method2)
    {
      if (method1.GetType() == method2.GetType())
      {
        // Same concrete type: the order is by name alone.
        return method1.getName().CompareTo(method2.getName());
      }

      // A GeneratedGetter comes before a method of any other type.
      if (method1 is GeneratedGetter) return -1; // method2 is a setter or whatever

      if (method1 is GeneratedAdvancedGetter)
      {
        if (method2 is GeneratedSetter || method2 is GeneratedAdderAfter || method2 is GeneratedAdderBefore ||
            method2 is GeneratedRemover)
          return -1;
      }
      else if (method1 is GeneratedSetter)
      {
        if (method2 is GeneratedAdderAfter || method2 is GeneratedAdderBefore || method2 is GeneratedRemover)
          return -1;
      }
      else if (method1 is GeneratedAdderBefore)
      {
        if (method2 is GeneratedAdderAfter || method2 is GeneratedRemover)
          return -1;
      }
      else if (method1 is GeneratedAdderAfter)
      {
        if (method2 is GeneratedRemover)
          return -1;
      }
      else if (method1 is GeneratedRemover)
      {
        // A remover comes after a method of any other type.
        return 1;
      }

      // Undecided pairs are answered by swapping the arguments and negating. For example, a setter
      // against a getter gives -Compare(getter, setter) = -(-1) = 1, so the getter comes first.
      return -Compare(method2, method1);
    }
  }
}
