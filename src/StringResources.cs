using System;

namespace TeltaTroEasyLoaderResources
{
    /// <summary>
    /// Looks up strings in the shared resource table, Properties/Resources.resx.
    /// </summary>
    public static class StringResources
    {
        public static string GetStringResource(string key)
        {
            return Properties.Resources.ResourceManager.GetString(key);
        }
    }
}
