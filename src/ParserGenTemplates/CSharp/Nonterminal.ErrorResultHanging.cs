// Nests the failed child's partial tree in result, then passes result up as the partial tree.
if (e.ParsingResult != null) AddChild(result, e.ParsingResult);
e.ParsingResult = result;
