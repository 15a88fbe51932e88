using System.Resources;

namespace SyteRiaPluginR17.SyteRiaPlugin.Helpers
{
    /// <summary>
    /// Texts of the plug-in's prompts, looked up by key in its string resource (Strings.resx).
    /// </summary>
    internal static class Strings
    {
        static readonly ResourceManager resources = new ResourceManager(typeof(Strings));

        public static string Lng(string key)
        {
            return resources.GetString(key);
        }
    }
}
