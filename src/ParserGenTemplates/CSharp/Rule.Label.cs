// Keeps the latest parse result in the label's variable.
$label = tempParsingResult;
