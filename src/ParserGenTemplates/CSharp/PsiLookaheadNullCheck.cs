// Running past the last child ends the search with role 0.
if (current == null) return 0;
