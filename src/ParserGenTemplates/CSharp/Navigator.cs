using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $stubpackage
{
#if($custom == "yes")
  public static partial class $name
#else
  public static class $name
#end
  {
#foreach($m in $methods)
    $m
#end
  }
}
