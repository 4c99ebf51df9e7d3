if (next != null && ($lookahead))
      {
#if($match == "yes")
        if (param == null) RemoveChild(next);
        else ReplaceChild(next, (TreeElement) param);
      }
      else if (param != null)
      {
        AddChildBefore((TreeElement) param, next);
      }
      return param;
#elseif($create == "yes" && $cancreate)
        next = next.NextSibling;
      }
      else
      {
        AddChildBefore(CreateElement($eltype), next);
      }
#else
        next = next.NextSibling;
      }
#end
