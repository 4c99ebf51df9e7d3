#foreach($a in $actionlist)$a#end
#if($create == "yes" && $singular == "yes" && $actionlist.Count != 0)
      else
      {
        $subrule
      }
#end
