$header
{
#if($private != "yes")
  CompositeElement result = null;
#end
  TreeElement tempParsingResult = null;
  int tokenType;
#foreach($l in $labels)
  TreeElement $l = null;
#end
#if($context != "")
  myContexts.Push(ParsingContext.$context);
#end
  try
  {
    $parserbody
#if($errhandling == "yes")
    $gettokentype
    if ($followcheck)
    {
      $followfail
    }
#end
  }
  catch (SyntaxError e)
  {
#if($phantoms == "yes")
    if ($firstphantom != null && ${firstphantom}.Parent == null)
    {
#foreach($p in $phantomlist)
      AddChild(result, $p);
#end
    }
#end
#if($errhanging)
    $errhanging
#end
#if($errhandling == "yes")
    ${errhandler}(result, e.Message);
#else
    throw;
#end
  }
#if($context != "")
  finally
  {
    myContexts.Pop();
  }
#end
#if($ifaceparser == "yes")
  return tempParsingResult;
#elseif($private != "yes")
  return result;
#end
}
