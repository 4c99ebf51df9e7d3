/*
 * Registry of target languages for generated code, with CSharp as the only registered and selected
 * entry. Each TargetLanguageInfo holds a file extension, a fallback base language name and feature
 * flags. getTemplateName probes the shared Velocity engine and falls back along base languages, so
 * MyVelocity.init must run first. getFilePath builds output paths from the selected language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NVelocity.Exception;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public class TargetLanguage
  {
    /// <summary>
    /// Describes one target language. baseTargetLanguageName names the registry entry used when a
    /// template is missing for this language.
    /// </summary>
    public class TargetLanguageInfo
    {
      public string baseTargetLanguageName;
      public string fileExtension;
      public string languageName;
      private readonly bool myAreAdvancedGettersSupported;
      private readonly bool myAreResourcesSupported;
      private readonly bool myIsOptimizedLookeaheadSupported;
      private readonly bool myIsTestsGenerationSupported;
      private readonly bool myIsWriteInterfaceSupported;

      public TargetLanguageInfo(string languageName, string baseTargetLanguageName, string fileExtension,
        bool optLookaheadSupported,
        bool advGettersSupported, bool isTestGenerationSupported, bool isWriteInterfaceSupported, bool resourcesSupported)
      {
        this.fileExtension = fileExtension;
        this.baseTargetLanguageName = baseTargetLanguageName;
        this.languageName = languageName;
        myIsOptimizedLookeaheadSupported = optLookaheadSupported;
        myAreAdvancedGettersSupported = advGettersSupported;
        myIsTestsGenerationSupported = isTestGenerationSupported;
        myIsWriteInterfaceSupported = isWriteInterfaceSupported;
        myAreResourcesSupported = resourcesSupported;
      }

      /// <summary>
      /// With languageName "CSharp", baseName "Parser" and extension ".cs", this gives
      /// "JetBrains.MelbeTra.PsiGen.ParserGenTemplates.CSharp.Parser.cs".
      /// </summary>
      public String getTemplateName(String baseName)
      {
        return "JetBrains.MelbeTra.PsiGen.ParserGenTemplates." + languageName + "." + baseName + fileExtension;
      }

      public bool areResourcesSupported()
      {
        return myAreResourcesSupported;
      }


      public bool isOptimizedLookaheadSupported()
      {
        return myIsOptimizedLookeaheadSupported;
      }
      public bool areAdvancedGettersSupported()
      {
        return myAreAdvancedGettersSupported;
      }

      public bool isTestsGenerationSupported()
      {
        return myIsTestsGenerationSupported;
      }

      public bool isWriteInterfaceSupported()
      {
        return myIsWriteInterfaceSupported;
      }
    }

    /// <summary>
    /// Maps language names to their info and serves as the lookup for fallback base languages.
    /// </summary>
    private static readonly Dictionary<string, TargetLanguageInfo> targetBindings;
    private static TargetLanguageInfo ourTargetLanguage;

    static TargetLanguage()
    {
      targetBindings = new Dictionary<string, TargetLanguageInfo>();
      targetBindings.Add("CSharp", new TargetLanguageInfo("CSharp", "", ".cs", true, true, true, true, true));
      ourTargetLanguage = targetBindings["CSharp"];
    }

    public static bool isTargetCSharp()
    {
      return ourTargetLanguage.languageName.Equals("CSharp");
    }

    public static string getTargetLanguage()
    {
      return ourTargetLanguage.languageName;
    }

    /// <summary>
    /// Upper-cases only the first character, so "parse" becomes "Parse". An empty string throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string capitalizeMethodName(string methodName)
    {
      if (isTargetCSharp())
      {
        return char.ToUpper(methodName[0]) + methodName.Substring(1);
      }
      return methodName;
    }

    public static TargetLanguageInfo getTargetLanguageInfo()
    {
      return ourTargetLanguage;
    }

    /// <summary>
    /// Tries the template for the selected language. On ResourceNotFoundException it moves to the
    /// base language, and the loop ends with null when no base is registered. Exceptions other than
    /// ResourceNotFoundException propagate to the caller.
    /// </summary>
    public static string getTemplateName(string templateName)
    {
      for (TargetLanguageInfo info = ourTargetLanguage; info != null; )
      {
        try
        {
          MyVelocity.GetInstance().GetTemplate(info.getTemplateName(templateName));
        }
        catch (ResourceNotFoundException)
        {
          // TryGetValue sets info to null when the name is absent. For CSharp the base name is "",
          // which is not registered, so a missing CSharp template returns null.
          targetBindings.TryGetValue(info.baseTargetLanguageName, out info);
          continue;
        }
        return info.getTemplateName(templateName);
      }
      return null;
    }

    public static CodeWriter CreateCodeWriter(TextWriter writer)
    {
      return new CodeWriter(writer);
    }

    /// <summary>
    /// For CSharp, packageName is ignored. sourcePath "out", subdir "Psi" and className "Parser"
    /// give "out/Psi/Parser.cs".
    /// </summary>
    public static string getFilePath(string sourcePath, string subdir, string packageName, string className)
    {
      return sourcePath + "/" + (isTargetCSharp() ? subdir : packageName.Replace('.', '/')) + "/" +
             className + ourTargetLanguage.fileExtension;
    }
  }
}
