// Tests each child the plural getter returns; a child of another type arrives as null.
foreach (var child in ((${truetype}) node).${get}()) Test${type}(child as $fqsourcetype);
