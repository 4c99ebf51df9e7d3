// Consumes the current token and appends it to the result node.
Skip(result);
