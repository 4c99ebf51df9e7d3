{
        var parent = node.Parent as ${type};
        if (parent == null || parent.GetChildRole(node) != ${type}.${role})
#if($multiple == "yes")
          return JetBrains.MelbeTra.Psi.Tree.TreeNode${collectionType}<$returntype>.Empty;
#else
          return null;
#end
        node = parent;
      }
