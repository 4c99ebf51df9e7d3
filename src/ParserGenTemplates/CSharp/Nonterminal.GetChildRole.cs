public override short GetChildRole($type child)
    {
#if($determined == "yes")
      foreach (var pair in ourChildRoles)
      {
        if (pair.NodeType == child.NodeType) return pair.Role;
      }
#end
#if($general == "yes")
      $type current = FirstChild;
      $lookahead
      $rule
#end
      return 0;
    }
#if($determined == "yes")

    private static readonly (int NodeType, short Role)[] ourChildRoles =
    {
#foreach($r in $roles)
      ($r),
#end
    };
#end
