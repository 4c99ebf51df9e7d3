// Finds the child of the previous node in the role and casts it to a composite element.
var $name = (CompositeElement) ${prev}.FindChildByRole($role);
