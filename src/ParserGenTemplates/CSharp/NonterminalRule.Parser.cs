// Calls the child's parse, then labels the result and adds it to the tree.
tempParsingResult = $parse;
$label
$treeadd
