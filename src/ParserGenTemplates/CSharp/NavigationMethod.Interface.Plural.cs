public static JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<$returntype> ${name}($paramtype param)
    {
      var result = new System.Collections.Generic.List<$returntype>();
#foreach($c in $subtypeCalls)
#if($c.IsMultiple)
      foreach (var item in $c.NavigatorName.${name}(param)) result.Add(item);
#else
      {
        var item = $c.NavigatorName.${name}(param);
        if (item != null) result.Add(item);
      }
#end
#end
      return new JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<$returntype>(result);
    }
