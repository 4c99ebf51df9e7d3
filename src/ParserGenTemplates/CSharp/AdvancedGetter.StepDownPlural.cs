// Runs the next step once for each child found in this role.
foreach (TreeElement node$currInd in ((${type}) node$prevInd).FindChildrenByRole<TreeElement>(${type}.${role}))
      {
        $nextstep
      }
