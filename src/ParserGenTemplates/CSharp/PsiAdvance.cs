// Moves to the next sibling, then applies the optional null check.
current = current.NextSibling;
      $nullcheck
