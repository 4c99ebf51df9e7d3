if (next != null && ($lookahead))
      {
        $subrule
      }
#if($create == "yes" && $singular == "yes")
      else
      {
        $subrule
      }
#end
