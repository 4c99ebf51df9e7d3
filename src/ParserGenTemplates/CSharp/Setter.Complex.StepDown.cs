// Moves to the child in the role; a null child or one of the wrong type returns param.
node = ((${type}) node).FindChildByRole(${type}.${role});
      if (!(node is $childtype)) return param;
