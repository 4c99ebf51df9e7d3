#foreach($step in $stepUpList)
      $step
#end
#if($onlyUp == "yes")
      return ($returntype) node;
#elseif($collectionType == "Enumerable")
      return new JetBrains.MelbeTra.Psi.Tree.TreeNodeEnumerable<$returntype>(node, $roles);
#elseif($multiple == "yes")
      var result = new System.Collections.Generic.List<$returntype>();
      $stepDown
      return new JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<$returntype>(result);
#else
      $stepDown
      return null;
#end
