// True when a next child exists and has this node type.
next != null && next.NodeType == $type
