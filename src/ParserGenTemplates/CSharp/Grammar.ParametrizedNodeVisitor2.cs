namespace $istubpackage
{
  public class ${visitor}<TContext>
#if($visitorsuper && $visitorsuper != "")
    : $visitorsuper
#end
  {
#foreach($v in $visitlist)
    $v
#end
  }
}
