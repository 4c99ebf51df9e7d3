// Node-type set listing the constants of the given leaf types.
public static readonly NodeTypeSet $eltype = new NodeTypeSet(new int[] {
#foreach($t in $leaftypes)
      ${eltypeinterface}.${t},
#end
    });
