using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// The options block of a grammar file. Each property is named after what the grammar parser
  /// sets; texts default to "".
  /// </summary>
  public class GrammarOptions
  {
    public string ParserClassName { get; set; } = "";
    public string AcceptModifier { get; set; } = "";
    public List<string> NamespaceImports { get; } = new List<string>();
    public string ParserPackage { get; set; } = "";
    public string PsiInterfacePackageName { get; set; } = "";
    public string TokenTypePackageName { get; set; } = "";
    public string PsiStubsPackageName { get; set; } = "";
    public string StubBaseClassName { get; set; } = "";
    public string TokenTypeBeforeFirst { get; set; } = "";
    public string TokenTypeFirst { get; set; } = "";
    public string TokenTypeLast { get; set; } = "";
    public string ElementTypeBeforeFirst { get; set; } = "";
    public string TokenClassName { get; set; } = "";
    public string TokenTypePrefix { get; set; } = "";
    public int TokenTypeBaseIndex { get; set; }
    public string ElementTypePrefix { get; set; } = "";
    public string VisitorClassName { get; set; } = "";
    public string VisitorMethodSuffixName { get; set; } = "";
    public string VisitorSuperClassName { get; set; } = "";
    public string CustomImplPackage { get; set; } = "";
    public string CustomInterfacePackage { get; set; } = "";
    public bool DefaultErrorHandling { get; set; }
    public bool DisableReflection { get; set; }
    public string ParserTargetSubdir { get; set; } = "";
    public string TokenTypeTargetSubdir { get; set; } = "";
    public string PsiInterfacesTargetSubdir { get; set; } = "";
    public string PsiStubsTargetSubdir { get; set; } = "";
    public string TestTargetSubdir { get; set; } = "";
    public string SemanticVisitorClassName { get; set; } = "";
    public string HierarchicalSemanticVisitorClassName { get; set; } = "";
    public bool SeparateHierarchies { get; set; }

    /// <summary>
    /// Term sets with at least this many terminals are checked through a bitset (4, as in the
    /// example of Rule.GeneratePsiLookahead, when the grammar does not say).
    /// </summary>
    public int TokenBitsetThreshold { get; set; } = 4;

    public bool SuppressVisitor { get; set; }
    public string ElementTypeBaseClass { get; set; } = "";
    public string PublicChildRolePrefix { get; set; } = "";
    public string PublicChildRoleClass { get; set; } = "";
    public bool GenerateWorkingPsi { get; set; }
    public string ParserMessagesClass { get; set; } = "";

    // The generated classes the templates declare under fixed names.
    public string TokenTypeInterfaceName
    {
      get { return "TokenType"; }
    }

    public string ElementTypeInterfaceName
    {
      get { return "ElementType"; }
    }

    public string FactoryClassName
    {
      get { return "ElementFactory"; }
    }

    public string ElementTypeBitsetsInterfaceName
    {
      get { return "ElementTypeBitsets"; }
    }

    /// <summary>
    /// Token types live with the node classes unless the grammar names their own package.
    /// </summary>
    public string GetTokenTypePackageName()
    {
      return TokenTypePackageName.Equals("") ? PsiStubsPackageName : TokenTypePackageName;
    }

    public string GetTokenTypeInterfaceFqName()
    {
      return GetTokenTypePackageName() + "." + TokenTypeInterfaceName;
    }

    public string GetElementTypeInterfaceFqName()
    {
      return PsiStubsPackageName + "." + ElementTypeInterfaceName;
    }
  }
}
