// Creates an empty parent element, lets $body add its children, and returns it cast to the parent
// type.
public static $parenttype Create${parent}With$!{child}($childtype child)
    {
      CompositeElement parent = ElementFactory.CreateCompositeElement(${stubpackage}.ElementType.${eltype});
      $body
      return ($parenttype) parent;
    }
