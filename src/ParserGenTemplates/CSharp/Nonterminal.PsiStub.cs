#foreach($ns in $namespaceImports)
using $ns;
#end
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;
#if($parserpackage != "")
using $parserpackage;
#end

namespace $stubpackage
{
#if($super && $super != "")
  public#if($abstract == "yes") abstract#end partial class $name : $super, $implist
#else
  public#if($abstract == "yes") abstract#end partial class $name : CompositeElement, $implist
#end
  {
#foreach($c in $constlist)
    public const short $c;
#end
#foreach($f in $fields)
    private $f.getType() $f.getName() = $f.getInitial();
#end
#if($generateConstructor == "yes")

    public ${name}()
    {
    }
#end

    public override int NodeType
    {
      get { return ${eltypeiface}.${eltype}; }
    }
#if($suppressVisitor != "yes" && $visitorClassName != "")

#if($acceptModifier && $acceptModifier != "")
    $acceptModifier virtual void Accept(${interfacepackage}.${visitorClassName} visitor)
#else
    public virtual void Accept(${interfacepackage}.${visitorClassName} visitor)
#end
    {
      visitor.${visitprefix}${visitname}${visitsuffix}(this);
    }
#end
#if($getchildrole != "")

    $getchildrole
#end
#foreach($g in $getterlist)

    $g
#end
#foreach($t in $toTreeNodeList)

    $t
#end
#if($generateCache == "yes")

#foreach($d in $cachedFieldDeclarations)
    $d
#end

    protected override void ResetCachedFields()
    {
#foreach($r in $resetCachedFields)
      $r
#end
    }
#end
#if($generateToString == "yes")

    public override string ToString()
    {
      return "$name";
    }
#end
  }
}
