// Wraps the listed phantom nodes in one error element, which becomes the result.
tempParsingResult = CreateErrorElement($errmsg#foreach($n in $namelist), $n#end);
