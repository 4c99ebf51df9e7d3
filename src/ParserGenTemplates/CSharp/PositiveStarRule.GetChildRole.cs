// Repeats the sub-rule while the child lookahead matches, provided it matches once.
if ($lookahead1)
      {
        do
        {
          $subrule
        }
        while ($lookahead2);
      }
