#if($lookahead != "")
while ($lookahead)
      {
        $subrule
      }
#end
