// Casts the parameter to a tree element so that the body can walk from it.
public static $returntype ${name}($paramtype param)
    {
      TreeElement node = (TreeElement) param;
      $body
    }
