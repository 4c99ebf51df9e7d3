/*
 * Gathers the element-type constants, with first and last bounds, in one class.
 */
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $stubpackage
{
  public static class ElementType
  {
#foreach($c in $constlist)
    $c
#end
    public const int FIRST_ELEMENT_TYPE = $firsttype;
    public const int LAST_ELEMENT_TYPE = $lasttype;
  }
}
