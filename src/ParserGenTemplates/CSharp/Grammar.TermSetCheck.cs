#foreach($t in $tokens)$t#end
