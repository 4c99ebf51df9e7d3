/*
 * Generates code from a document grammar and checks the text of the interface file IDoc.cs and the
 * node class file Doc.cs for matching members. The two later tests edit the shared Grammar with
 * string replacements and check one narrow effect each.
 */
using NUnit.Framework;

namespace JetBrains.MelbeTra.PsiGen
{
  /// <summary>
  /// A single role (Header), a plural role (Items), an optional role (Note) and a path getter
  /// (HeaderTitle) give interface members and node-class methods that fit together.
  /// </summary>
  [TestFixture]
  public class TreeNodeGenerationTest
  {
    /// <summary>
    /// Header is a single role, item is repeated with * and gives the plural role Items, and note
    /// is optional and follows a COLON. The extras block defines HeaderTitle by the path doc:HEADER
    /// then header:TITLE.
    /// </summary>
    private const string Grammar =
      "options { parserClassName = \"DocParser\"; parserPackage = \"D.Parsing\";\n" +
      "  psiInterfacePackageName = \"D.Tree\"; psiStubsPackageName = \"D.Tree.Impl\";\n" +
      "  publicChildRoleClass = \"ChildRole\"; }\n" +
      "doc extras { get { methodName = \"HeaderTitle\" path = <doc:HEADER/header:TITLE> }; }\n" +
      "  : header<HEADER, Header> ( item<ITEM, Items> )* ( COLON note<NOTE, Note> )? ;\n" +
      "header : NAME title<TITLE, Title> ;\n" +
      "title : STRING ;\n" +
      "item : NAME ;\n" +
      "note : STRING ;\n";

    [Test]
    public void InterfaceAndNodeClass()
    {
      RunResult run = GeneratorRun.Run(Grammar);
      Assert.AreEqual(0, run.ExitCode, run.Err);
      string iface = run.Read("IDoc.cs");
      string node = run.Read("Doc.cs");
      GeneratorRun.AssertParses(iface);
      GeneratorRun.AssertParses(node);

      // Each role gets a getter; a plural role gets a TreeNodeCollection getter plus add-after and
      // remove methods, and an optional role gets a setter.
      foreach (string member in new[] {
        "D.Tree.IHeader Header();", "TreeNodeCollection<D.Tree.IItem> Items();", "D.Tree.INote Note();",
        "D.Tree.ITitle HeaderTitle();", "D.Tree.INote SetNote(D.Tree.INote param);",
        "D.Tree.IItem AddItemAfter(D.Tree.IItem param, D.Tree.IItem anchor);", "void RemoveItem(D.Tree.IItem param);" })
        StringAssert.Contains(member, iface);
      // Role constants count up from ChildRole.LAST in grammar order, so HEADER is +1, ITEM is +2
      // and NOTE is +3. The path getter reaches TITLE through Header, SetNote inserts the COLON
      // token before the note, and AddItemAfter finds its anchor by reference equality.
      foreach (string text in new[] {
        "const short HEADER= ChildRole.LAST + 1;", "const short ITEM= ChildRole.LAST + 2;", "const short NOTE= ChildRole.LAST + 3;",
        "return (D.Tree.IHeader) FindChildByRole(HEADER);", "return FindChildrenByRole<D.Tree.IItem>(ITEM);",
        "FindChildByRole(D.Tree.Impl.Header.TITLE)", "((Header) node).SetTitle((D.Tree.ITitle) param);",
        "public D.Tree.INote SetNote(D.Tree.INote param)", "AddChildBefore(CreateElement(D.Tree.Impl.TokenType.COLON), next);",
        "ReplaceChild(next, (TreeElement) param);", "public D.Tree.IItem AddItemAfter(D.Tree.IItem param, D.Tree.IItem anchor)",
        "if (next == (TreeElement) anchor) found = true;", "public void RemoveItem(D.Tree.IItem param)" })
        StringAssert.Contains(text, node);
    }

    [Test]
    public void SemanticPathGetterGetsASetter()
    {
      // String.Replace leaves the text unchanged when a search string is absent, so any edit to
      // Grammar must keep these four substrings intact. Otherwise the test runs without the
      // semantic options it needs.
      RunResult run = GeneratorRun.Run(Grammar.Replace("\"ChildRole\";", "\"ChildRole\"; \"sourceInterfaceNameSuffix\" = \"Node\";")
                                         .Replace("doc extras", "doc options { hasSemanticInterface; } extras")
                                         .Replace("title : STRING", "title options { hasSemanticInterface; } : STRING")
                                         .Replace("header:TITLE>", "header:TITLE> interface = \"semantic\""));
      Assert.AreEqual(0, run.ExitCode, run.Err);
      // With hasSemanticInterface on doc and title and the path marked semantic, the path getter
      // also gets a setter, which the base grammar does not produce.
      StringAssert.Contains("D.Tree.ITitle SetHeaderTitle(D.Tree.ITitle param);", run.Read("IDoc.cs"));
    }

    [Test]
    public void PrivateNonterminalSkippedInTheTreeAddsNoChild()
    {
      // The edit gives item a private nonterminal pad, and the check expects no trace of it in
      // Item.cs.
      RunResult run = GeneratorRun.Run(Grammar.Replace("item : NAME ;", "item : NAME pad ;\nprivate pad : !(SPACE) ;"));
      Assert.AreEqual(0, run.ExitCode, run.Err);
      StringAssert.DoesNotContain("Pad", run.Read("Item.cs"));
    }
  }
}
