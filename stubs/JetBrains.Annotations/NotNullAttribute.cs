// Stand-in for the one attribute PsiGen uses from JetBrains.Annotations (the package is its maker's):
// a marker with no behaviour.
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class NotNullAttribute : Attribute
  {
  }
}
