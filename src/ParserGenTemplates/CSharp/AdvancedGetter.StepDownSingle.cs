// Takes the single child in this role; this path stops when it is absent.
var node$currInd = ((${type}) node$prevInd).FindChildByRole(${type}.${role});
      if (node$currInd != null)
      {
        $nextstep
      }
