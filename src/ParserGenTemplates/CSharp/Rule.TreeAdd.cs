// Appends the latest result; AddChild skips a null result.
AddChild(result, tempParsingResult);
