// True when the current child has exactly this node type.
current.NodeType == $type
