if (next != null && ($lookahead))
      {
#if($match == "yes")
        if (next == (TreeElement) anchor) found = true;
#end
        next = next.NextSibling;
      }
#if($match == "yes" && $last == "yes")
      if (found)
      {
        $create
        return param;
      }
#end
