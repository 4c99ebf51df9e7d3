#if($roleflag == "yes")
if (current == child) return $role;
#end
      $advance
