/*
 * Keeps one static NVelocity engine that loads templates as embedded resources from the executing
 * assembly. GetInstance returns null until init has run, and each init call replaces the engine.
 */
using System;
using System.Reflection;
using Commons.Collections;
using NVelocity.App;
using NVelocity.Runtime.Resource.Loader;

namespace JetBrains.MelbeTra.PsiGen.Generator
{
  public class MyVelocity
  {
    /// <summary>
    /// Same as calling init with a null template path.
    /// </summary>
    public static void init()
    {
      init(null);
    }

    private static VelocityEngine ourEngine;

    /// <summary>
    /// Builds a comma-separated list, so "" plus "a" gives "a" and "a" plus "b" gives "a, b".
    /// </summary>
    private static string append(string list, string value)
    {
      if (list.Equals(""))
      {
        return value;
      }
      return list + ", " + value;
    }

    public static void init(string templatePath)
    {
      ExtendedProperties p = new ExtendedProperties();

      p.AddProperty("resource.loader", "assembly");
      p.AddProperty("assembly.resource.loader.class", "NVelocity.Runtime.Resource.Loader.AssemblyResourceLoader, NVelocity");
      // The assembly is identified by its simple name, so template resources must be embedded in
      // the assembly that contains this code.
      p.AddProperty("assembly.resource.loader.assembly", Assembly.GetExecutingAssembly().GetName().Name);

      ourEngine = new VelocityEngine(p);
    }

    public static VelocityEngine GetInstance()
    {
      return ourEngine;
    }
  }
}
