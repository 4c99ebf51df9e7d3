public $type ${name}($type param, $type anchor)
    {
#if($kind == "unsupported")
      throw new System.NotSupportedException();
#else
      TreeElement next = FirstChild;
      bool found = false;
      $!rule
      throw new System.ArgumentException("anchor is not a child of this node");
#end
    }
