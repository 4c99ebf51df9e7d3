// The error phantom and tree-add steps run only when the condition holds.
if ($condition)
{
  $errphantom
  $treeadd
}
