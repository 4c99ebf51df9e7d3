#if($parserMessages != "" && $expected == "yes")
${parserMessages}.GetExpectedMessage("$expectedSymbols")
#elseif($parserMessages != "")
${parserMessages}.GetUnexpectedTokenMessage()
#elseif($expected == "yes")
"$expectedSymbols expected"
#else
"Unexpected token"
#end
