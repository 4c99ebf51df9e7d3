// Declares a method taking a new node and an anchor node.
$type ${name}($type param, $type anchor);
