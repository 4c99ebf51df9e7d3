#if($create)
if (anchor == null)
      {
        $create
        return param;
      }
#end
      do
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
      while (next != null && ($lookahead));
