using System.Text;

namespace JetBrains.MelbeTra.PsiGen.Util
{
  public static class StringUtil
  {
    /// <summary>
    /// Wraps a name in double quotes for a message, e.g. x gives "x".
    /// </summary>
    public static string Quote(string s)
    {
      return "\"" + s + "\"";
    }

    /// <summary>
    /// Appends the first length characters of s escaped for a C# string literal.
    /// </summary>
    public static void EscapeStringCharacters(int length, string s, StringBuilder result)
    {
      for (int i = 0; i < length; i++)
      {
        char ch = s[i];
        switch (ch)
        {
          case '\\': result.Append("\\\\"); break;
          case '"': result.Append("\\\""); break;
          case '\n': result.Append("\\n"); break;
          case '\r': result.Append("\\r"); break;
          case '\t': result.Append("\\t"); break;
          default:
            if (ch < ' ')
              result.Append("\\u").Append(((int) ch).ToString("x4"));
            else
              result.Append(ch);
            break;
        }
      }
    }
  }
}
