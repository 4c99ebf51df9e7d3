namespace $stubpackage
{
  public static class EmptyArrays
  {
#foreach($a in $arrays)
#if($a.GetTypeText() && $a.GetTypeText() != "")
    public static readonly $a.GetTypeText()[] $a.GetName() = new $a.GetTypeText()[0];
#end
#end
  }
}
