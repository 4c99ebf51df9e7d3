/*
 * Token type constants, with the first and last token type bounds.
 */
namespace $stubpackage
{
  public static class TokenType
  {
#foreach($c in $constlist)
    public const int $c;
#end
    public const int FIRST_TOKEN_TYPE = $firsttype;
    public const int LAST_TOKEN_TYPE = $lasttype;
  }
}
