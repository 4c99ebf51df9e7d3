// Runs the subtype's test only when the node has that type.
if (node is $fqsourcetype) Test${type}(($fqsourcetype) node);
