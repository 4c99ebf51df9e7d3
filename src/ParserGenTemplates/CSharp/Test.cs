/*
 * Test class with empty token and root tests, plus the generated tests.
 */
namespace $stubpackage
{
  public partial class PsiTest
  {
    public void TestTokenNode(object node) { }
#foreach($r in $roottypes)
    public void Test${r}(object node) { }
#end
#foreach($t in $testlist)
    $t
#end
  }
}
