// Adds an error element, then skips tokens while the follow check holds.
private void $name(CompositeElement result, string message)
{
  int tokenType;
  AddChild(result, CreateErrorElement(message));
  $gettokentype
  while ($followcheck)
  {
    $skip
    $gettokentype
  }
}
