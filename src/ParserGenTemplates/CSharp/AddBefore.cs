// Inserts param just before anchor under anchor's parent, then returns param.
public $type ${name}($type param, $type anchor)
    {
#foreach($step in $stepsDown)
      $step
#end
      ((TreeElement) anchor).Parent.AddChildBefore((TreeElement) param, (TreeElement) anchor);
      return param;
    }
