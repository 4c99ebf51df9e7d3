// Interface declaration of a void method taking one node.
void ${name}($type param);
