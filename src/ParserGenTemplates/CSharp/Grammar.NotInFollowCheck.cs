// True at a non-EOF token that is in none of the enabled follow checks.
tokenType != EOF#if($follow == "yes") && !($followcheck)#end#if($contextfollow == "yes") && !IsInContextFollow(tokenType)#end
