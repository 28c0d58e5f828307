// Stand-in for GetUnityYAMLMergeInstallationPath of the client core (Codice.Client.Common): where the Unity
// editor installs its YAML merge tool.
namespace Codice.Client.Common
{
    public static class GetUnityYAMLMergeInstallationPath
    {
        public static string ForMacOs()
        {
            return "/Applications/Unity/Unity.app/Contents/Tools/UnityYAMLMerge";
        }

        public static string ForWindows()
        {
            return @"C:\Program Files\Unity\Editor\Data\Tools\UnityYAMLMerge.exe";
        }
    }
}
