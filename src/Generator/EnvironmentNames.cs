/*
 * Holds process-wide naming settings as static properties. The static constructor fills them with
 * defaults through ResetValues, and SetEnvironmentName can change them at runtime by property
 * name. SetEnvironmentName also copies each setting into the process environment, even when no
 * property matches. The helpers at the end add or strip InterfaceNamePrefix and take the last
 * segment of a dotted qualified name.
 */
using System;
using System.Reflection;
using JetBrains.MelbeTra.PsiGen.Util;
// MelbeTra disable RedundantStringFormatCall, ArrangeMethodOrOperatorBody, ArrangeAccessorOwnerBody, RedundantUsingDirective

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public static class EnvironmentNames
  {
    #region fields

    public static string TreeElementClassFQName
    {
      get;
      private set;
    }
    public static string PsiElementClassFQName { get; private set; }
    public static string VarResultName { get; private set; }
    public static string RestartLevelLabelName { get; private set; }
    public static string TokenTypeClassFQName { get; private set; }
    public static string VisitMethodPrefix { get; private set; }
    public static string LexerClassName { get; private set; }
    public static string PSIClassesPrefix { get; private set; }
    public static string SourceInterfaceNamePrefix { get; private set; }
    public static string SourceInterfaceNameSuffix { get; private set; }
    public static string SemanticPsiElementClassFqName { get; private set; }
    public static string TokenElementClassFqName { get; private set; }
    public static string CustomImplSuffix { get; private set; }
    public static string ObjectClassFqName { get; private set; }
    public static string InterfaceNamePrefix { get; private set; }
    #endregion

    #region static methods

    static EnvironmentNames()
    {
      ResetValues();
    }

    /// <summary>
    /// Restores every property to its default and can be called again to undo earlier
    /// SetEnvironmentName calls. ObjectClassFqName is assigned twice here, and the later
    /// "System.Object" is the value that remains.
    /// </summary>
    public static void ResetValues()
    {
      LexerClassName = "JetBrains.MelbeTra.Psi.Parsing.ILexer";
      PsiElementClassFQName = "";
      ObjectClassFqName = "";
      TreeElementClassFQName = "JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree.TreeElement";
      SemanticPsiElementClassFqName = "";

      VarResultName = "result";
      RestartLevelLabelName = "restartLevel";
      VisitMethodPrefix = "Visit";
      PSIClassesPrefix = "";
      TokenElementClassFqName = "JetBrains.MelbeTra.Psi.Tree.ITokenNode";
      CustomImplSuffix = "Impl";
      ObjectClassFqName = "System.Object";
      SourceInterfaceNamePrefix = "";
      SourceInterfaceNameSuffix = "";
      InterfaceNamePrefix = "I";
      TokenTypeClassFQName = "";
    }

    /// <summary>
    /// Passes envName through FirstUpper and looks it up by reflection as a property of this class.
    /// If no property matches, nothing changes here, and any exception raised by the lookup or the
    /// assignment is swallowed.
    /// </summary>
    public static void SetEnvironmentName(string envName, string envValue)
    {
      try
      {
        PropertyInfo propInfo = typeof(EnvironmentNames).GetProperty(
          envName.FirstUpper());
        if (propInfo != null)
          propInfo.SetValue(null, envValue, null);
      }
      catch (Exception)
      {
        // Just silently skip it.
      }
      // This step is outside the try block, so it runs even when no property matched.
      // Environment.SetEnvironmentVariable throws on a null or empty name, and a null value
      // removes the variable.
      Environment.SetEnvironmentVariable(envName, envValue);
    }

    public static string DecorateInterfaceName(string undecoratedInterfaceName)
    {
      return InterfaceNamePrefix + undecoratedInterfaceName;
    }

    /// <summary>
    /// Strips the current prefix only when it is present. With prefix "I", "IFoo" gives "Foo" and
    /// "Foo" is returned unchanged.
    /// </summary>
    public static string UndecorateInterfaceName(string decoratedInterfaceName)
    {
      if (decoratedInterfaceName.StartsWith(InterfaceNamePrefix))
      {
        return decoratedInterfaceName.Substring(InterfaceNamePrefix.Length);
      }
      return decoratedInterfaceName;
    }

    /// <summary>
    /// Splits at the last dot into namespace and short name. "A.B.C" gives ["A.B", "C"], and "C"
    /// with no dot gives ["", "C"].
    /// </summary>
    private static string[] SplitFqName(string strFqName)
    {
      int pointPosition = strFqName.LastIndexOf(".");
      if (pointPosition < 0)
      {
        return new string[] { "", strFqName };
      }
      return new string[] { strFqName.Substring(0, pointPosition), strFqName.Substring(pointPosition + 1) };
    }

    /// <summary>
    /// Takes the second element of the split, so a name with no dot is returned whole.
    /// </summary>
    public static string GetShortName(string strFqName)
    {
      return SplitFqName(strFqName)[1];
    }


    #endregion
  }
}
