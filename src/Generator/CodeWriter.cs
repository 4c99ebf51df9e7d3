using System;
using System.IO;
using NVelocity;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  /// <summary>
  /// Expands templates, looked up through TargetLanguage, into the writer or into a string.
  /// </summary>
  public class CodeWriter
  {
    private readonly TextWriter myWriter;

    public CodeWriter(TextWriter writer)
    {
      myWriter = writer;
    }

    public void ExpandTemplate(string name, VelocityContext context)
    {
      string resourceName = TargetLanguage.getTemplateName(name);
      if (resourceName == null)
      {
        throw new ArgumentException("Template not found: " + name);
      }
      MyVelocity.GetInstance().GetTemplate(resourceName).Merge(context ?? new VelocityContext(), myWriter);
    }

    /// <summary>
    /// Trailing line breaks are trimmed, so a template that renders no text gives "".
    /// </summary>
    public string ExpandTemplateToString(string name, VelocityContext context)
    {
      var writer = new StringWriter();
      new CodeWriter(writer).ExpandTemplate(name, context);
      return writer.ToString().TrimEnd('\r', '\n');
    }

    public void Close()
    {
      myWriter.Close();
    }
  }
}
