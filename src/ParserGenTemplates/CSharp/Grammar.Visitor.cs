/*
 * Visitor class whose body consists of the generated visit methods.
 */
namespace $istubpackage
{
  public class $visitor
  {
#foreach($v in $visitlist)
    $v
#end
  }
}
