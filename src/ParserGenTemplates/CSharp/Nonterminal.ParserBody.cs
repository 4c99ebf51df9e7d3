#if($resultasgn == "yes")
$createelem
#end
$ruleparser
