public virtual void ${visitprefix}${visit}${visitsuffix}($type param, TContext context)
    {
#if($customvisit != "")
      ${customvisit}(param, context);
#elseif($supervisit != "")
      ${visitprefix}${supervisit}${visitsuffix}(param, context);
#end
    }
