public $type ${name}($type param)
    {
      TreeElement node = this;
#foreach($up in $stepsUp)
      node = node.Parent;
      if (!(node is $up)) return param;
#end
#foreach($step in $stepsDown)
      $step
#end
#if($setter)
      (($lasttype) node).${setter}(($paramtype) param);
#end
      return param;
    }
