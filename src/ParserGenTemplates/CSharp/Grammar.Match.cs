// Consumes the expected token, or throws UnexpectedToken ending in " expected".
tempParsingResult = Match($tokentype.$termtype, $errmsg);
