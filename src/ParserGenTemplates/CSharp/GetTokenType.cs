// Reloads the local tokenType from the lexer before the next lookahead check.
tokenType = GetTokenType();
