// Parses the sub-rule zero or more times while the lookahead holds.
$gettokentype
while ($lookahead)
{
  $labnull
  $subrule
  $gettokentype
}
