case ParsingContext.$context:
#if($followcheck != "")
  if ($followcheck) return true;
#end
  break;
