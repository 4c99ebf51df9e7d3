/*
 * Holds the fields and methods of one generated class, each keyed by name. The class also renders
 * them as lists of code strings, merges two classes and builds a class from the methods that
 * several classes share. Methods sort by kind and name through GeneratedMethodComparator, while
 * fields sort by their generated text. A class built by FindCommonClass starts with no fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.MelbeTra.PsiGen.Util;
using JetBrains.MelbeTra.PsiGen.Generator;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedClass
  {
    private readonly Dictionary<string, GeneratedField> myFields = new Dictionary<string, GeneratedField>();
    /// <summary>
    /// Not readonly because FindCommonClass replaces this table on the new instance.
    /// </summary>
    private Dictionary<string, GeneratedMethod> myMethods = new Dictionary<string, GeneratedMethod>();

    public void AddMethod(GeneratedMethod newMethod)
    {
      // A later method with the same name replaces the earlier one, and it is linked back to this
      // class.
      myMethods[newMethod.getName()] = newMethod;
      newMethod.setEnclosingClass(this);
    }

    public void AddField(GeneratedField newField)
    {
      // Dictionary.Add throws ArgumentException when a field of the same name is already present.
      myFields.Add(newField.getName(), newField);
    }

    public ICollection<GeneratedMethod> getMethods()
    {
      var result = new List<GeneratedMethod>(myMethods.Values);
      result.Sort(GeneratedMethodComparator.INSTANCE);
      return result;
    }

    public ICollection<GeneratedField> getFields()
    {
      return myFields.Values;
    }

    public List<string> generateFields(CodeWriter printer)
    {
      var result = new List<string>();
      foreach (KeyValuePair<string, GeneratedField> pair in myFields)
      {
        result.Add(pair.Value.generate(printer));
      }
      // Sorts the rendered strings, so the order follows the type text first and not the field
      // name.
      result.Sort();
      return result;
    }

    public List<string> generateMethods(CodeWriter printer)
    {
      var result = new List<string>();
      // sort methods with core comparator
      foreach (GeneratedMethod method in getMethods())
      {
        result.Add(method.generate(printer));
      }
      return result;
    }

    // here we also have to join fields

    public void JoinWith(GeneratedClass other)
    {
      myMethods.AddRange(other.myMethods);

      myFields.AddRange(other.myFields);
    }

    public GeneratedMethod GetMethod(string methodName)
    {
      return myMethods.TryGetValue(methodName);
    }

    // common operations

    public static GeneratedClass FindCommonClass(GeneratedClass[] classes)
    {
      var result = new GeneratedClass();
      var methodsList = new List<Dictionary<string, GeneratedMethod>>(classes.Length);

      for (int i = 0; i < classes.Length; i++)
      {
        methodsList.Add(classes[i].myMethods);
      }

      // Only methods are carried into the result, so its field table stays empty.
      result.myMethods = GeneratedMethod.FindCommonMethods(methodsList);

      return result;
    }
  }
}
