/*
 * Puts the generated bitset fields into one static class named $name.
 */
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $stubpackage
{
  public static class $name
  {
#foreach($b in $bitsets)
    $b
#end
  }
}
