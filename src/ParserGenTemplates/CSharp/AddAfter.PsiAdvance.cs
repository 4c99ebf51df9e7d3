if (next != null && ($lookahead))
      {
#if($match == "yes")
        if (next == (TreeElement) anchor) found = true;
#end
        next = next.NextSibling;
      }
