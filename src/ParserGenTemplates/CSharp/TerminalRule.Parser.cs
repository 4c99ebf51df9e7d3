// Matches the token, then labels it and adds it to the tree.
$match
$label
$treeadd
