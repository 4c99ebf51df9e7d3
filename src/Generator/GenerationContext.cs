/*
 * Pairs a CodeWriter with an NVelocity context so that generation steps share one output target
 * and one set of template variables. The one-argument constructor starts with a new, empty
 * VelocityContext.
 */
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public class GenerationContext
  {
    private readonly CodeWriter myCodeWriter;
    private readonly VelocityContext myCommonContext;

    /// <summary>
    /// Both arguments are stored as given, so callers passing the same context share its variables.
    /// </summary>
    public GenerationContext(CodeWriter writer, VelocityContext context)
    {
      myCodeWriter = writer;
      myCommonContext = context;
    }

    public GenerationContext(CodeWriter writer)
    {
      myCodeWriter = writer;
      myCommonContext = new VelocityContext();
    }

    public CodeWriter getCodeWriter()
    {
      return myCodeWriter;
    }

    public VelocityContext getCommonContext()
    {
      return myCommonContext;
    }
  }
}
