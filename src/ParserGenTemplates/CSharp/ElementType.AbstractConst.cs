// Gives this element-type constant another constant's value.
public const int $constname = $othername;
