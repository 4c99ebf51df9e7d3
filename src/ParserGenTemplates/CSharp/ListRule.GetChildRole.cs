// Walks the first element, then each separator and element pair while the lookahead matches.
$subrule1
      while ($lookahead)
      {
        $seprule
        $subrule2
      }
