// Creates this nonterminal's composite element through the factory and stores it as the result.
result = CreateElement(${stubpackage}.${typeiface}.${eltype});
