#foreach($a in $actionlist)$a#end
#if($finish == "yes" && $actionlist.Count != 0)
      else return 0;
#end
