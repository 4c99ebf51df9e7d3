// Inserts param itself before next, instead of creating an element.
AddChildBefore((TreeElement) param, next);
