// Appends a freshly created token element of this type to the parent.
parent.AddChild(CompositeElement.CreateElement(${stubpackage}.TokenType.${eltype}));
