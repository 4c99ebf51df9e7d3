// A null node is skipped; otherwise every getter check and case check runs.
public void Test${type}($fqtype node)
    {
      if (node == null) return;
#foreach($g in $getterlist)
      $g
#end
#foreach($c in $caselist)
      $c
#end
    }
