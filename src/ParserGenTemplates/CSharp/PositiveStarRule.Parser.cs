// Parses the sub-rule at least once and repeats it while the lookahead holds.
do
{
  $labnull
  $subrule
  $gettokentype
}
while ($lookahead);
