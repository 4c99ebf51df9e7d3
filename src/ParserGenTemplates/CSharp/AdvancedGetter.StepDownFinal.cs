#if($multiple == "yes")
result.Add(($returntype) node$prevInd);
#else
return ($returntype) node$prevInd;
#end
