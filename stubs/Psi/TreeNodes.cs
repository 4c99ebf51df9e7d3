// Stand-in for the host's tree interfaces and collections (JetBrains.MelbeTra.Psi.Tree) and its lexer
// interface (JetBrains.MelbeTra.Psi.Parsing), which PsiGen's generated code targets and which do not ship
// with PsiGen: only the members the generated code calls.
using System.Collections;
using System.Collections.Generic;
using JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree;

namespace JetBrains.MelbeTra.Psi.Tree
{
  public interface ITokenNode
  {
  }

  public class TreeNodeCollection<T> : IReadOnlyList<T>
  {
    private readonly List<T> myItems;

    public TreeNodeCollection(List<T> items)
    {
      myItems = items;
    }

    public int Count
    {
      get { return myItems.Count; }
    }

    public T this[int index]
    {
      get { return myItems[index]; }
    }

    public IEnumerator<T> GetEnumerator()
    {
      return myItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// The nodes reached from a node by a path of roles: the children in the first role, their children in
  /// the second, and so on, read when enumerated.
  /// </summary>
  public class TreeNodeEnumerable<T> : IEnumerable<T>
  {
    private readonly TreeElement myNode;
    private readonly short[] myRoles;

    public TreeNodeEnumerable(TreeElement node, params short[] roles)
    {
      myNode = node;
      myRoles = roles;
    }

    public IEnumerator<T> GetEnumerator()
    {
      IEnumerable<TreeElement> nodes = new[] { myNode };
      foreach (short role in myRoles)
        nodes = Children(nodes, role);
      foreach (TreeElement node in nodes)
        if (node is T item) yield return item;
    }

    private static IEnumerable<TreeElement> Children(IEnumerable<TreeElement> parents, short role)
    {
      foreach (TreeElement parent in parents)
        if (parent is CompositeElement composite)
          for (TreeElement child = composite.FirstChild; child != null; child = child.NextSibling)
            if (composite.GetChildRole(child) == role) yield return child;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}

namespace JetBrains.MelbeTra.Psi.Parsing
{
  public interface ILexer
  {
    /// <summary>
    /// The type of the current token; 0 at the end.
    /// </summary>
    int TokenType { get; }

    object CurrentPosition { get; set; }

    TreeElement CreateToken();

    void Advance();
  }
}
