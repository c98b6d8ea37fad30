using System;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Globalization;

namespace ERP.Database
{
    /// <summary>
    /// Code-first Entity Framework 6 model of the ERP database, kept in a SQLite file created by
    /// schema.sql (the SQLite provider cannot create it).
    /// </summary>
    [DbConfigurationType(typeof(ErpDatabaseConfiguration))]
    public class ErpDatabaseContainer : DbContext
    {
        static ErpDatabaseContainer()
        {
            System.Data.Entity.Database.SetInitializer<ErpDatabaseContainer>(null);
            SQLiteFunction.RegisterFunction(typeof(TruncateTimeFunction));
        }

        public ErpDatabaseContainer(string connectionString)
            : base(new SQLiteConnection(connectionString), true)
        {
        }

        public DbSet<ProductTransaction> ProductTransactions { get; set; }
        public DbSet<TransactionType> TransactionTypes { get; set; }
        public DbSet<Machine> Machines { get; set; }
        public DbSet<Supplier> Suppliers { get; set; }
        public DbSet<ExchangeRate> ExchangeRates { get; set; }
        public DbSet<AdditionalField> AdditionalFields { get; set; }
        public DbSet<PurchaseCatalogRow> PurchaseCatalogRows { get; set; }
        public DbSet<PurchaseOrderRow> PurchaseOrderRows { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<Deposit> Deposits { get; set; }
        public DbSet<Pallet> Pallets { get; set; }
        public DbSet<ProductSupplierReference> ProductSupplierReferences { get; set; }
        public DbSet<PaperTypeProductRange> PaperTypeProductRanges { get; set; }
        public DbSet<NotificationMessage> NotificationMessages { get; set; }
    }

    /// <summary>
    /// Registers System.Data.SQLite and its Entity Framework 6 provider in code.
    /// </summary>
    public class ErpDatabaseConfiguration : DbConfiguration
    {
        public ErpDatabaseConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }

    /// <summary>
    /// SQLite has no TruncateTime, which the provider emits for DbFunctions.TruncateTime: this
    /// gives the date part of a stored date as yyyy-MM-dd 00:00:00.
    /// </summary>
    [SQLiteFunction(Name = "TruncateTime", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class TruncateTimeFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is DBNull)
            {
                return null;
            }
            DateTime date = args[0] is DateTime dateTime ? dateTime : DateTime.Parse(Convert.ToString(args[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return date.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
