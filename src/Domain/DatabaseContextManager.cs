using Microsoft.Extensions.Configuration;

namespace ERP.Domain
{
    public class ConnectionStringsManager
    {
        public string SelectedConnectionString { get; set; }
    }

    /// <summary>
    /// Holds the connection string that every database context of the run is built from.
    /// </summary>
    public static class DatabaseContextManager
    {
        public static ConnectionStringsManager ConnectionStringsManager { get; private set; }

        public static void InitConnectionsStrings()
        {
            ConnectionStringsManager = new ConnectionStringsManager()
            {
                SelectedConnectionString = AppSettings.Configuration.GetConnectionString("ErpDatabase")
            };
        }
    }
}
