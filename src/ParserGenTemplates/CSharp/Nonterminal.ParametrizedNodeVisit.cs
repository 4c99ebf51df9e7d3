public virtual TReturn ${visitprefix}${visit}${visitsuffix}($type param, TContext context)
    {
#if($customvisit != "")
      return ${customvisit}(param, context);
#elseif($supervisit != "")
      return ${visitprefix}${supervisit}${visitsuffix}(param, context);
#else
      return default(TReturn);
#end
    }
