// Inserts param into a separated list: at the front when anchor is null, otherwise after the
// matching element, with a separator.
if (anchor == null)
      {
        $create
        if (next != null && ($lookahead)) $separator
        return param;
      }
      $subrule1
      if (found)
      {
        $separator
        $create
        return param;
      }
      while (next != null && ($separatorlookahead))
      {
        $seprule
        $subrule2
        if (found)
        {
          $separator
          $create
          return param;
        }
      }
