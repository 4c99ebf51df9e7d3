// Interface declaration of a method that takes and returns one node.
$type ${name}($type param);
