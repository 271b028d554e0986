/*
 * Process-wide static settings: a lite-version flag plus the application's folder and name.
 */
namespace Modules.Core
{
  public class ModulesContext
  {
      public static bool IsLiteVersion { get; set; }

      public static string ApplicationFolder { get; set; }

      public static string ApplicationName { get; set; }
  }
}
