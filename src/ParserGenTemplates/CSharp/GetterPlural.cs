public $modifier $returntype ${name}()
    {
#if($cached == "yes")
      if (!${cacheName}Valid)
      {
        $cacheName = FindChildrenByRole<$elemreturntype>($const);
        ${cacheName}Valid = true;
      }
      return $cacheName;
#else
      return FindChildrenByRole<$elemreturntype>($const);
#end
    }

    public $modifier $returntypeEnumerable ${nameEnumerable}()
    {
      return new $returntypeEnumerable(this, $const);
    }
