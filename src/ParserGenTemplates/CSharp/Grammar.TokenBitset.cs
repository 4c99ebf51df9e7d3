// Declares a node-type set built from the listed token type numbers.
public static readonly NodeTypeSet $name = new NodeTypeSet(new int[] {#foreach($t in $tokentypes) $t,#end });
