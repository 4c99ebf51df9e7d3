#if($optional == "yes")
if ($name != null)
#end
{
  tempParsingResult = $name;
  $treeadd
}
