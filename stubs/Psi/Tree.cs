// Stand-in for the host's tree framework (JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree), which PsiGen's
// generated code targets and which does not ship with PsiGen: only the members the generated code calls.
// A composite keeps its children as a sibling list and finds them by the role its GetChildRole gives.
using System.Collections.Generic;
using JetBrains.MelbeTra.Psi.Tree;

namespace JetBrains.MelbeTra.Psi.ExtensionsAPI.Tree
{
  public abstract class TreeElement
  {
    public abstract int NodeType { get; }

    public CompositeElement Parent { get; internal set; }

    public TreeElement NextSibling { get; internal set; }

    internal TreeElement PrevSibling { get; set; }
  }

  /// <summary>
  /// A token: a leaf with its type and text.
  /// </summary>
  public class LeafElement : TreeElement, ITokenNode
  {
    private readonly int myType;

    public LeafElement(int type, string text)
    {
      myType = type;
      Text = text;
    }

    public override int NodeType
    {
      get { return myType; }
    }

    public string Text { get; }

    public override string ToString()
    {
      return Text;
    }
  }

  public abstract class CompositeElement : TreeElement
  {
    public TreeElement FirstChild { get; private set; }

    public TreeElement LastChild { get; private set; }

    /// <summary>
    /// A token of the given type with no text, as a tree edit creates it.
    /// </summary>
    public static TreeElement CreateElement(int type)
    {
      return new LeafElement(type, "");
    }

    public void AddChild(TreeElement child)
    {
      AddChildBefore(child, null);
    }

    /// <summary>
    /// Inserts child before anchor; a null anchor appends it.
    /// </summary>
    public void AddChildBefore(TreeElement child, TreeElement anchor)
    {
      child.Parent = this;
      child.NextSibling = anchor;
      child.PrevSibling = anchor == null ? LastChild : anchor.PrevSibling;
      if (child.PrevSibling == null) FirstChild = child;
      else child.PrevSibling.NextSibling = child;
      if (anchor == null) LastChild = child;
      else anchor.PrevSibling = child;
      ResetCachedFields();
    }

    public void ReplaceChild(TreeElement oldChild, TreeElement newChild)
    {
      AddChildBefore(newChild, oldChild);
      RemoveChild(oldChild);
    }

    public void RemoveChild(TreeElement child)
    {
      if (child.PrevSibling == null) FirstChild = child.NextSibling;
      else child.PrevSibling.NextSibling = child.NextSibling;
      if (child.NextSibling == null) LastChild = child.PrevSibling;
      else child.NextSibling.PrevSibling = child.PrevSibling;
      child.Parent = null;
      child.NextSibling = child.PrevSibling = null;
      ResetCachedFields();
    }

    public virtual short GetChildRole(TreeElement child)
    {
      return 0;
    }

    protected virtual void ResetCachedFields()
    {
    }

    public TreeElement FindChildByRole(short role)
    {
      for (TreeElement child = FirstChild; child != null; child = child.NextSibling)
        if (GetChildRole(child) == role) return child;
      return null;
    }

    public TreeNodeCollection<T> FindChildrenByRole<T>(short role)
    {
      var result = new List<T>();
      for (TreeElement child = FirstChild; child != null; child = child.NextSibling)
        if (GetChildRole(child) == role && child is T item) result.Add(item);
      return new TreeNodeCollection<T>(result);
    }
  }

  /// <summary>
  /// A node that the parser puts where the input did not fit the grammar.
  /// </summary>
  public class ErrorElement : CompositeElement
  {
    public const int ERROR_ELEMENT = -1;

    public ErrorElement(string message)
    {
      ErrorDescription = message;
    }

    public string ErrorDescription { get; }

    public override int NodeType
    {
      get { return ERROR_ELEMENT; }
    }
  }

  public class NodeTypeSet
  {
    private readonly HashSet<int> myTypes;

    public NodeTypeSet(int[] types)
    {
      myTypes = new HashSet<int>(types);
    }

    public bool this[int type]
    {
      get { return myTypes.Contains(type); }
    }
  }
}
