/*
 * Turns a grammar description into a JetBrains.MelbeTra.PsiGen.Grammar by reading tokens left to
 * right with one token of lookahead. grammar() is the entry point and reads, in this order, an
 * optional options block, an optional paths block, any number of nonterminal definitions and an
 * optional interfaces block. Each nonterminal definition reads, in a fixed order, its modifiers,
 * role and typed parameters, per-nonterminal options and extras, and then a rule body. The rule
 * body descends through rule, rule25, rule50, rule75 and rule100, which build alternative,
 * sequence, repetition and leaf rule objects. All methods share the parser's token position and
 * write into the Grammar, its Options, its Nonterminals and EnvironmentNames as soon as each piece
 * is recognised, so the input's declaration order is also the order of these writes.
 */
using System;
using System.Collections.Generic;
using antlr;
using JetBrains.MelbeTra.PsiGen.Rules;
using JetBrains.MelbeTra.PsiGen.Multilevel;
using JetBrains.MelbeTra.PsiGen.Util;
using JetBrains.MelbeTra.PsiGen.Output;
using JetBrains.MelbeTra.PsiGen.Generator;
using JetBrains.MelbeTra.PsiGen;


/// <summary>
/// Every decision below looks only at LA(1). A token that fits no listed alternative throws
/// NoViableAltException, and match throws when the current token has a different type, so parsing
/// stops at the first syntax error.
/// </summary>
public 	class GrammarParser : antlr.LLkParser
{
	/// <summary>
	/// Token type codes shared with the token stream. Each value is also the index of its display
	/// name in tokenNames_; for example, LITERAL_options = 4 lines up with entry 4, "options", and
	/// EOF = 1 with entry 1, "EOF".
	/// </summary>
	public new const int EOF = 1;
	public new const int NULL_TREE_LOOKAHEAD = 3;
	public const int LITERAL_options = 4;
	public const int LBRACE = 5;
	public const int LITERAL_parserClassName = 6;
	public const int EQ = 7;
	public const int STRING_LITERAL = 8;
	public const int SEMI = 9;
	public const int LITERAL_acceptModifier = 10;
	public const int LITERAL_namespaceImports = 11;
	public const int LITERAL_parserPackage = 12;
	public const int LITERAL_psiInterfacePackageName = 13;
	public const int LITERAL_tokenTypePackageName = 14;
	public const int LITERAL_psiStubsPackageName = 15;
	public const int LITERAL_psiStubsBaseClass = 16;
	public const int LITERAL_tokenTypeBeforeFirst = 17;
	public const int LITERAL_tokenTypeFirst = 18;
	public const int LITERAL_tokenTypeLast = 19;
	public const int LITERAL_elementTypeBeforeFirst = 20;
	public const int LITERAL_tokenClassName = 21;
	public const int LITERAL_tokenTypePrefix = 22;
	public const int LITERAL_tokenTypeBaseIndex = 23;
	public const int INT_LITERAL = 24;
	public const int LITERAL_elementTypePrefix = 25;
	public const int LITERAL_visitorClassName = 26;
	public const int LITERAL_visitorMethodSuffix = 27;
	public const int LITERAL_visitorSuperClassName = 28;
	public const int LITERAL_customImplPackage = 29;
	public const int LITERAL_customInterfacePackage = 30;
	public const int LITERAL_defaultErrorHandling = 31;
	public const int LITERAL_disableReflection = 32;
	public const int LITERAL_parserTargetSubdir = 33;
	public const int LITERAL_tokenTypeTargetSubdir = 34;
	public const int LITERAL_psiInterfacesTargetSubdir = 35;
	public const int LITERAL_psiStubsTargetSubdir = 36;
	public const int LITERAL_testTargetSubdir = 37;
	public const int LITERAL_semanticVisitorClassName = 38;
	public const int LITERAL_hierarchicalSemanticVisitorClassName = 39;
	public const int LITERAL_separateHierarchies = 40;
	public const int LITERAL_tokenBitsetThreshold = 41;
	public const int LITERAL_suppressVisitor = 42;
	public const int LITERAL_elementTypeBaseClass = 43;
	public const int LITERAL_publicChildRolePrefix = 44;
	public const int LITERAL_publicChildRoleClass = 45;
	public const int LITERAL_generateWorkingPsi = 46;
	public const int LITERAL_parserMessagesClass = 47;
	public const int RBRACE = 48;
	public const int LITERAL_paths = 49;
	public const int IDENT = 50;
	public const int LITERAL_interfaces = 51;
	public const int DOT = 52;
	public const int LITERAL_token = 53;
	public const int LITERAL_private = 54;
	public const int LITERAL_abstract = 55;
	public const int LITERAL_interface = 56;
	public const int LITERAL_errorhandling = 57;
	public const int LITERAL_noerrorhandling = 58;
	public const int COMMA = 59;
	public const int LBRACKET = 60;
	public const int RBRACKET = 61;
	public const int COLON = 62;
	public const int LT_token = 63;
	public const int SLASH = 64;
	public const int GT = 65;
	public const int LITERAL_get = 66;
	public const int LITERAL_methodName = 67;
	public const int LITERAL_path = 68;
	public const int LITERAL_isCached = 69;
	public const int LITERAL_returnType = 70;
	public const int LITERAL_hidden = 71;
	public const int LITERAL_extras = 72;
	public const int LITERAL_customImpl = 73;
	public const int LITERAL_customInterface = 74;
	public const int LITERAL_customVisit = 75;
	public const int LITERAL_customNavigator = 76;
	public const int LITERAL_customConstructor = 77;
	public const int LITERAL_customToString = 78;
	public const int LITERAL_interfaceName = 79;
	public const int LITERAL_elementType = 80;
	public const int LITERAL_elementTypeSet = 81;
	public const int LITERAL_stubBase = 82;
	public const int LITERAL_fakeStub = 83;
	public const int LITERAL_result = 84;
	public const int LITERAL_multilevel = 85;
	public const int LPAREN = 86;
	public const int RPAREN = 87;
	public const int LITERAL_interfaceBaseName = 88;
	public const int LITERAL_customFollows = 89;
	public const int LITERAL_customParseFunction = 90;
	public const int LITERAL_noInternalParseFunction = 91;
	public const int LITERAL_hasSemanticInterface = 92;
	public const int LITERAL_noInterface = 93;
	public const int LITERAL_parsingContext = 94;
	public const int LITERAL_expectedSymbol = 95;
	public const int LITERAL_overrideGetters = 96;
	public const int LITERAL_righta = 97;
	public const int PLUS = 98;
	public const int MINUS = 99;
	public const int BAR = 100;
	public const int LITERAL_LIST = 101;
	public const int LITERAL_SEP = 102;
	public const int STAR = 103;
	public const int QUESTION_QUESTION = 104;
	public const int QUESTION = 105;
	public const int EXCLAMATION = 106;
	public const int AT = 107;
	public const int SHARP = 108;
	public const int ANTIAP = 109;
	public const int AMPERSAND = 110;
	public const int LITERAL_errorIfNonNull = 111;
	public const int COMMENT = 112;
	public const int MULTILINE_COMMENT = 113;
	public const int WS = 114;
	public const int DIGIT = 115;
	public const int LO_ALPHA = 116;
	public const int UP_ALPHA = 117;
	public const int ALPHA = 118;
	
		/// <summary>
		/// Hands tokenNames_ to the base parser so it can turn a token type number into a readable
		/// name, as when it reports an unexpected token.
		/// </summary>
		protected void initialize()
		{
			tokenNames = tokenNames_;
		}
		
		
		/// <summary>
		/// The lookahead depth k goes to the base parser. The public constructors below pass 1,
		/// which matches the single-token switches used throughout.
		/// </summary>
		protected GrammarParser(TokenBuffer tokenBuf, int k) : base(tokenBuf,k)
		{
			initialize();
		}
		
		/// <summary>
		/// Chains to the protected constructor, which runs initialize(), so it does not call it
		/// again.
		/// </summary>
		public GrammarParser(TokenBuffer tokenBuf) : this(tokenBuf,1)
		{
		}
		
		/// <summary>
		/// Same as the buffer form, but reads directly from a token stream such as a lexer.
		/// </summary>
		protected GrammarParser(TokenStream lexer, int k) : base(lexer,k)
		{
			initialize();
		}
		
		/// <summary>
		/// Chains to the protected stream constructor with a lookahead of 1.
		/// </summary>
		public GrammarParser(TokenStream lexer) : this(lexer,1)
		{
		}
		
		/// <summary>
		/// This constructor does not chain through this(...), so it has to call initialize()
		/// itself, or tokenNames would stay unset.
		/// </summary>
		public GrammarParser(ParserSharedInputState state) : base(state,1)
		{
			initialize();
		}
		
	public JetBrains.MelbeTra.PsiGen.Grammar  grammar() //throws RecognitionException, TokenStreamException
{
		// A new Grammar is created for each call, and every section parser below receives it and
		// fills it in place. The same object is returned when parsing ends.
		JetBrains.MelbeTra.PsiGen.Grammar g = new JetBrains.MelbeTra.PsiGen.Grammar()
		;
		
		JetBrains.MelbeTra.PsiGen.Nonterminal n = null; 
		
		
		{
		// The options block is optional. Any token that can begin a later section, or EOF, skips
		// it, and any other token is a syntax error at this point.
		switch ( LA(1) )
		{
		case LITERAL_options:
		{
			optionsDefinition(g);
			break;
		}
		case EOF:
		case LITERAL_paths:
		case IDENT:
		case LITERAL_interfaces:
		case LITERAL_private:
		case LITERAL_abstract:
		case LITERAL_interface:
		case LITERAL_errorhandling:
		case LITERAL_noerrorhandling:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		// The paths block is optional in the same way, but it can only come after options. A
		// second options keyword here is rejected.
		switch ( LA(1) )
		{
		case LITERAL_paths:
		{
			commonPathDefinition(g);
			break;
		}
		case EOF:
		case IDENT:
		case LITERAL_interfaces:
		case LITERAL_private:
		case LITERAL_abstract:
		case LITERAL_interface:
		case LITERAL_errorhandling:
		case LITERAL_noerrorhandling:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{ // ( ... )*
		// Reads nonterminal definitions for as long as the next token belongs to tokenSet_0_. Zero
		// definitions is allowed, so an empty input gives an empty Grammar.
		for (;;)
		{
			if ((tokenSet_0_.member(LA(1))))
			{
				n=nonTerminalDefinition(g);
			}
			else
			{
				goto _loop126_breakloop; // early exit
			}
		}
 _loop126_breakloop:;
		}    // ( ... )*
		{
		// After the definitions, only the interfaces keyword or EOF is accepted. This places
		// interfaces last, after every ordinary definition.
		switch ( LA(1) )
		{
		case LITERAL_interfaces:
		{
			interfacesSection(g);
			break;
		}
		case EOF:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		
return g;
	}
	
	/// <summary>
	/// Reads options { ... } as a loop of settings that may come in any order and any number of
	/// times. A repeated setting overwrites the earlier value, except namespaceImports, where each
	/// occurrence appends another entry.
	/// </summary>
	public void optionsDefinition(JetBrains.MelbeTra.PsiGen.Grammar g) //throws RecognitionException, TokenStreamException
{
		IToken  n1 = null;
		IToken  n2 = null;
		IToken  n4 = null;
		IToken  n5 = null;
		IToken  n6 = null;
		IToken  n7 = null;
		IToken  n8 = null;
		IToken  n9 = null;
		IToken  n10 = null;
		IToken  n11 = null;
		IToken  n12 = null;
		IToken  n13 = null;
		IToken  n14 = null;
		IToken  n16 = null;
		IToken  n17 = null;
		IToken  n18 = null;
		IToken  n19 = null;
		IToken  n20 = null;
		IToken  n21 = null;
		IToken  n22 = null;
		IToken  n23 = null;
		IToken  n24 = null;
		IToken  n25 = null;
		IToken  n26 = null;
		IToken  n27 = null;
		IToken  n28 = null;
		IToken  n30 = null;
		IToken  n31 = null;
		IToken  n32 = null;
		IToken  n33 = null;
		IToken  n34 = null;
		IToken  n35 = null;
		IToken  n36 = null;
		IToken  n37 = null;
		IToken  b = null;
		
		match(LITERAL_options);
		match(LBRACE);
		{ // ( ... )*
		// The loop ends at the first token that starts no known setting, and that token then has
		// to be the closing RBRACE.
		for (;;)
		{
			switch ( LA(1) )
			{
			case LITERAL_parserClassName:
			{
				match(LITERAL_parserClassName);
				match(EQ);
				// The token is captured with LT(1) before match consumes it; after match, LT(1)
				// would already point at SEMI.
				n1 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ParserClassName = n1.getText();
				break;
			}
			case LITERAL_acceptModifier:
			{
				match(LITERAL_acceptModifier);
				match(EQ);
				n2 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.AcceptModifier = n2.getText();
				break;
			}
			case LITERAL_namespaceImports:
			{
				match(LITERAL_namespaceImports);
				match(EQ);
				n4 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				// Appends rather than assigns. For example, two namespaceImports lines give a list
				// of two entries in source order.
				g.Options.NamespaceImports.Add(n4.getText());
				break;
			}
			case LITERAL_parserPackage:
			{
				match(LITERAL_parserPackage);
				match(EQ);
				n5 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ParserPackage = n5.getText();
				break;
			}
			case LITERAL_psiInterfacePackageName:
			{
				match(LITERAL_psiInterfacePackageName);
				match(EQ);
				n6 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PsiInterfacePackageName = n6.getText();
				break;
			}
			case LITERAL_tokenTypePackageName:
			{
				match(LITERAL_tokenTypePackageName);
				match(EQ);
				n7 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypePackageName = n7.getText();
				break;
			}
			case LITERAL_psiStubsPackageName:
			{
				match(LITERAL_psiStubsPackageName);
				match(EQ);
				n8 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PsiStubsPackageName = n8.getText();
				break;
			}
			case LITERAL_psiStubsBaseClass:
			{
				match(LITERAL_psiStubsBaseClass);
				match(EQ);
				n9 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.StubBaseClassName = n9.getText();
				break;
			}
			case LITERAL_tokenTypeBeforeFirst:
			{
				match(LITERAL_tokenTypeBeforeFirst);
				match(EQ);
				n10 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypeBeforeFirst = n10.getText();
				break;
			}
			case LITERAL_tokenTypeFirst:
			{
				match(LITERAL_tokenTypeFirst);
				match(EQ);
				n11 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypeFirst = n11.getText();
				break;
			}
			case LITERAL_tokenTypeLast:
			{
				match(LITERAL_tokenTypeLast);
				match(EQ);
				n12 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypeLast = n12.getText();
				break;
			}
			case LITERAL_elementTypeBeforeFirst:
			{
				match(LITERAL_elementTypeBeforeFirst);
				match(EQ);
				n13 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ElementTypeBeforeFirst = n13.getText();
				break;
			}
			case LITERAL_tokenClassName:
			{
				match(LITERAL_tokenClassName);
				match(EQ);
				n14 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenClassName = n14.getText();
				break;
			}
			case LITERAL_tokenTypePrefix:
			{
				match(LITERAL_tokenTypePrefix);
				match(EQ);
				n16 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypePrefix = n16.getText();
				break;
			}
			case LITERAL_tokenTypeBaseIndex:
			{
				match(LITERAL_tokenTypeBaseIndex);
				match(EQ);
				n17 = LT(1);
				match(INT_LITERAL);
				match(SEMI);
				// Int32.Parse takes the raw literal text. A value above 2147483647 makes it throw
				// OverflowException instead of a recognition error.
				g.Options.TokenTypeBaseIndex = Int32.Parse(n17.getText());
				break;
			}
			case LITERAL_elementTypePrefix:
			{
				match(LITERAL_elementTypePrefix);
				match(EQ);
				n18 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ElementTypePrefix = n18.getText();
				break;
			}
			case LITERAL_visitorClassName:
			{
				match(LITERAL_visitorClassName);
				match(EQ);
				n19 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.VisitorClassName = n19.getText();
				break;
			}
			case LITERAL_visitorMethodSuffix:
			{
				match(LITERAL_visitorMethodSuffix);
				match(EQ);
				n20 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.VisitorMethodSuffixName = n20.getText();
				break;
			}
			case LITERAL_visitorSuperClassName:
			{
				match(LITERAL_visitorSuperClassName);
				match(EQ);
				n21 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.VisitorSuperClassName = n21.getText();
				break;
			}
			case LITERAL_customImplPackage:
			{
				match(LITERAL_customImplPackage);
				match(EQ);
				n22 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.CustomImplPackage = n22.getText();
				break;
			}
			case LITERAL_customInterfacePackage:
			{
				match(LITERAL_customInterfacePackage);
				match(EQ);
				n23 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.CustomInterfacePackage = n23.getText();
				break;
			}
			// These flag options take no value. Writing the keyword sets the flag to true, and
			// nothing in this block can set it back to false.
			case LITERAL_defaultErrorHandling:
			{
				match(LITERAL_defaultErrorHandling);
				match(SEMI);
				g.Options.DefaultErrorHandling = true;
				break;
			}
			case LITERAL_disableReflection:
			{
				match(LITERAL_disableReflection);
				match(SEMI);
				g.Options.DisableReflection = true;
				break;
			}
			case LITERAL_parserTargetSubdir:
			{
				match(LITERAL_parserTargetSubdir);
				match(EQ);
				n24 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ParserTargetSubdir = n24.getText();
				break;
			}
			case LITERAL_tokenTypeTargetSubdir:
			{
				match(LITERAL_tokenTypeTargetSubdir);
				match(EQ);
				n25 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TokenTypeTargetSubdir = n25.getText();
				break;
			}
			case LITERAL_psiInterfacesTargetSubdir:
			{
				match(LITERAL_psiInterfacesTargetSubdir);
				match(EQ);
				n26 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PsiInterfacesTargetSubdir = n26.getText();
				break;
			}
			case LITERAL_psiStubsTargetSubdir:
			{
				match(LITERAL_psiStubsTargetSubdir);
				match(EQ);
				n27 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PsiStubsTargetSubdir = n27.getText();
				break;
			}
			case LITERAL_testTargetSubdir:
			{
				match(LITERAL_testTargetSubdir);
				match(EQ);
				n28 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.TestTargetSubdir = n28.getText();
				break;
			}
			case LITERAL_semanticVisitorClassName:
			{
				match(LITERAL_semanticVisitorClassName);
				match(EQ);
				n30 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.SemanticVisitorClassName = n30.getText();
				break;
			}
			case LITERAL_hierarchicalSemanticVisitorClassName:
			{
				match(LITERAL_hierarchicalSemanticVisitorClassName);
				match(EQ);
				n31 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.HierarchicalSemanticVisitorClassName = n31.getText();
				break;
			}
			case LITERAL_separateHierarchies:
			{
				match(LITERAL_separateHierarchies);
				match(SEMI);
				g.Options.SeparateHierarchies = true;
				break;
			}
			// A setting whose key is itself a string literal, as in "a" = "b";, is handed to the
			// static EnvironmentNames.SetEnvironmentName rather than stored in g.Options.
			case STRING_LITERAL:
			{
				n32 = LT(1);
				match(STRING_LITERAL);
				match(EQ);
				n33 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				EnvironmentNames.SetEnvironmentName(n32.getText(), n33.getText());
				break;
			}
			case LITERAL_tokenBitsetThreshold:
			{
				match(LITERAL_tokenBitsetThreshold);
				match(EQ);
				n34 = LT(1);
				match(INT_LITERAL);
				match(SEMI);
				// Parsed the same way as tokenTypeBaseIndex, with the same overflow behaviour.
				g.Options.TokenBitsetThreshold = Int32.Parse(n34.getText());
				break;
			}
			case LITERAL_suppressVisitor:
			{
				match(LITERAL_suppressVisitor);
				match(SEMI);
				g.Options.SuppressVisitor = true;
				break;
			}
			case LITERAL_elementTypeBaseClass:
			{
				match(LITERAL_elementTypeBaseClass);
				match(EQ);
				n35 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ElementTypeBaseClass = n35.getText();
				break;
			}
			case LITERAL_publicChildRolePrefix:
			{
				match(LITERAL_publicChildRolePrefix);
				match(EQ);
				n36 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PublicChildRolePrefix = n36.getText();
				break;
			}
			case LITERAL_publicChildRoleClass:
			{
				match(LITERAL_publicChildRoleClass);
				match(EQ);
				n37 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.PublicChildRoleClass = n37.getText();
				break;
			}
			case LITERAL_generateWorkingPsi:
			{
				match(LITERAL_generateWorkingPsi);
				match(SEMI);
				g.Options.GenerateWorkingPsi = true;
				break;
			}
			case LITERAL_parserMessagesClass:
			{
				match(LITERAL_parserMessagesClass);
				match(EQ);
				b = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				g.Options.ParserMessagesClass = b.getText();
				break;
			}
			default:
			{
				goto _loop4_breakloop;
			}
			}
		}
_loop4_breakloop:;
		}    // ( ... )*
		// Reached only after the loop has stopped on a token that is not a setting. If that token
		// is not RBRACE, match throws.
		match(RBRACE);
	}
	
	/// <summary>
	/// Reads paths { name = &lt;...&gt;; ... }. Each entry registers a named path through
	/// g.CreatePath, and an empty block is accepted.
	/// </summary>
	public void commonPathDefinition(JetBrains.MelbeTra.PsiGen.Grammar g) //throws RecognitionException, TokenStreamException
{
		IToken  ident = null;
		
		List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>> p = null;
		
		
		match(LITERAL_paths);
		match(LBRACE);
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==IDENT))
			{
				ident = LT(1);
				match(IDENT);
				match(EQ);
				// pathExpr consumes everything from the opening LT_token through the closing GT,
				// and returns one tuple per element.
				p=pathExpr();
				match(SEMI);
				g.CreatePath(ident.getText(), p);
			}
			else
			{
				goto _loop131_breakloop; // early exit
			}
		}
 _loop131_breakloop:;
		}    // ( ... )*
		match(RBRACE);
	}
	
	/// <summary>
	/// Parses one definition in this fixed order: modifiers, name, optional {roles}, optional
	/// [params], optional options, optional extras, optional ': rule', then ';'. For example,
	/// private Foo {r} [token t] options { customImpl; } : A B; passes through every step. Most
	/// flags are applied only after the closing SEMI.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Nonterminal  nonTerminalDefinition(JetBrains.MelbeTra.PsiGen.Grammar g) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Nonterminal n;
		
		IToken  n1 = null;
		IToken  n2 = null;
		IToken  n3 = null;
		IToken  n4 = null;
		IToken  n5 = null;
		IToken  nName = null;
		
		JetBrains.MelbeTra.PsiGen.Rules.Rule r = null;
		
		
		List<JetBrains.MelbeTra.PsiGen.NonterminalParameter> p = new List<JetBrains.MelbeTra.PsiGen.NonterminalParameter>();
		
		
		List<string> roleDef = new List<string>();
		
		// Modifiers may appear in any order and may repeat; a repeat just replaces the saved
		// token. Only whether each token is non-null matters afterwards.
		for (;;)
		{
			switch ( LA(1) )
			{
			case LITERAL_private:
			{
				n1 = LT(1);
				match(LITERAL_private);
				break;
			}
			case LITERAL_abstract:
			{
				n2 = LT(1);
				match(LITERAL_abstract);
				break;
			}
			case LITERAL_interface:
			{
				n3 = LT(1);
				match(LITERAL_interface);
				break;
			}
			case LITERAL_errorhandling:
			{
				n4 = LT(1);
				match(LITERAL_errorhandling);
				break;
			}
			case LITERAL_noerrorhandling:
			{
				n5 = LT(1);
				match(LITERAL_noerrorhandling);
				break;
			}
			default:
			{
				goto _loop133_breakloop;
			}
			}
		}
 _loop133_breakloop:;
		nName = LT(1);
		match(IDENT);
		// Everything parsed for this definition is written onto the Nonterminal that g returns for
		// this name.
		n = g.GetNonterminal(nName.getText());
		{
		// Each switch below also lists the tokens that may follow the optional part. A token that
		// neither opens the part nor may follow it fails right here.
		switch ( LA(1) )
		{
		case LBRACE:
		{
			match(LBRACE);
			roleParamDef(roleDef);
			{ // ( ... )*
			for (;;)
			{
				if ((LA(1)==COMMA))
				{
					match(COMMA);
					roleParamDef(roleDef);
				}
				else
				{
					goto _loop136_breakloop; // early exit
				}
			}
 _loop136_breakloop:;
			}    // ( ... )*
			match(RBRACE);
			break;
		}
		case LITERAL_options:
		case LBRACKET:
		case SEMI:
		case COLON:
		case LITERAL_extras:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		// Typed parameters in brackets, such as [token t, Expr e, "s" x], are collected by
		// paramDef into p.
		switch ( LA(1) )
		{
		case LBRACKET:
		{
			match(LBRACKET);
			paramDef(p,g);
			{ // ( ... )*
			for (;;)
			{
				if ((LA(1)==COMMA))
				{
					match(COMMA);
					paramDef(p,g);
				}
				else
				{
					goto _loop139_breakloop; // early exit
				}
			}
 _loop139_breakloop:;
			}    // ( ... )*
			match(RBRACKET);
			break;
		}
		case LITERAL_options:
		case SEMI:
		case COLON:
		case LITERAL_extras:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case LITERAL_options:
		{
			{
			ntOptions(n);
			}
			break;
		}
		case SEMI:
		case COLON:
		case LITERAL_extras:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case LITERAL_extras:
		{
			ntExtras(g, n);
			break;
		}
		case SEMI:
		case COLON:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		// Without a colon there is no body, and r stays null. The abstract handling below covers
		// that case.
		switch ( LA(1) )
		{
		case COLON:
		{
			match(COLON);
			r=rule(g, n);
			break;
		}
		case SEMI:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		// The definition must end with SEMI, even when it has no body.
		match(SEMI);
		n.SourceLine = nName.getLine();
		n.Rule = r;
		// Parameters are assigned only when at least one was written. An empty or missing list
		// leaves n.Parameters as it was.
		if (p.Count > 0)
		    n.Parameters = p.ToArray();
		    
		if (n3 != null)
		    n.IsInterface = true;
		// The grammar-wide default applies only to nonterminals without the interface modifier. It
		// is applied before the explicit modifiers so that they can override it.
		if (g.Options.DefaultErrorHandling && n3 == null)
		{
		    n.ErrorHandling = true;
		}
		    
		if (n1 != null)
		    n.IsPrivate = true;
		if (n2 != null)
		    n.IsAbstract = true;
		if (n4 != null)
		    n.ErrorHandling = true;
		// Checked last, so noerrorhandling beats both the default and an errorhandling written on
		// the same definition. For example, errorhandling noerrorhandling Foo; ends with
		// ErrorHandling false.
		if (n5 != null)
		    n.ErrorHandling = false;
		    
		// An abstract nonterminal with no body gets an AbstractRule, so its Rule is not left null.
		// An explicit body is kept as written.
		if (n.IsAbstract && r == null)
		{
		    n.Rule = new AbstractRule();
		}
		    
		// Role parameters are accepted only on private nonterminals. Otherwise an error is added
		// to the grammar's diagnostics and the names are dropped, but parsing continues.
		if (roleDef.Count > 0)
		{
		    if (!n.IsPrivate)
		        g.GetDiagnostics().addError("line " + nName.getLine() +
		            ": role parameters are allowed in private nonterminals only");
		    else
		        n.RoleParameters = roleDef.ToArray();
		}
		    
		return n;
	}
	
	/// <summary>
	/// Reads interfaces { ... } using the same definition syntax as the main list. An empty block
	/// is accepted.
	/// </summary>
	public void interfacesSection(JetBrains.MelbeTra.PsiGen.Grammar g) //throws RecognitionException, TokenStreamException
{
		
		JetBrains.MelbeTra.PsiGen.Nonterminal n
		;
		
		
		match(LITERAL_interfaces);
		match(LBRACE);
		{ // ( ... )*
		for (;;)
		{
			if ((tokenSet_0_.member(LA(1))))
			{
				n=nonTerminalDefinition(g);
				// The flag is set after nonTerminalDefinition returns, so the defaults and
				// modifiers applied inside it act on interface declarations too.
				n.IsSemanticDeclaration = true;
			}
			else
			{
				goto _loop127_breakloop; // early exit
			}
		}
 _loop127_breakloop:;
		}    // ( ... )*
		match(RBRACE);
	}
	
	/// <summary>
	/// Reads &lt;a/b:c/...&gt; into a list of (element, role) pairs, with at least one element. For
	/// example, &lt;Expr/Arg:Left&gt; gives ("Expr", null) and then ("Arg", "Left").
	/// </summary>
	public List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>>  pathExpr() //throws RecognitionException, TokenStreamException
{
		List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>> pathList = new List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>>();
		
		
		// The opening angle bracket arrives as LT_token and the closing one as GT.
		match(LT_token);
		pathExprElem(pathList);
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==SLASH))
			{
				match(SLASH);
				pathExprElem(pathList);
			}
			else
			{
				goto _loop185_breakloop; // early exit
			}
		}
 _loop185_breakloop:;
		}    // ( ... )*
		match(GT);
		return pathList
		;
	}
	
	public string  typename() //throws RecognitionException, TokenStreamException
{
		string r = "";
		
		IToken  a = null;
		IToken  b = null;
		
		a = LT(1);
		match(IDENT);
		r += a.getText();
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==DOT))
			{
				match(DOT);
				b = LT(1);
				match(IDENT);
				r = r + "." + b.getText();
			}
			else
			{
				goto _loop175_breakloop; // early exit
			}
		}
 _loop175_breakloop:;
		}    // ( ... )*
		return r;
	}
	
	/// <summary>
	/// Adds one NonterminalParameter to l in one of three forms: token name, Type name, or "text"
	/// name. The parameter's name is always the last identifier.
	/// </summary>
	public void paramDef(List<JetBrains.MelbeTra.PsiGen.NonterminalParameter> l, JetBrains.MelbeTra.PsiGen.Grammar g) //throws RecognitionException, TokenStreamException
{
		IToken  n1 = null;
		IToken  n2 = null;
		IToken  n3 = null;
		IToken  n4 = null;
		IToken  n5 = null;
		
		switch ( LA(1) )
		{
		case LITERAL_token:
		{
			match(LITERAL_token);
			n1 = LT(1);
			match(IDENT);
			// The cast fixes which constructor overload receives the null, since a bare null would
			// not select between the reference-typed overloads.
			l.Add(new JetBrains.MelbeTra.PsiGen.NonterminalParameter(n1.getText(), (JetBrains.MelbeTra.PsiGen.Terminal)null));
			break;
		}
		case IDENT:
		{
			n2 = LT(1);
			match(IDENT);
			n3 = LT(1);
			match(IDENT);
			
			// Whether the type refers to a terminal or a nonterminal depends only on its name
			// text, tested by Symbol.IsTerminalName. The matching lookup on g is then used.
			if (JetBrains.MelbeTra.PsiGen.Symbol.IsTerminalName(n2.getText()))
			    l.Add(new JetBrains.MelbeTra.PsiGen.NonterminalParameter(n3.getText(), g.GetTerminal(n2.getText())));
			else
			    l.Add(new JetBrains.MelbeTra.PsiGen.NonterminalParameter(n3.getText(),
			        g.GetNonterminal(n2.getText())));
			    
			break;
		}
		// A string-literal type is passed on as its token text, without any lookup in the grammar.
		case STRING_LITERAL:
		{
			n4 = LT(1);
			match(STRING_LITERAL);
			n5 = LT(1);
			match(IDENT);
			l.Add(new JetBrains.MelbeTra.PsiGen.NonterminalParameter(n5.getText(), n4.getText()));
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
	}
	
	/// <summary>
	/// Adds one role parameter name for nonTerminalDefinition. Unlike roleParam, it accepts only a
	/// bare identifier.
	/// </summary>
	public void roleParamDef(List<string> l) //throws RecognitionException, TokenStreamException
{
    IToken n;
    n = LT(1);
    match(IDENT);
    l.Add(n.getText());
}
	
	/// <summary>
	/// Reads options { ... } for a single nonterminal, with entries in any order. As in the
	/// grammar-wide block, repeated entries overwrite earlier ones and bare keywords set their flag
	/// to true.
	/// </summary>
	public void ntOptions(JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		IToken  n1 = null;
		IToken  n2 = null;
		IToken  n3 = null;
		IToken  n4 = null;
		IToken  n5 = null;
		IToken  n6 = null;
		IToken  n7 = null;
		
		match(LITERAL_options);
		match(LBRACE);
		{ // ( ... )*
		for (;;)
		{
			switch ( LA(1) )
			{
			case LITERAL_customImpl:
			{
				match(LITERAL_customImpl);
				match(SEMI);
				nt.IsCustomImpl = true;
				break;
			}
			case LITERAL_customInterface:
			{
				match(LITERAL_customInterface);
				match(SEMI);
				nt.IsCustomInterface = true;
				break;
			}
			case LITERAL_customVisit:
			{
				match(LITERAL_customVisit);
				match(EQ);
				n1 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.CustomVisit = n1.getText();
				break;
			}
			case LITERAL_customNavigator:
			{
				match(LITERAL_customNavigator);
				match(SEMI);
				nt.IsCustomNavigator = true;
				break;
			}
			case LITERAL_customConstructor:
			{
				match(LITERAL_customConstructor);
				match(SEMI);
				nt.IsCustomConstructor = true;
				break;
			}
			case LITERAL_customToString:
			{
				match(LITERAL_customToString);
				match(SEMI);
				nt.IsCustomToString = true;
				break;
			}
			case LITERAL_interfaceName:
			{
				match(LITERAL_interfaceName);
				match(EQ);
				n2 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.InterfaceName = n2.getText();
				break;
			}
			case LITERAL_elementType:
			{
				match(LITERAL_elementType);
				match(EQ);
				n3 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.CustomElementType = n3.getText();
				break;
			}
			case LITERAL_elementTypeSet:
			{
				match(LITERAL_elementTypeSet);
				match(EQ);
				n4 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.CustomElementTypeSet = n4.getText();
				break;
			}
			case LITERAL_stubBase:
			{
				match(LITERAL_stubBase);
				match(EQ);
				n5 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.StubBase = n5.getText();
				break;
			}
			case LITERAL_fakeStub:
			{
				match(LITERAL_fakeStub);
				match(SEMI);
				nt.IsFakeStub = true;
				break;
			}
			case LITERAL_result:
			{
				match(LITERAL_result);
				match(EQ);
				n6 = LT(1);
				match(IDENT);
				match(SEMI);
				// Resolves the name through nt.Grammar, so nt has to be attached to a Grammar
				// before ntOptions runs.
				nt.ResultNonterminal = nt.Grammar.GetNonterminal(n6.getText());
				break;
			}
			// Syntax: multilevel : ( "levelA" X, righta Y ; "levelB" Z );. Levels are separated by
			// SEMI inside the parentheses, and elements within a level by COMMA.
			case LITERAL_multilevel:
			{
				match(LITERAL_multilevel);
				match(COLON);
				match(LPAREN);
				
				// One generator is built for this nonterminal. Every level parsed below is added
				// to it in source order.
				JetBrains.MelbeTra.PsiGen.Multilevel.MultilevelParserGenerator gen = new JetBrains.MelbeTra.PsiGen.Multilevel.MultilevelParserGenerator(nt);
				
				parsingLevel(nt.Grammar, gen);
				{ // ( ... )*
				for (;;)
				{
					if ((LA(1)==SEMI))
					{
						match(SEMI);
						parsingLevel(nt.Grammar, gen);
					}
					else
					{
						goto _loop153_breakloop; // early exit
					}
				}
 _loop153_breakloop:;
				}    // ( ... )*
				match(RPAREN);
				match(SEMI);
				break;
			}
			case LITERAL_interfaceBaseName:
			{
				match(LITERAL_interfaceBaseName);
				match(EQ);
				n7 = LT(1);
				match(STRING_LITERAL);
				match(SEMI);
				nt.InterfaceBase = n7.getText();
				break;
			}
			// Syntax: customFollows: +T, -U;. Each element either adds a terminal to the follow
			// set or excludes one from it, handled by customFollowsElem.
			case LITERAL_customFollows:
			{
				match(LITERAL_customFollows);
				match(COLON);
				customFollowsElem(nt);
				{ // ( ... )*
				for (;;)
				{
					if ((LA(1)==COMMA))
					{
						match(COMMA);
						customFollowsElem(nt);
					}
					else
					{
						goto _loop156_breakloop; // early exit
					}
				}
 _loop156_breakloop:;
				}    // ( ... )*
				match(SEMI);
				break;
			}
			case LITERAL_customParseFunction:
			{
				match(LITERAL_customParseFunction);
				match(SEMI);
				nt.IsCustomParseFunction = true;
				break;
			}
			case LITERAL_noInternalParseFunction:
			{
				match(LITERAL_noInternalParseFunction);
				match(SEMI);
				nt.IsNoInternalParseFunction = true;
				break;
			}
			case LITERAL_hasSemanticInterface:
			{
				match(LITERAL_hasSemanticInterface);
				match(SEMI);
				nt.HasExternalSemanticInterface = true;
				break;
			}
			case LITERAL_noInterface:
			{
				match(LITERAL_noInterface);
				match(SEMI);
				nt.IsNoInterface = true;
				break;
			}
			case LITERAL_parsingContext:
			{
				match(LITERAL_parsingContext);
				match(SEMI);
				nt.IsParsingContext = true;
				break;
			}
			case LITERAL_expectedSymbol:
			{
				match(LITERAL_expectedSymbol);
				match(SEMI);
				nt.IsExpectedSymbol = true;
				break;
			}
			case LITERAL_overrideGetters:
			{
				match(LITERAL_overrideGetters);
				match(SEMI);
				nt.OverrideGetters = true;
				break;
			}
			default:
			{
				goto _loop150_breakloop;
			}
			}
		}
_loop150_breakloop:;
		}    // ( ... )*
		match(RBRACE);
	}
	
	/// <summary>
	/// Reads extras { get {...}; get {...}; }. Each getter is followed by SEMI, and an empty block
	/// is accepted.
	/// </summary>
	public void ntExtras(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		
		
		JetBrains.MelbeTra.PsiGen.Output.GeneratedAdvancedGetter adv;
		
		
		match(LITERAL_extras);
		match(LBRACE);
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==LITERAL_get))
			{
				adv=advGetterDef(g, nt);
				match(SEMI);
				// Getters are added to nt.GenerationInfo in the order they appear.
				nt.GenerationInfo.AddAdvancedGetter(adv);
			}
			else
			{
				goto _loop158_breakloop; // early exit
			}
		}
 _loop158_breakloop:;
		}    // ( ... )*
		match(RBRACE);
	}
	
	/// <summary>
	/// Lowest-precedence level: alternatives separated by BAR. A single alternative is returned
	/// unwrapped. For A | B | C, the first BAR creates an OrRule holding A, and then B and C are
	/// appended, giving OrRule[A, B, C].
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Rules.Rule  rule(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Rules.Rule r = null;
		
		IToken  b = null;
		
		JetBrains.MelbeTra.PsiGen.Rules.Rule r1, r2;
		JetBrains.MelbeTra.PsiGen.Rules.OrRule res = null;
		
		
		// Each alternative is a whole sequence, so A B | C parses as OrRule[Sequence[A, B], C].
		r1=rule25(g, nt);
		r = r1;
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==BAR))
			{
				b = LT(1);
				match(BAR);
				r2=rule25(g, nt);
				
				// The OrRule is created lazily, on the first BAR, and takes the BAR's line as its
				// SourceLine. The first alternative already parsed becomes its first child.
				if (res == null)
				{
				    res = new JetBrains.MelbeTra.PsiGen.Rules.OrRule();
				    res.SourceLine = b.getLine();
				
				    res.addSubRule(r);
				    r = res;
				}
				
				res.addSubRule(r2);
				
			}
			else
			{
				goto _loop167_breakloop; // early exit
			}
		}
 _loop167_breakloop:;
		}    // ( ... )*
		return r;
	}
	
	/// <summary>
	/// Reads one path element: an identifier with an optional :role suffix. The role half is null
	/// when there is no suffix.
	/// </summary>
	public void pathExprElem(List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>> list) //throws RecognitionException, TokenStreamException
{
		IToken  elem = null;
		IToken  rolePath = null;
		
		elem = LT(1);
		match(IDENT);
		{
		// After an element, only :role, another /, or the closing > may follow.
		switch ( LA(1) )
		{
		case COLON:
		{
			match(COLON);
			rolePath = LT(1);
			match(IDENT);
			break;
		}
		case SLASH:
		case GT:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		
		list.Add(new JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>(elem.getText(),
		    (rolePath == null) ? null : rolePath.getText()));
		
	}
	
	/// <summary>
	/// Reads get { methodName = "m" path = &lt;...&gt; interface = "I" isCached returnType = "T"
	/// hidden = "h" } with no separators between entries. methodName and path are required, and the
	/// other four are optional but must keep this order.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Output.GeneratedAdvancedGetter  advGetterDef(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Output.GeneratedAdvancedGetter res = null;
		
		IToken  ident = null;
		IToken  interfacePath = null;
		IToken  cachedPath = null;
		IToken  returnType = null;
		IToken  hidden = null;
		
		List<JetBrains.MelbeTra.PsiGen.Util.Tuple<string, string>> p = null;
		
		
		match(LITERAL_get);
		match(LBRACE);
		match(LITERAL_methodName);
		match(EQ);
		ident = LT(1);
		match(STRING_LITERAL);
		match(LITERAL_path);
		match(EQ);
		// The path is parsed here but registered further down through g.CreatePath(p), and that
		// call has no name argument.
		p=pathExpr();
		{
		switch ( LA(1) )
		{
		case LITERAL_interface:
		{
			match(LITERAL_interface);
			match(EQ);
			interfacePath = LT(1);
			match(STRING_LITERAL);
			break;
		}
		case RBRACE:
		case LITERAL_isCached:
		case LITERAL_returnType:
		case LITERAL_hidden:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case LITERAL_isCached:
		{
			cachedPath = LT(1);
			match(LITERAL_isCached);
			break;
		}
		case RBRACE:
		case LITERAL_returnType:
		case LITERAL_hidden:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case LITERAL_returnType:
		{
			match(LITERAL_returnType);
			match(EQ);
			returnType = LT(1);
			match(STRING_LITERAL);
			break;
		}
		case RBRACE:
		case LITERAL_hidden:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case LITERAL_hidden:
		{
			match(LITERAL_hidden);
			match(EQ);
			hidden = LT(1);
			match(STRING_LITERAL);
			break;
		}
		case RBRACE:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		match(RBRACE);
		
		// The constructor overload depends on whether returnType was given. hidden becomes true
		// only when its token text equals "true" exactly, using case-sensitive string.Equals, and
		// a missing hidden is false.
		if (returnType == null)
		    res = new JetBrains.MelbeTra.PsiGen.Output.GeneratedAdvancedGetter(g, nt, ident.getText(), g.CreatePath(p),
		        (interfacePath == null) ? null : interfacePath.getText(), hidden != null && hidden.getText().Equals("true") ? true : false);
		else
		    res = new JetBrains.MelbeTra.PsiGen.Output.GeneratedAdvancedGetter(g, nt, ident.getText(), g.CreatePath(p),
		        returnType.getText(), (interfacePath == null) ? null : interfacePath.getText(), hidden != null && hidden.getText().Equals("true") ? true : false);
		        
		res.SourceLine = ident.getLine();
		// isCached is a bare keyword: writing it sets caching on, and leaving it out sets caching
		// off.
		res.SetIsCached(cachedPath != null ? true : false);
		
		return res;
	}
	
	/// <summary>
	/// Reads one level: a string literal naming the level, then one or more comma-separated
	/// elements. It adds them to the generator as an array in source order.
	/// </summary>
	public void parsingLevel(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Multilevel.MultilevelParserGenerator generator) //throws RecognitionException, TokenStreamException
{
		IToken  levelTokenString = null;
		List<JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement> levelElems = new List<JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement>();
		
		
		
		levelTokenString = LT(1);
		match(STRING_LITERAL);
		levelElement(g,levelElems);
		{ // ( ... )*
		for (;;)
		{
			if ((LA(1)==COMMA))
			{
				match(COMMA);
				levelElement(g,levelElems);
			}
			else
			{
				goto _loop162_breakloop; // early exit
			}
		}
 _loop162_breakloop:;
		}    // ( ... )*
		generator.addLevel(levelTokenString.getText(), levelElems.ToArray());
	}
	
	/// <summary>
	/// +T adds terminal T to nt.AdditionalFollows, and -T adds it to nt.NotInFollows. Both look T
	/// up through nt.Grammar.
	/// </summary>
	public void customFollowsElem(JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		IToken i = null;
		IToken n = null;
		
		switch ( LA(1) )
		{
		case PLUS:
		{
			match(PLUS);
			i = LT(1);
			match(IDENT);
			nt.AdditionalFollows.Add(new TerminalOccurence(nt.Grammar.GetTerminal(i.getText())));
			break;
		}
		case MINUS:
		{
			match(MINUS);
			n = LT(1);
			match(IDENT);
			nt.NotInFollows.Add(new TerminalOccurence(nt.Grammar.GetTerminal(n.getText())));
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
	}
	
	/// <summary>
	/// An element is an optional righta keyword followed by a nonterminal name. The keyword is the
	/// only way to get RIGHTA, so an element without it is LEFTA.
	/// </summary>
	public void levelElement(JetBrains.MelbeTra.PsiGen.Grammar g, List<JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement> list) //throws RecognitionException, TokenStreamException
{
		IToken  la = null;
		IToken  ident = null;
		
		switch ( LA(1) )
		{
		case LITERAL_righta:
		{
			la = LT(1);
			match(LITERAL_righta);
			break;
		}
		case IDENT:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		ident = LT(1);
		match(IDENT);
		
		list.Add(new JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement(g.GetNonterminal(ident.getText()),
		    (la == null) ? JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement.LEFTA : JetBrains.MelbeTra.PsiGen.Multilevel.LevelElement.RIGHTA));
	}
	
	/// <summary>
	/// Middle precedence level: a sequence of rule50 elements, read while LA(1) is in tokenSet_1_.
	/// One element is returned unwrapped; A B C becomes SequenceRule[A, B, C], with the
	/// SequenceRule created on the second element.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Rules.Rule  rule25(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Rules.Rule r = null;
		
		
		
		JetBrains.MelbeTra.PsiGen.Rules.Rule r1, r2;
		JetBrains.MelbeTra.PsiGen.Rules.SequenceRule res = null;
		
		
		r1=rule50(g, nt);
		r=r1;
		{ // ( ... )*
		for (;;)
		{
			if ((tokenSet_1_.member(LA(1))))
			{
				r2=rule50(g, nt);
				
				if (res == null)
				{
				    res = new JetBrains.MelbeTra.PsiGen.Rules.SequenceRule();
				    res.addSubRule(r);
				    r = res;
				}
				
				res.addSubRule(r2);
				
			}
			else
			{
				goto _loop170_breakloop; // early exit
			}
		}
 _loop170_breakloop:;
		}    // ( ... )*
		return r;
	}
	
	/// <summary>
	/// Handles one element with its repetition. It has two forms: LIST elem SEP T &lt;role&gt;?
	/// builds a ListRule, and elem followed by one optional suffix (* ?? ? +) wraps the element in
	/// a repetition rule.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Rules.Rule  rule50(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Rules.Rule r = null;
		
		IToken  lToken = null;
		
		JetBrains.MelbeTra.PsiGen.Role role = null;
		
		
		switch ( LA(1) )
		{
		case LITERAL_LIST:
		{
			match(LITERAL_LIST);
			r=rule75(g, nt);
			match(LITERAL_SEP);
			lToken = LT(1);
			match(IDENT);
			{
			switch ( LA(1) )
			{
			case LT_token:
			{
				role=roleDef();
				break;
			}
			case IDENT:
			case LPAREN:
			case RPAREN:
			case BAR:
			case LITERAL_LIST:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			case SEMI:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			// The separator after SEP is looked up as a terminal. The role is null unless a <...>
			// role followed the separator.
			r = new JetBrains.MelbeTra.PsiGen.Rules.ListRule(r, g.GetTerminal(lToken.getText()), role);
			break;
		}
		case IDENT:
		case LPAREN:
		case EXCLAMATION:
		case SHARP:
		case AMPERSAND:
		case LITERAL_errorIfNonNull:
		{
			r=rule75(g, nt);
			{
			// Only one suffix is read per element; the switch runs once with no loop.
			switch ( LA(1) )
			{
			case STAR:
			{
				match(STAR);
				r = new JetBrains.MelbeTra.PsiGen.Rules.StarRule(r);
				break;
			}
			// ?? arrives as the single token QUESTION_QUESTION, so it is tested as its own case
			// next to QUESTION.
			case QUESTION_QUESTION:
			{
				match(QUESTION_QUESTION);
				r = new JetBrains.MelbeTra.PsiGen.Rules.QuestionWithRollbackRule(r);
				break;
			}
			case QUESTION:
			{
				match(QUESTION);
				r = new JetBrains.MelbeTra.PsiGen.Rules.QuestionRule(r);
				break;
			}
			case PLUS:
			{
				match(PLUS);
				r = new JetBrains.MelbeTra.PsiGen.Rules.PositiveStarRule(r);
				break;
			}
			case IDENT:
			case LPAREN:
			case RPAREN:
			case BAR:
			case LITERAL_LIST:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			case SEMI:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		return r;
	}
	
	/// <summary>
	/// Primary level: either a plain element handled by rule100, or a parenthesised rule with an
	/// optional leading ! . The parentheses recurse back into rule, which resets precedence inside
	/// them.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Rules.Rule  rule75(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal nt) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Rules.Rule r = null;
		
		IToken  ex = null;
		
		switch ( LA(1) )
		{
		case IDENT:
		case SHARP:
		case AMPERSAND:
		case LITERAL_errorIfNonNull:
		{
			r=rule100(g, nt);
			break;
		}
		case LPAREN:
		case EXCLAMATION:
		{
			{
			switch ( LA(1) )
			{
			case EXCLAMATION:
			{
				ex = LT(1);
				match(EXCLAMATION);
				break;
			}
			case LPAREN:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			match(LPAREN);
			r=rule(g, nt);
			match(RPAREN);
			// The ! marks the whole group's resulting rule. For example, !(A B) marks the
			// SequenceRule itself, not A and B separately.
			if (ex != null)
			    r.setUserSkipInTree();
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		return r;
	}
	
	/// <summary>
	/// Reads a role in angle brackets: &lt;!?@?name&gt;, or &lt;!?@?name, @?cname, k=v, ...&gt;.
	/// Named parameters are allowed only after a second name.
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Role  roleDef() //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Role role = null;
		
		List<JetBrains.MelbeTra.PsiGen.Role.NamedParameter> paramsList = new List<JetBrains.MelbeTra.PsiGen.Role.NamedParameter>();
		
		
		IToken  t1 = null;
		IToken  exclToken = null;
		IToken  roleAnnot = null;
		IToken  roleName = null;
		IToken  cname = null;
		IToken  annot = null;
		
		// The LT_token is kept so its line can become the role's SourceLine.
		t1 = LT(1);
		match(LT_token);
		{
		switch ( LA(1) )
		{
		case EXCLAMATION:
		{
			exclToken = LT(1);
			match(EXCLAMATION);
			break;
		}
		case IDENT:
		case AT:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		{
		switch ( LA(1) )
		{
		case AT:
		{
			roleAnnot = LT(1);
			match(AT);
			break;
		}
		case IDENT:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		roleName = LT(1);
		match(IDENT);
		{
		switch ( LA(1) )
		{
		case COMMA:
		{
			match(COMMA);
			{
			switch ( LA(1) )
			{
			case AT:
			{
				annot = LT(1);
				match(AT);
				break;
			}
			case IDENT:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			cname = LT(1);
			match(IDENT);
			{
			switch ( LA(1) )
			{
			case COMMA:
			{
				match(COMMA);
				namedParam(paramsList);
				{ // ( ... )*
				for (;;)
				{
					if ((LA(1)==COMMA))
					{
						match(COMMA);
						namedParam(paramsList);
					}
					else
					{
						goto _loop180_breakloop; // early exit
					}
				}
 _loop180_breakloop:;
				}    // ( ... )*
				break;
			}
			case GT:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			break;
		}
		case GT:
		{
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		match(GT);
		
		// Without a second name, the short Role constructor is used and named parameters cannot
		// occur. With one, both @ markers and the parameter array are passed.
		if (cname == null)
		    role = new JetBrains.MelbeTra.PsiGen.Role(exclToken != null, roleName.getText(), roleAnnot != null);
		else
		    role = new JetBrains.MelbeTra.PsiGen.Role(exclToken != null, roleName.getText(), cname.getText(), roleAnnot != null, annot != null,
		        paramsList == null ? null : paramsList.ToArray());
		        
		role.SourceLine = t1.getLine();
		
		return role;
	}
	
	/// <summary>
	/// Leaf level. It reads one of three forms: a symbol reference #p: Name ANTIAP x &lt;role&gt;
	/// {roleParams} [params] (all decorations optional, in this order), a phantom &amp;name
	/// &lt;role&gt;, or errorIfNonNull [a, b : "text"].
	/// </summary>
	public JetBrains.MelbeTra.PsiGen.Rules.Rule  rule100(JetBrains.MelbeTra.PsiGen.Grammar g, JetBrains.MelbeTra.PsiGen.Nonterminal n) //throws RecognitionException, TokenStreamException
{
		JetBrains.MelbeTra.PsiGen.Rules.Rule res = null;
		
		List<string> elementParams = new List<string>();
		
		List<string> roleParams = new List<string>();
		
		JetBrains.MelbeTra.PsiGen.Role role = null;
		
		
		IToken rollbackPrefix = null;
		IToken id = null;
		IToken exclusion = null;
		IToken round = null;
		IToken cnt = null;
		
		JetBrains.MelbeTra.PsiGen.Nonterminal symbol;
		
		{
		switch ( LA(1) )
		{
		case IDENT:
		case SHARP:
		{
			{
			// An optional #prefix: in front of the symbol gives the rollback prefix. For example,
			// #r: Expr gives rollbackPrefix "r" and the symbol Expr.
			switch ( LA(1) )
			{
			case SHARP:
			{
				match(SHARP);
				rollbackPrefix = LT(1);
				match(IDENT);
				match(COLON);
				break;
			}
			case IDENT:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			id = LT(1);
			match(IDENT);
			{
			// Each of the following optional decorations is tried in turn. Its switch also lists
			// the tokens that may follow, so a decoration written out of order fails with
			// NoViableAltException.
			switch ( LA(1) )
			{
			case ANTIAP:
			{
				match(ANTIAP);
				exclusion = LT(1);
				match(IDENT);
				break;
			}
			case LBRACE:
			case SEMI:
			case IDENT:
			case LBRACKET:
			case LT_token:
			case LPAREN:
			case RPAREN:
			case PLUS:
			case BAR:
			case LITERAL_LIST:
			case LITERAL_SEP:
			case STAR:
			case QUESTION_QUESTION:
			case QUESTION:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			{
			switch ( LA(1) )
			{
			case LBRACE:
			case SEMI:
			case IDENT:
			case LBRACKET:
			case LPAREN:
			case RPAREN:
			case PLUS:
			case BAR:
			case LITERAL_LIST:
			case LITERAL_SEP:
			case STAR:
			case QUESTION_QUESTION:
			case QUESTION:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			{
				break;
			}
			case LT_token:
			{
				role=roleDef();
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			{
			// Role parameters in braces go through roleParam, which keeps the @ marker inside the
			// string.
			switch ( LA(1) )
			{
			case LBRACE:
			{
				match(LBRACE);
				roleParam(roleParams);
				{ // ( ... )*
				for (;;)
				{
					if ((LA(1)==COMMA))
					{
						match(COMMA);
						roleParam(roleParams);
					}
					else
					{
						goto _loop193_breakloop; // early exit
					}
				}
 _loop193_breakloop:;
				}    // ( ... )*
				match(RBRACE);
				break;
			}
			case SEMI:
			case IDENT:
			case LBRACKET:
			case LPAREN:
			case RPAREN:
			case PLUS:
			case BAR:
			case LITERAL_LIST:
			case LITERAL_SEP:
			case STAR:
			case QUESTION_QUESTION:
			case QUESTION:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			{
			switch ( LA(1) )
			{
			case LBRACKET:
			{
				match(LBRACKET);
				param(elementParams);
				{ // ( ... )*
				for (;;)
				{
					if ((LA(1)==COMMA))
					{
						match(COMMA);
						param(elementParams);
					}
					else
					{
						goto _loop197_breakloop; // early exit
					}
				}
 _loop197_breakloop:;
				}    // ( ... )*
				match(RBRACKET);
				break;
			}
			case SEMI:
			case IDENT:
			case LPAREN:
			case RPAREN:
			case PLUS:
			case BAR:
			case LITERAL_LIST:
			case LITERAL_SEP:
			case STAR:
			case QUESTION_QUESTION:
			case QUESTION:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			
			// The choice between a terminal and a nonterminal reference depends only on the name
			// text, via Symbol.IsTerminalName.
			if (JetBrains.MelbeTra.PsiGen.Symbol.IsTerminalName(id.getText()))
			    res = new TerminalRule(g.GetTerminal(id.getText()), rollbackPrefix != null ? rollbackPrefix.getText() : null, role,
			        (exclusion == null) ? null : exclusion.getText()
			    );
			else
			{
			    symbol = g.GetNonterminal(id.getText());
			    res = new NonterminalRule(symbol, rollbackPrefix != null ? rollbackPrefix.getText() : null, elementParams.ToArray(),
			        role, roleParams.ToArray());
			}
			
			// The rule's SourceLine is the line of the symbol name, not of a preceding # prefix.
			res.SourceLine = id.getLine();
			
			break;
		}
		// &name builds a PhantomRule from the name text and an optional role. Its SourceLine is
		// the name's line.
		case AMPERSAND:
		{
			match(AMPERSAND);
			round = LT(1);
			match(IDENT);
			{
			switch ( LA(1) )
			{
			case LT_token:
			{
				role=roleDef();
				break;
			}
			case SEMI:
			case IDENT:
			case LPAREN:
			case RPAREN:
			case PLUS:
			case BAR:
			case LITERAL_LIST:
			case LITERAL_SEP:
			case STAR:
			case QUESTION_QUESTION:
			case QUESTION:
			case EXCLAMATION:
			case SHARP:
			case AMPERSAND:
			case LITERAL_errorIfNonNull:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			res = new PhantomRule(round.getText(), role);
			res.SourceLine = round.getLine();
			
			break;
		}
		// Needs at least one parameter name before the colon, then exactly one string literal. The
		// literal's line becomes the SourceLine.
		case LITERAL_errorIfNonNull:
		{
			match(LITERAL_errorIfNonNull);
			match(LBRACKET);
			param(elementParams);
			{ // ( ... )*
			for (;;)
			{
				if ((LA(1)==COMMA))
				{
					match(COMMA);
					param(elementParams);
				}
				else
				{
					goto _loop224_breakloop; // early exit
				}
			}
 _loop224_breakloop:;
			}    // ( ... )*
			match(COLON);
			cnt = LT(1);
			match(STRING_LITERAL);
			match(RBRACKET);
			res = new ErrorIfNonNullRule(elementParams.ToArray(), cnt.getText());
			res.SourceLine = cnt.getLine();
			
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
		return res;
	}
	
	/// <summary>
	/// Adds one identifier to l, for element parameter lists and errorIfNonNull.
	/// </summary>
	public void param(List<string> l) //throws RecognitionException, TokenStreamException
{
		IToken  n = null;
		
		n = LT(1);
		match(IDENT);
		l.Add(n.getText());
	}
	
	public void namedParam(List<JetBrains.MelbeTra.PsiGen.Role.NamedParameter> namedParams) //throws RecognitionException, TokenStreamException
{
		IToken  nn1 = null;
		IToken  nn2 = null;
		IToken  at = null;
		IToken  nn3 = null;
		
		nn1 = LT(1);
		match(IDENT);
		match(EQ);
		{
		switch ( LA(1) )
		{
		case STRING_LITERAL:
		{
			nn2 = LT(1);
			match(STRING_LITERAL);
			namedParams.Add(new JetBrains.MelbeTra.PsiGen.Role.NamedParameter(nn1.getText(), nn2.getText(), false));
			break;
		}
		case AT:
		{
			at = LT(1);
			match(AT);
			nn3 = LT(1);
			match(IDENT);
			namedParams.Add(new JetBrains.MelbeTra.PsiGen.Role.NamedParameter(nn1.getText(), nn3.getText(), true));
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		}
	}
	
	public void roleParam(List<string> l) //throws RecognitionException, TokenStreamException
{
		IToken  at = null;
		IToken  n = null;
		IToken  m = null;
		
		string str;
		
		
		switch ( LA(1) )
		{
		case AT:
		case IDENT:
		{
			{
			switch ( LA(1) )
			{
			case AT:
			{
				at = LT(1);
				match(AT);
				break;
			}
			case IDENT:
			{
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
			}
			n = LT(1);
			match(IDENT);
			
			str = n.getText();
			if (at != null)
			    str = "@" + str;
			    
			l.Add(str);
			
			break;
		}
		case STRING_LITERAL:
		{
			m = LT(1);
			match(STRING_LITERAL);
			l.Add(m.getText());
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
	}
	
	
	private void initializeFactory()
	{
	}
	/// <summary>
	/// Supplies the word array for tokenSet_0_. It is called once, while the static fields
	/// initialise.
	/// </summary>
	private static long[] mk_tokenSet_0_()
	{
		long[] data = { 559572253700784128L, 0L};
		return data;
	}
	private static long[] mk_tokenSet_1_()
	{
		long[] data = { 1125899906842624L, 233233908236288L, 0L, 0L};
		return data;
	}
	
	/// <summary>
	/// Display names indexed by token type code, with each name wrapped in quotes. Keywords appear
	/// as their text and other tokens as their constant names. Codes 0 and 2 have no constant in
	/// this class and get the names "&lt;0&gt;" and "&lt;2&gt;".
	/// </summary>
	public static readonly string[] tokenNames_ = new string[] {
		"\"<0>\"",
		"\"EOF\"",
		"\"<2>\"",
		"\"NULL_TREE_LOOKAHEAD\"",
		"\"options\"",
		"\"LBRACE\"",
		"\"parserClassName\"",
		"\"EQ\"",
		"\"STRING_LITERAL\"",
		"\"SEMI\"",
		"\"acceptModifier\"",
		"\"namespaceImports\"",
		"\"parserPackage\"",
		"\"psiInterfacePackageName\"",
		"\"tokenTypePackageName\"",
		"\"psiStubsPackageName\"",
		"\"psiStubsBaseClass\"",
		"\"tokenTypeBeforeFirst\"",
		"\"tokenTypeFirst\"",
		"\"tokenTypeLast\"",
		"\"elementTypeBeforeFirst\"",
		"\"tokenClassName\"",
		"\"tokenTypePrefix\"",
		"\"tokenTypeBaseIndex\"",
		"\"INT_LITERAL\"",
		"\"elementTypePrefix\"",
		"\"visitorClassName\"",
		"\"visitorMethodSuffix\"",
		"\"visitorSuperClassName\"",
		"\"customImplPackage\"",
		"\"customInterfacePackage\"",
		"\"defaultErrorHandling\"",
		"\"disableReflection\"",
		"\"parserTargetSubdir\"",
		"\"tokenTypeTargetSubdir\"",
		"\"psiInterfacesTargetSubdir\"",
		"\"psiStubsTargetSubdir\"",
		"\"testTargetSubdir\"",
		"\"semanticVisitorClassName\"",
		"\"hierarchicalSemanticVisitorClassName\"",
		"\"separateHierarchies\"",
		"\"tokenBitsetThreshold\"",
		"\"suppressVisitor\"",
		"\"elementTypeBaseClass\"",
		"\"publicChildRolePrefix\"",
		"\"publicChildRoleClass\"",
		"\"generateWorkingPsi\"",
		"\"parserMessagesClass\"",
		"\"RBRACE\"",
		"\"paths\"",
		"\"IDENT\"",
		"\"interfaces\"",
		"\"DOT\"",
		"\"token\"",
		"\"private\"",
		"\"abstract\"",
		"\"interface\"",
		"\"errorhandling\"",
		"\"noerrorhandling\"",
		"\"COMMA\"",
		"\"LBRACKET\"",
		"\"RBRACKET\"",
		"\"COLON\"",
		"\"LT_token\"",
		"\"SLASH\"",
		"\"GT\"",
		"\"get\"",
		"\"methodName\"",
		"\"path\"",
		"\"isCached\"",
		"\"returnType\"",
		"\"hidden\"",
		"\"extras\"",
		"\"customImpl\"",
		"\"customInterface\"",
		"\"customVisit\"",
		"\"customNavigator\"",
		"\"customConstructor\"",
		"\"customToString\"",
		"\"interfaceName\"",
		"\"elementType\"",
		"\"elementTypeSet\"",
		"\"stubBase\"",
		"\"fakeStub\"",
		"\"result\"",
		"\"multilevel\"",
		"\"LPAREN\"",
		"\"RPAREN\"",
		"\"interfaceBaseName\"",
		"\"customFollows\"",
		"\"customParseFunction\"",
		"\"noInternalParseFunction\"",
		"\"hasSemanticInterface\"",
		"\"noInterface\"",
		"\"parsingContext\"",
		"\"expectedSymbol\"",
		"\"overrideGetters\"",
		"\"righta\"",
		"\"PLUS\"",
		"\"MINUS\"",
		"\"BAR\"",
		"\"LIST\"",
		"\"SEP\"",
		"\"STAR\"",
		"\"QUESTION_QUESTION\"",
		"\"QUESTION\"",
		"\"EXCLAMATION\"",
		"\"AT\"",
		"\"SHARP\"",
		"\"ANTIAP\"",
		"\"AMPERSAND\"",
		"\"errorIfNonNull\"",
		"\"COMMENT\"",
		"\"MULTILINE_COMMENT\"",
		"\"WS\"",
		"\"DIGIT\"",
		"\"LO_ALPHA\"",
		"\"UP_ALPHA\"",
		"\"ALPHA\""
	};
	
	/// <summary>
	/// Used by grammar() and interfacesSection() to decide whether another nonterminal definition
	/// starts at LA(1). The set is static and read-only, so all parser instances share it.
	/// </summary>
	public static readonly antlr.collections.impl.BitSet tokenSet_0_ = new antlr.collections.impl.BitSet(mk_tokenSet_0_());
	/// <summary>
	/// Used by rule25 to decide whether another sequence element follows the one just parsed.
	/// </summary>
	public static readonly antlr.collections.impl.BitSet tokenSet_1_ = new antlr.collections.impl.BitSet(mk_tokenSet_1_());
}
