next.NodeType == $type
