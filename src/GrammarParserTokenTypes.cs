/// <summary>
/// Holds the integer token-type ids of the grammar-description language as compile-time constants,
/// one name per token kind. A name with the LITERAL_ prefix stands for a keyword spelled as the
/// text after the prefix, so LITERAL_options is options and LITERAL_LIST is LIST. The other names
/// cover punctuation, string and integer literals, identifiers, comments, whitespace and letter or
/// digit classes. Every value is distinct.
/// </summary>
public class GrammarParserTokenTypes
{
    /// <summary>
    /// EOF takes 1 and the next name takes 3, so no constant in this class has the value 2.
    /// </summary>
    public const int EOF = 1;
    /// <summary>
    /// From here on, each id is one more than the one above it, through ALPHA at 118. Numeric order
    /// therefore follows declaration order, and comparisons should use the names rather than the
    /// numbers.
    /// </summary>
    public const int NULL_TREE_LOOKAHEAD = 3;
    /// <summary>
    /// The option keywords from LITERAL_parserClassName (6) to LITERAL_parserMessagesClass (47) sit
    /// between LBRACE (5) and RBRACE (48) in id order. These ids are positions only and carry no
    /// value of their own.
    /// </summary>
    public const int LITERAL_options = 4;
    public const int LBRACE = 5;
    public const int LITERAL_parserClassName = 6;
    public const int EQ = 7;
    /// <summary>
    /// STRING_LITERAL, and INT_LITERAL further down, name value tokens and not keywords, so they
    /// have no LITERAL_ prefix.
    /// </summary>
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
    /// <summary>
    /// IDENT is the token kind for plain names. Keywords that look like names get their own
    /// LITERAL_ ids instead of IDENT.
    /// </summary>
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
    /// <summary>
    /// Use LT_token exactly as named. It is a separate constant from LITERAL_token (53), even
    /// though both names contain the word token.
    /// </summary>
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
    /// <summary>
    /// LITERAL_LIST and LITERAL_SEP keep the upper-case spelling of their keywords, because the
    /// suffix is the keyword text itself.
    /// </summary>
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
    /// <summary>
    /// COMMENT, MULTILINE_COMMENT and WS also receive ids, even though they name layout rather than
    /// grammar content.
    /// </summary>
    public const int COMMENT = 112;
    public const int MULTILINE_COMMENT = 113;
    public const int WS = 114;
    /// <summary>
    /// DIGIT, LO_ALPHA, UP_ALPHA and ALPHA name character classes and close the numbering at 118.
    /// </summary>
    public const int DIGIT = 115;
    public const int LO_ALPHA = 116;
    public const int UP_ALPHA = 117;
    public const int ALPHA = 118;
}
