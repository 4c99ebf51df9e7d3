// Empty virtual visit; subclasses can override it.
public virtual void ${visitprefix}${visit}($type param) { }
