// The default visit does nothing and returns the default value of the return type.
public virtual TReturn ${visitprefix}${visit}($type param, TContext context) { return default(TReturn); }
