namespace $istubpackage
{
#if($extend != "")
  public interface $istubname : $extend
#else
  public interface $istubname
#end
  {
#foreach($g in $getters)
#if($g != "")
    $g
#end
#end
#if($toTreeNode == "yes")
    $sourceInterface ToTreeNode();
#end
  }
}
