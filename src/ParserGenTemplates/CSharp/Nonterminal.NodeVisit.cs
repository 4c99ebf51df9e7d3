public virtual void ${visitprefix}${visit}${visitsuffix}($type param)
    {
#if($customvisit != "")
      ${visitprefix}${customvisit}${visitsuffix}(param);
#elseif($supervisit != "")
      ${visitprefix}${supervisit}${visitsuffix}(param);
#end
    }
