namespace $stubpackage
{
  public class PsiTest
  {
    public void TestTokenNode(object node) { }
#foreach($t in $testlist)
    $t
#end
  }
}
