public override short GetChildRole($type child)
    {
#if($determined == "yes")
      short role;
      if (ourChildRoles.TryGetValue(child.NodeType, out role)) return role;
#end
#if($general == "yes")
      $type current = FirstChild;
      $lookahead
      $rule
#end
      return 0;
    }
#if($determined == "yes")

    private static readonly System.Collections.Generic.Dictionary<int, short> ourChildRoles = new System.Collections.Generic.Dictionary<int, short>
    {
#foreach($r in $roles)
      { $r },
#end
    };
#end
