/*
 * Message texts are indexed by id; an id outside the array throws.
 */
namespace $package
{
  public static class ErrorMessages
  {
    private static readonly string[] ourMessages =
    {
#foreach($m in $messages)
      $m,
#end
    };

    public static string GetMessage(int id)
    {
      return ourMessages[id];
    }
  }
}
