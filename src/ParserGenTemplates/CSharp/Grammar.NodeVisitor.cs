namespace $istubpackage
{
  public class $visitor
#if($visitorsuper && $visitorsuper != "")
    : $visitorsuper
#end
  {
#foreach($v in $visitlist)
    $v
#end
  }
}
