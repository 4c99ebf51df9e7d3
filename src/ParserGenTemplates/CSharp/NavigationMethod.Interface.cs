// Tries each subtype navigator in turn and returns the first non-null result, or null.
public static $returntype ${name}($paramtype param)
    {
      $returntype result;
#foreach($c in $subtypeCalls)
      result = $c.NavigatorName.${name}(param);
      if (result != null) return result;
#end
      return null;
    }
