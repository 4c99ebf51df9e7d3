/*
 * Keeps a stack of parameter scopes, each mapping names to values. bindParameters pushes a scope
 * and unbindParameters pops it, so the two must be called in pairs. Lookups see only the top
 * scope.
 */
using System;
using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen
{
  public class ParameterBinding
  {
    private readonly Stack<Dictionary<string, string>> myBindings = new Stack<Dictionary<string, string>>();

    public string getParameterValue(string paramName)
    {
      Dictionary<string, string> curBinding = myBindings.Peek();
      // Peek throws on an empty stack, and the indexer throws KeyNotFoundException when the top
      // scope lacks the name, even if an outer scope has it.
      return curBinding[paramName];
    }

    public void bindParameters(string[] paramNames, string[] paramValues)
    {
      if (!(paramNames.Length == paramValues.Length))
            {
                throw new Exception("paramNames.Length != paramValues.Length");
            }

            var newBinding = new Dictionary<string, string>();
      for (int i = 0; i < paramNames.Length; i++)
      {
        // Dictionary.Add throws when the same name appears twice in one call.
        newBinding.Add(paramNames[i], paramValues[i]);
      }

      myBindings.Push(newBinding);
    }

    public void unbindParameters()
    {
      myBindings.Pop();
    }
  }
}
