// Declares a getter that takes no arguments.
$type ${name}();
