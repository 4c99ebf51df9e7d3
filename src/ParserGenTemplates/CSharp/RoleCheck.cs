#if($roleflag == "yes")
        if (current == child) return $role;
#else
        if (current == child) return 0;
#end
        $advance
      }
