// Parses the optional sub-rule only when the current token can start it.
$gettokentype
if ($lookahead)
{
  $subrule
}
