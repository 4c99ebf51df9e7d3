public virtual void ${visitprefix}${visit}${visitsuffix}($type param)
    {
#if($customvisit != "")
      ${customvisit}(param);
#elseif($supervisit != "")
      ${visitprefix}${supervisit}${visitsuffix}(param);
#end
    }
