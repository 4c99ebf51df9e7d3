public const int $constname = $index;
#if($elementTypeBaseClass && $elementTypeBaseClass != "")
    public sealed class $classname : $elementTypeBaseClass
    {
      public $classname() : base($constname, "$constname") { }
      public override CompositeElement Create() { return new ${stubname}(); }
    }
#end
