/*
 * Holds two helpers: one escapes the characters of a string into a fresh builder, and one derives
 * a single-valued type by clearing the multiple flag.
 */
using System.Text;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen {
  public static class NonterminalUtil {
    public static string EscapeStringCharacters(string s) {
      StringBuilder result = new StringBuilder();
      StringUtil.EscapeStringCharacters(s.Length, s, result);
      return result.ToString();
    }

    public static Tuple<INamedValueType, bool> GetSingularType(Tuple<INamedValueType, bool> type) {
      return new Tuple<INamedValueType, bool>(type.Item1, false);
    }
  }
}
