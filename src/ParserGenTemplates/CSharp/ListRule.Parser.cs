// Parses one element, then separator and element pairs while the lookahead holds.
$subrule1
$gettokentype
while ($lookahead)
{
  $seprule
  $labnull
  $subrule2
  $gettokentype
}
