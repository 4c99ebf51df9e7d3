// Walks the optional sub-rule only when its lookahead matches the current child.
if ($lookahead)
{
  $subrule
}
