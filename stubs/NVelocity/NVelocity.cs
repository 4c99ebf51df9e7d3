// Stand-in for NVelocity (the .NET port of Apache Velocity), written for PsiGen: only the members PsiGen calls.
// Templates are read as manifest resources through the loader the engine properties name; the template
// language is the subset in Template.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Commons.Collections;
using NVelocity.Exception;
using NVelocity.Runtime.Resource.Loader;

namespace Commons.Collections
{
  public class ExtendedProperties
  {
    private readonly Dictionary<string, object> myValues = new Dictionary<string, object>();

    public void AddProperty(string key, object token)
    {
      myValues[key] = token;
    }

    internal string GetString(string key)
    {
      object value;
      return myValues.TryGetValue(key, out value) ? Convert.ToString(value) : null;
    }
  }
}

namespace NVelocity
{
  public class VelocityContext
  {
    private Dictionary<string, object> myValues = new Dictionary<string, object>();

    /// <summary>
    /// A null value removes the key, so the reference counts as absent.
    /// </summary>
    public void Put(string key, object value)
    {
      if (value == null)
      {
        myValues.Remove(key);
      }
      else
      {
        myValues[key] = value;
      }
    }

    internal object Get(string key)
    {
      object value;
      return myValues.TryGetValue(key, out value) ? value : null;
    }

    public object Clone()
    {
      var clone = (VelocityContext) MemberwiseClone();
      clone.myValues = new Dictionary<string, object>(myValues);
      return clone;
    }
  }
}

namespace NVelocity.Exception
{
  public class ResourceNotFoundException : System.Exception
  {
    public ResourceNotFoundException(string message) : base(message)
    {
    }
  }
}

namespace NVelocity.Runtime.Resource.Loader
{
  public abstract class ResourceLoader
  {
    /// <summary>
    /// prefix is "&lt;loader name&gt;.resource.loader.", the start of this loader's property keys.
    /// </summary>
    internal abstract void Init(ExtendedProperties properties, string prefix);

    /// <summary>
    /// Returns null when the resource does not exist.
    /// </summary>
    internal abstract Stream GetResourceStream(string name);
  }

  public class AssemblyResourceLoader : ResourceLoader
  {
    private Assembly myAssembly;

    internal override void Init(ExtendedProperties properties, string prefix)
    {
      myAssembly = Assembly.Load(properties.GetString(prefix + "assembly"));
    }

    internal override Stream GetResourceStream(string name)
    {
      return myAssembly.GetManifestResourceStream(name);
    }
  }
}

namespace NVelocity.App
{
  public class VelocityEngine
  {
    private readonly ResourceLoader myLoader;
    private readonly Dictionary<string, Template> myTemplates = new Dictionary<string, Template>();

    /// <summary>
    /// Uses the first loader named by "resource.loader" and the class in "&lt;name&gt;.resource.loader.class".
    /// </summary>
    public VelocityEngine(ExtendedProperties p)
    {
      string name = p.GetString("resource.loader").Split(',')[0].Trim();
      string prefix = name + ".resource.loader.";
      myLoader = (ResourceLoader) Activator.CreateInstance(Type.GetType(p.GetString(prefix + "class"), true));
      myLoader.Init(p, prefix);
    }

    public Template GetTemplate(string name)
    {
      lock (myTemplates)
      {
        Template template;
        if (!myTemplates.TryGetValue(name, out template))
        {
          Stream stream = myLoader.GetResourceStream(name);
          if (stream == null)
          {
            throw new ResourceNotFoundException("Unable to find resource '" + name + "'");
          }
          using (var reader = new StreamReader(stream))
          {
            template = new Template(name, reader.ReadToEnd());
          }
          myTemplates.Add(name, template);
        }
        return template;
      }
    }
  }
}
