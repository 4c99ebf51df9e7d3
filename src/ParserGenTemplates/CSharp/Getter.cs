public $modifier $returntype ${name}()
    {
#if($cached == "yes")
      if (!${cacheName}Valid)
      {
        $cacheName = ($elemreturntype) FindChildByRole($const);
        ${cacheName}Valid = true;
      }
      return $cacheName;
#else
      return ($elemreturntype) FindChildByRole($const);
#end
    }
