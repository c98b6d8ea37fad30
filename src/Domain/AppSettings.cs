using System;
using Microsoft.Extensions.Configuration;

namespace ERP.Domain
{
    /// <summary>
    /// Settings read from appsettings.json in the program's base folder. A key's sections are
    /// separated by ':'.
    /// </summary>
    public static class AppSettings
    {
        private static readonly Lazy<IConfigurationRoot> _configuration = new Lazy<IConfigurationRoot>(() =>
            new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: false)
                .Build());

        public static IConfigurationRoot Configuration { get { return _configuration.Value; } }

        public static T GetValue<T>(string key)
        {
            return Configuration.GetValue<T>(key);
        }

        public static string GetValue(string key)
        {
            return Configuration[key];
        }
    }
}
