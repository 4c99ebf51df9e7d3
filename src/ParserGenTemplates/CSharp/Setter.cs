// Starts at the first child and lets the rule place param.
public $type ${name}($type param)
    {
      TreeElement next = FirstChild;
      $rule
      return param;
    }
