// Tests the getter's result; a result of another type becomes null and is skipped.
Test${type}(((${truetype}) node).${get}() as $fqsourcetype);
