// Throws when the custom expect check fails; otherwise consumes the current token.
if (!expect${specialChecking}()) throw new UnexpectedToken("$specialChecking expected");
tempParsingResult = Advance();
