if (${typeset}[current.NodeType])
      {
$rolecheck
