// Expands to the message name alone.
$name
