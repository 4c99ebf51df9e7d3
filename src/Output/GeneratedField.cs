/*
 * Describes one field of a generated class by its name, a type pair of element type and array
 * flag, and an initial value, and renders it as a declaration string.
 */
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen.Util;

namespace JetBrains.MelbeTra.PsiGen.Output
{
  public class GeneratedField
  {
    private readonly IGeneratedValue myInitialValue;
    private readonly string myName;
    private readonly Tuple<INamedValueType, bool> myType;

    public GeneratedField(string name, Tuple<INamedValueType, bool> type, IGeneratedValue value)
    {
      myName = name;
      myType = type;
      myInitialValue = value;
    }

    public string generate(CodeWriter printer)
    {
      return myType.Item1.GetGeneratedText() + " " + myName + "=" + myInitialValue.GetGeneratedText();
    }

    public string getName()
    {
      return myName;
    }

    public string getType()
    {
      // Appends "[]" when the flag is set, e.g. element text "int" with true gives "int[]".
      return myType.Item1.GetGeneratedText() + (myType.Item2 ? "[]" : "");
    }

    public string getInitial()
    {
      return myInitialValue.GetGeneratedText();
    }
  }
}
