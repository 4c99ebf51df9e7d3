/*
 * Generic visitor over context and return types, holding the generated visit methods.
 */
namespace $istubpackage
{
  public class ${visitor}<TContext, TReturn>
  {
#foreach($v in $visitlist)
    $v
#end
  }
}
