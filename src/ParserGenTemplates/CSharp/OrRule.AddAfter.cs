#foreach($a in $actionlist)$a#end
