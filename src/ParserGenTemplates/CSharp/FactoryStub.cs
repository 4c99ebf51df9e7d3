/*
 * Maps an element-type number to a new composite element through the generated cases; an unmatched
 * type returns null.
 */
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace $stubpackage
{
  public static class ElementFactory
  {
    public static CompositeElement CreateCompositeElement(int type)
    {
      CompositeElement element = null;
      switch (type)
      {
#foreach($c in $caselist)
        $c
#end
      }
      return element;
    }
  }
}
