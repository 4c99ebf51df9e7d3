// Stand-in for the host's generated child-role names (the public roles its own child-role class
// declares), which do not ship with PsiGen: the set is empty, so every role gets its own constant.
using System.Collections.Generic;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public static class GeneratedNames
  {
    private static readonly HashSet<string> ourPublicRoles = new HashSet<string>();

    public static bool IsPublicRole(string childRole)
    {
      return ourPublicRoles.Contains(childRole);
    }
  }
}
