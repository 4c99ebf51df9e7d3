// Partial method declaration; another part of the parser class must implement it.
private partial bool expect${specialChecking}();
