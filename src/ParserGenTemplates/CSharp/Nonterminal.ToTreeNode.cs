// Explicit interface method that returns this node itself.
$sourceInterface ${semanticInterface}.ToTreeNode()
    {
      return this;
    }
