// Creates a new element of this type and inserts it before next.
AddChildBefore(CreateElement($eltype), next);
