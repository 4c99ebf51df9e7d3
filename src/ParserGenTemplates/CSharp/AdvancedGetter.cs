#if($multiple == "yes")
public virtual JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<$returntype> ${name}()
#else
public virtual $returntype ${name}()
#end
    {
#if($cached == "yes")
      if (!${cacheName}Valid)
      {
        $cacheName = ${name}Uncached();
        ${cacheName}Valid = true;
      }
      return $cacheName;
    }

#if($multiple == "yes")
    private JetBrains.MelbeTra.Psi.Tree.TreeNodeCollection<$returntype> ${name}Uncached()
#else
    private $returntype ${name}Uncached()
#end
    {
#end
      TreeElement node = this;
$body
    }
#if($multiple == "yes")

    public virtual JetBrains.MelbeTra.Psi.Tree.TreeNodeEnumerable<$returntype> ${name}Enumerable()
    {
      TreeElement node = this;
$bodyEnumerable
    }
#end
