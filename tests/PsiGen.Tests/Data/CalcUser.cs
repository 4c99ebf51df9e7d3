// The user's classes that examples/calc.psi names, for the generated-code test, and a visitor that
// records what it visits.
using System.Collections.Generic;

namespace Calc
{
  public interface ICalcTreeNode
  {
  }
}

namespace Calc.Tree.Impl
{
  public static class ChildRole
  {
    public const short LAST = 100;
  }

  public class RecordingVisitor : Calc.Tree.CalcTreeVisitor
  {
    public readonly List<string> Visited = new List<string>();

    public override void VisitLetStatement(Calc.Tree.ILetStatement param)
    {
      Visited.Add(param.ToString());
    }
  }
}
