/*
 * Static class that holds the generated methods creating parents with their children.
 */
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $stubpackage
{
  public static class ParentFactory
  {
#foreach($c in $creators)
    $c
#end
  }
}
