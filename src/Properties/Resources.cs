using System;
using System.Resources;

namespace TeltaTroEasyLoaderResources.Properties
{
    /// <summary>
    /// Holds the ResourceManager for the shared resource table, embedded from Resources.resx.
    /// </summary>
    public class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("TeltaTroEasyLoaderResources.Properties.Resources", typeof(Resources).Assembly);

        public static ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }
    }
}
