namespace $istubpackage
{
  public class ${visitor}<TContext, TReturn>
#if($visitorsuper && $visitorsuper != "")
    : $visitorsuper
#end
  {
#foreach($v in $visitlist)
    $v
#end
  }
}
