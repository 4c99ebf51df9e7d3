// Detaches param from its parent, which must not be null.
public void ${name}($type param)
    {
      ((TreeElement) param).Parent.RemoveChild((TreeElement) param);
    }
