// Tries the optional part; a syntax error rolls back to the mark.
$gettokentype
if ($lookahead)
{
  var $mark = Mark(result);
  try
  {
    $subrule
  }
  catch (SyntaxError)
  {
    Rollback($mark);
  }
}
