namespace $stubpackage
{
  public partial class PsiTest
  {
    public void TestTokenNode(object node) { }
#foreach($t in $testlist)
    $t
#end
  }
}
