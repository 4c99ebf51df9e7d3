#if($checkEOF == "yes")
(tokenType != EOF && TokenBitsets.${bitset}[tokenType])
#else
TokenBitsets.${bitset}[tokenType]
#end
