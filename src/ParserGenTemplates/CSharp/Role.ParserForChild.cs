// A failing child keeps its partial tree and adds an error element, without rethrowing.
try
{
  $childparser
}
catch (SyntaxError e)
{
  if (e.ParsingResult != null) AddChild(result, e.ParsingResult);
  AddChild(result, CreateErrorElement("$errmsg"));
}
