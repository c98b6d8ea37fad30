/*
 * Entity classes that ErpDatabaseContainer maps to tables: every class is keyed by its Id property
 * by convention, and a relationship is mapped wherever a foreign-key property sits beside a
 * navigation or collection that Entity Framework can pair with it. Types with no DbSet, such as
 * ProductTransactionRow, PurchaseCatalog or PaperType, are still mapped because a navigation
 * reaches them from a set. No navigation is virtual, so nothing loads lazily: related rows arrive
 * only through Include or explicit loading, and an unloaded collection keeps the empty list its
 * initialiser creates. Nullable ids give optional relationships, non-nullable ones required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ERP.Database
{
    // Entities of the ERP database, with only the members this program uses and the keys their
    // navigations need. Table names are Entity Framework's pluralised class names (schema.sql).

    public class ProductTransaction
    {
        public int Id { get; set; }
        /// <summary>
        /// GoodReceipt.Send uses this as receipt number, delivery message number and base name of
        /// the files it writes, so characters not allowed in a file name make that send throw.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// GoodReceipt.Send takes only the day from here; the time it sends is the clock's.
        /// </summary>
        public DateTime DocumentDate { get; set; }
        public bool IsDeleted { get; set; }
        public int StateId { get; set; }
        /// <summary>
        /// Needed because neither convention name, StateIdComboBoxItemId nor ComboBoxItemId,
        /// matches StateId; without it Entity Framework would add a column of its own for this
        /// navigation and leave StateId unrelated.
        /// </summary>
        [ForeignKey("StateId")]
        public ComboBoxItem StateIdComboBoxItem { get; set; }
        public int TransactionTypeId { get; set; }
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Non-nullable, so the deposit is required, while HolderDepositId is optional; both point
        /// at Deposit and are paired by navigation name plus Id, as HolderDeposit with
        /// HolderDepositId.
        /// </summary>
        public int DepositId { get; set; }
        public Deposit Deposit { get; set; }
        public int? HolderDepositId { get; set; }
        public Deposit HolderDeposit { get; set; }
        public int? SupplierId { get; set; }
        public Supplier Supplier { get; set; }
        public int? CustomerId { get; set; }
        public Customer Customer { get; set; }
        /// <summary>
        /// A second, independent link to Customer, paired with InvoiceCustomer by the same naming
        /// rule.
        /// </summary>
        public int? InvoiceCustomerId { get; set; }
        public Customer InvoiceCustomer { get; set; }
        public int? MachineId { get; set; }
        public Machine Machine { get; set; }
        public int? PaymentMethodId { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public int? DeadlineId { get; set; }
        public Deadline Deadline { get; set; }
        public int? CarriageTypeId { get; set; }
        public CarriageType CarriageType { get; set; }
        public int? TransportTypeId { get; set; }
        public TransportType TransportType { get; set; }
        public int? CurrencyId { get; set; }
        public Currency Currency { get; set; }
        public int? CarrierId { get; set; }
        public Carrier Carrier { get; set; }
        /// <summary>
        /// SubCarrier pairs with SubCarrierId the same way, giving two separate optional links to
        /// Carrier.
        /// </summary>
        public int? SubCarrierId { get; set; }
        public Carrier SubCarrier { get; set; }
        public int? SalesAgentId { get; set; }
        public SalesAgent SalesAgent { get; set; }
        public int? DestinationId { get; set; }
        public Destination Destination { get; set; }
        public int? PlantId { get; set; }
        public Plant Plant { get; set; }
        public decimal Discount1 { get; set; }
        public decimal Discount2 { get; set; }
        public decimal ExchangeRateValue { get; set; }
        /// <summary>
        /// A transaction read without Include(x =&gt; x.ProductTransactionRows) keeps this empty
        /// list, so GoodReceipt.Send on it reports a total weight of 0.
        /// </summary>
        public ICollection<ProductTransactionRow> ProductTransactionRows { get; set; } = new List<ProductTransactionRow>();
        /// <summary>
        /// Filled from PalletMovement rows whose ProductTransactionId points here; PalletMovement
        /// has no navigation back.
        /// </summary>
        public ICollection<PalletMovement> PalletMovements { get; set; } = new List<PalletMovement>();
    }

    public class ProductTransactionRow
    {
        public int Id { get; set; }
        /// <summary>
        /// Paired with both the navigation below and ProductTransaction.ProductTransactionRows, so
        /// adding a row to that collection sets this id when the context saves.
        /// </summary>
        public int ProductTransactionId { get; set; }
        public ProductTransaction ProductTransaction { get; set; }
        /// <summary>
        /// Flagged rows stay in their transaction's collection; GoodReceipt.Send leaves them out of
        /// its total, and any other sum over the collection must skip them too.
        /// </summary>
        public bool IsDeleted { get; set; }
        public bool IsSuspended { get; set; }
        public int RowNumber { get; set; }
        /// <summary>
        /// ProductCategoryId, ProductId, CertificationId and the measure-unit ids below have no
        /// navigation, so no relationship is mapped and each is just a stored number.
        /// </summary>
        public int? ProductCategoryId { get; set; }
        public int ProductId { get; set; }
        public int? CertificationId { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        /// <summary>
        /// Non-nullable here but nullable on Product, so copying a product's dimensions into a row
        /// needs a value in place of null.
        /// </summary>
        public decimal Dimension1 { get; set; }
        public decimal Dimension2 { get; set; }
        public decimal Dimension3 { get; set; }
        public decimal? Grammage { get; set; }
        /// <summary>
        /// GoodReceipt.Send sums this over undeleted rows as net weight in kilograms.
        /// </summary>
        public decimal MainQuantity { get; set; }
        public int? MainMeasureUnitId { get; set; }
        public decimal AlternativeQuantity { get; set; }
        public int? AlternativeMeasureUnitId { get; set; }
        public decimal InvoiceQuantity { get; set; }
        public int? InvoiceMeasureUnitId { get; set; }
        public int UdcNumber { get; set; }
        public decimal ValuePerUnit { get; set; }
        public decimal InvoiceValuePerUnit { get; set; }
        /// <summary>
        /// Paired by the convention ProductTransactionRow plus Id with
        /// ProductTransactionRowPallet.ProductTransactionRowId, since that class has no navigation
        /// back.
        /// </summary>
        public ICollection<ProductTransactionRowPallet> ProductTransactionRowPallets { get; set; } = new List<ProductTransactionRowPallet>();
    }

    public class ProductTransactionRowPallet
    {
        public int Id { get; set; }
        public int ProductTransactionRowId { get; set; }
        public int PalletId { get; set; }
        public Pallet Pallet { get; set; }
        public decimal Quantity { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Pallet
    {
        public int Id { get; set; }
        public string ExternalReference { get; set; }
        /// <summary>
        /// Utility.BuildSscc makes such a code from a pallet Id: with a 7-digit prefix, Id 42 is
        /// padded to 9 digits, giving 17 digits before the check digit, 18 in all.
        /// </summary>
        public string Sscc { get; set; }
        public string Barcode { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }
        public int? CertificationId { get; set; }
        public int DepositLocationId { get; set; }
        public bool HasBeenDownloaded { get; set; }
        public bool HasBeenPrinted { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Two optional links to ProductTransactionRow, told apart by navigation name; they are
        /// separate from ProductTransactionRow.ProductTransactionRowPallets, which goes through
        /// ProductTransactionRowPallet.
        /// </summary>
        public int? InboundProductTransactionRowId { get; set; }
        public ProductTransactionRow InboundProductTransactionRow { get; set; }
        public int? OutboundProductTransactionRowId { get; set; }
        public ProductTransactionRow OutboundProductTransactionRow { get; set; }
        /// <summary>
        /// No navigation: the parent pallet is not loaded with this one and has to be read by this
        /// id.
        /// </summary>
        public int? FatherPalletId { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Product
    {
        public int Id { get; set; }
        public string ExternalCode { get; set; }
        public int? ProductCategoryId { get; set; }
        public int? CertificationId { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public decimal? Dimension1 { get; set; }
        public decimal? Dimension2 { get; set; }
        public decimal? Dimension3 { get; set; }
        public decimal? Grammage { get; set; }
        public int? MainMeasureUnitId { get; set; }
        public int? AlternativeMeasureUnitId { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Supplier
    {
        public int Id { get; set; }
        public int? DepositId { get; set; }
        public int? PaymentMethodId { get; set; }
        public int? DeadlineId { get; set; }
        public int? CarriageTypeId { get; set; }
        public int? TransportTypeId { get; set; }
        public int? CurrencyId { get; set; }
        public decimal? Discount2 { get; set; }
        public int? CityId { get; set; }
        public City City { get; set; }
        /// <summary>
        /// Paired by convention with SupplierPlant.SupplierId; Supplier plus Id matches, so no
        /// attribute is needed.
        /// </summary>
        public ICollection<SupplierPlant> SupplierPlants { get; set; } = new List<SupplierPlant>();
    }

    public class SupplierPlant
    {
        public int Id { get; set; }
        public int SupplierId { get; set; }
    }

    public class TransactionType
    {
        /// <summary>
        /// DRUtils.RollStatusTransactionTypeCode holds one such code.
        /// </summary>
        public int Id { get; set; }
        public string Code { get; set; }
    }

    public class ExchangeRate
    {
        public int Id { get; set; }
        public int CurrencyId { get; set; }
        /// <summary>
        /// A query comparing only the day can use DbFunctions.TruncateTime, which
        /// ErpDatabaseContainer registers as a SQLite function.
        /// </summary>
        public DateTime Date { get; set; }
        public decimal ExchangeRateValue { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class AdditionalField
    {
        public int Id { get; set; }
        /// <summary>
        /// Neither id has a navigation, so no relationship is mapped; Value is stored as text.
        /// </summary>
        public int AdditionalFieldDefinitionId { get; set; }
        public int RecordId { get; set; }
        public string Value { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// No DbSet of its own: it is mapped, and queried, through PurchaseCatalogRow.PurchaseCatalog.
    /// </summary>
    public class PurchaseCatalog
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int SupplierId { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    public class PurchaseCatalogRow
    {
        public int Id { get; set; }
        public int PurchaseCatalogId { get; set; }
        public PurchaseCatalog PurchaseCatalog { get; set; }
        public decimal? ValuePerUnit { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class PurchaseOrder
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class PurchaseOrderRow
    {
        public int Id { get; set; }
        public int PurchaseOrderId { get; set; }
        public PurchaseOrder PurchaseOrder { get; set; }
        public int ProductId { get; set; }
        public bool IsClosed { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Deposit
    {
        public int Id { get; set; }
        public int? DefaultInboundLocationId { get; set; }
        public int? CityId { get; set; }
        public City City { get; set; }
    }

    public class City
    {
        public int Id { get; set; }
        public int? ProvinceId { get; set; }
        public Province Province { get; set; }
    }

    public class Destination
    {
        public int Id { get; set; }
        public int? CityId { get; set; }
        public City City { get; set; }
    }

    public class Carrier
    {
        public int Id { get; set; }
        public int? SupplierId { get; set; }
        public Supplier Supplier { get; set; }
    }

    public class Machine
    {
        public int Id { get; set; }
        public int MachineGroupId { get; set; }
        public string Code { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class PaperType
    {
        public int Id { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class PaperTypeProductRange
    {
        public int Id { get; set; }
        public int PaperTypeId { get; set; }
        public PaperType PaperType { get; set; }
        public int ProductId { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class ProductSupplierReference
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int SupplierId { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class PalletMovement
    {
        public int Id { get; set; }
        public int ProductTransactionId { get; set; }
    }

    /// <summary>
    /// A notification left for a group of users (see ERP.Notification.NotificationManager).
    /// </summary>
    public class NotificationMessage
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds a NotificationRecipient value cast to int by NotificationManager, such as 1 for
        /// GroupAdministrator.
        /// </summary>
        public int Recipient { get; set; }
        public int Number { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Local time, as NotificationManager stores DateTime.Now.
        /// </summary>
        public DateTime Date { get; set; }
    }

    public class Province { public int Id { get; set; } }
    public class Customer { public int Id { get; set; } }
    public class PaymentMethod { public int Id { get; set; } }
    public class Deadline { public int Id { get; set; } }
    public class CarriageType { public int Id { get; set; } }
    public class TransportType { public int Id { get; set; } }
    public class Currency { public int Id { get; set; } }
    public class ComboBoxItem { public int Id { get; set; } }
    public class SalesAgent { public int Id { get; set; } }
    public class Plant { public int Id { get; set; } }
}
