/*
 * A Velocity context preloaded with the visit-method prefix under "visitprefix", read when the
 * context is constructed.
 */
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public class MyVelocityContext : VelocityContext
  {
    public MyVelocityContext()
    {
      Put("visitprefix", EnvironmentNames.VisitMethodPrefix);
    }
  }
}
