#if($create)
if (anchor == null)
      {
        $create
        return param;
      }
#end
      while (next != null && ($lookahead))
      {
        $subrule
#if($create)
        if (found)
        {
          $create
          return param;
        }
#end
      }
