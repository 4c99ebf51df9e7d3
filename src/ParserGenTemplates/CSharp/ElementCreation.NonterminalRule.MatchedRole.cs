// Appends the passed child node to the newly created parent.
parent.AddChild((TreeElement) child);
