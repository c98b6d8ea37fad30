/*
 * Maps an XML delivery message onto serializable classes and turns it into an inbound
 * ProductTransaction in the ERP database. ToProductTransaction first returns any non-deleted
 * transaction already stored under the message number. Otherwise it fills the header from supplier
 * 597 and that supplier's settings, builds one row per line item through
 * _getProductTransactionRow, and saves. Each row gets one pallet per package. After the first
 * save, the database-assigned pallet ids become SSCC codes and are used to attach diameter and SKU
 * additional fields. Products are matched by a code built from the brand identifier, basis weight
 * and reel width.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.DomainModel.Common.Sale;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace ERP.EDIMilalor.DeliveryNotes
{
    [XmlRoot(ElementName="ReelConversionCharacteristics")]
	public class ReelConversionCharacteristics 
    {
		[XmlElement(ElementName="ConversionCode")]
		public List<ConversionCode> ConversionCode { get; set; }
		[XmlElement(ElementName="ReelWidth")]
		public ReelWidth ReelWidth { get; set; }
		[XmlElement(ElementName="ReelDiameter")]
		public ReelDiameter ReelDiameter { get; set; }

		[XmlElement(ElementName="ReelLength")]
		public ReelLength ReelLength { get; set; }
		[XmlElement(ElementName="AdditionalText")]
		public string AdditionalText { get; set; }
	}

	[XmlRoot(ElementName="Reel")]
	public class Reel {
		[XmlElement(ElementName="ReelConversionCharacteristics")]
		public ReelConversionCharacteristics ReelConversionCharacteristics { get; set; }
	}

	[XmlRoot(ElementName="Paper")]
	public class Paper {
		[XmlElement(ElementName="PaperCharacteristics")]
		public PaperCharacteristics PaperCharacteristics { get; set; }
		[XmlElement(ElementName="Reel")]
		public Reel Reel { get; set; }
	}

	[XmlRoot(ElementName="Product")]
	public class Product {
		[XmlElement(ElementName="ProductIdentifier")]
		public List<ProductIdentifier> ProductIdentifier { get; set; }
		[XmlElement(ElementName="Paper")]
		public Paper Paper { get; set; }
	}

	/// <summary>
	/// Value.Text holds the numeric amount, which the row builder parses with a point as the
	/// decimal separator.
	/// </summary>
	[XmlRoot(ElementName="Quantity")]
	public class Quantity {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
		[XmlAttribute(AttributeName="QuantityType")]
		public string QuantityType { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="Identifier")]
	public class Identifier {
		[XmlAttribute(AttributeName="IdentifierCodeType")]
		public string IdentifierCodeType { get; set; }
		[XmlAttribute(AttributeName="IdentifierType")]
		public string IdentifierType { get; set; }

		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="ItemCount")]
	public class ItemCount {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
	}

	[XmlRoot(ElementName="PackageInformation")]
	public class PackageInformation {
		[XmlElement(ElementName="Identifier")]
		public Identifier Identifier { get; set; }
		[XmlElement(ElementName="ItemCount")]
		public ItemCount ItemCount { get; set; }
		[XmlElement(ElementName="Quantity")]
		public Quantity Quantity { get; set; }
		[XmlAttribute(AttributeName="PackageType")]
		public string PackageType { get; set; }
		[XmlAttribute(AttributeName="MixedProductPalletIndicator")]
		public string MixedProductPalletIndicator { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	/// <summary>
	/// Quantity is read as the amount per package and NumberOfPackages as the package count. Both
	/// drive the row total and the number of pallets created.
	/// </summary>
	[XmlRoot(ElementName="DeliveryMessageLineItem")]
	public class DeliveryMessageLineItem {
		[XmlElement(ElementName="DeliveryMessageLineItemNumber")]
		public int DeliveryMessageLineItemNumber { get; set; }
		[XmlElement(ElementName="PurchaseOrderInformation")]
		public PurchaseOrderInformation PurchaseOrderInformation { get; set; }
		[XmlElement(ElementName="PurchaseOrderLineItemNumber")]
		public string PurchaseOrderLineItemNumber { get; set; }
		[XmlElement(ElementName="Product")]
		public Product Product { get; set; }
		[XmlElement(ElementName="NumberOfPackages")]
		public int NumberOfPackages { get; set; }
		[XmlElement(ElementName="Quantity")]
		public Quantity Quantity { get; set; }
		[XmlElement(ElementName="PackageInformation")]
		public PackageInformation PackageInformation { get; set; }
	}

	[XmlRoot(ElementName="TotalQuantity")]
	public class TotalQuantity {
		[XmlElement(ElementName="Value")]
		public Value Value { get; set; }
		[XmlAttribute(AttributeName="QuantityType")]
		public string QuantityType { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	[XmlRoot(ElementName="DeliveryMessageSummary")]
	public class DeliveryMessageSummary {
		[XmlElement(ElementName="TotalNumberOfLineItems")]
		public int TotalNumberOfLineItems { get; set; }
		[XmlElement(ElementName="TotalQuantity")]
		public TotalQuantity TotalQuantity { get; set; }
		
    }

	[XmlRoot(ElementName="DeliveryMessage")]
	public class DeliveryMessage {
		[XmlElement(ElementName="DeliveryMessageHeader")]
		public DeliveryMessageHeader DeliveryMessageHeader { get; set; }
		[XmlElement(ElementName="DeliveryMessageLineItem")]
		public List<DeliveryMessageLineItem> DeliveryMessageLineItem { get; set; }
		[XmlElement(ElementName="DeliveryMessageSummary")]
		public DeliveryMessageSummary DeliveryMessageSummary { get; set; }
		[XmlAttribute(AttributeName="DeliveryMessageType")]
		public string DeliveryMessageType { get; set; }
		[XmlAttribute(AttributeName="DeliveryMessageStatusType")]
		public string DeliveryMessageStatusType { get; set; }
		[XmlAttribute(AttributeName="xsi")]
		public string Xsi { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	/// <summary>
	/// Root of the service reply. The delivery message sits inside the element and is the only part
	/// used to build the transaction.
	/// </summary>
	[XmlRoot(ElementName="string", Namespace = "https://saicanet.saica.es/Webservices/")]
	public class DeliveryNoteResponse
	{
		[XmlElement(ElementName="DeliveryMessage")]
		public DeliveryMessage DeliveryMessage { get; set; }
		[XmlAttribute(AttributeName="xmlns")]
		public string Xmlns { get; set; }

		[XmlText]
		public string Text { get; set; }

		public ProductTransaction ToProductTransaction()
		{
			using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
			{
                // A second call with the same message number does not create a duplicate; it
                // returns the stored document instead.
                if(dbContext.ProductTransactions.Where(x => x.DocumentNumber == DeliveryMessage.DeliveryMessageHeader.DeliveryMessageNumber && !x.IsDeleted).Any())
                {
					return _getExistingDocument(DeliveryMessage.DeliveryMessageHeader.DeliveryMessageNumber, dbContext);
                }

				ProductTransaction productTransaction = new ProductTransaction();

				productTransaction.DocumentNumber = DeliveryMessage.DeliveryMessageHeader.DeliveryMessageNumber;
                // Rebuilds the date from year, month and day only, so any time of day from the
                // message is dropped.
                productTransaction.DocumentDate = new DateTime(DeliveryMessage.DeliveryMessageHeader.DeliveryMessageDate.Date.Year, DeliveryMessage.DeliveryMessageHeader.DeliveryMessageDate.Date.Month, DeliveryMessage.DeliveryMessageHeader.DeliveryMessageDate.Date.Day);
				// Both the deposit and the transaction type depend on the same VMI test, which
				// looks only at the first line item's purchase order reference.
				productTransaction.DepositId = _hasVmiPurchaseOrder(DeliveryMessage.DeliveryMessageLineItem, dbContext) ? dbContext.Suppliers.Where(x => x.Id == 597).Select(x => x.DepositId).First().Value : 9;
				productTransaction.StateId = 13; //pending
				productTransaction.TransactionTypeId = _hasVmiPurchaseOrder(DeliveryMessage.DeliveryMessageLineItem, dbContext) ? dbContext.TransactionTypes.Where(x => x.Code == "M1").Select(x => x.Id).First() : 65;
				productTransaction.SupplierId = 597;

				// Loaded without tracking because only its values are copied into the header.
				var supplier = dbContext.Suppliers.Include("SupplierPlants").Where(x => x.Id == 597).AsNoTracking().First();
				productTransaction.PaymentMethodId = supplier.PaymentMethodId;
				productTransaction.DeadlineId = supplier.DeadlineId;
				productTransaction.CarriageTypeId = supplier.CarriageTypeId;
				productTransaction.TransportTypeId = supplier.TransportTypeId;
				productTransaction.Discount1 = supplier.Discount2.GetValueOrDefault();
				productTransaction.Discount2 = 0;
				productTransaction.CurrencyId = supplier.CurrencyId;
				// Takes the newest non-deleted rate for the supplier's currency by Date. If the
				// currency has no rate at all, the value is 0.
				var exchangeRates = dbContext.ExchangeRates.Where(x => !x.IsDeleted && x.CurrencyId == productTransaction.CurrencyId).OrderByDescending(x => x.Date);
				if(exchangeRates.Any())
				{
					productTransaction.ExchangeRateValue = exchangeRates.First().ExchangeRateValue;
				}
				else
				{
					productTransaction.ExchangeRateValue = 0;
				}

				// Rows are built in memory only. If any line item's product is missing, the method
				// returns null before anything is added to the context, so no partial document is
				// saved.
				foreach (DeliveryMessageLineItem deliveryMessageLineItem in DeliveryMessage.DeliveryMessageLineItem)
				{
					ProductTransactionRow productTransactionRow = _getProductTransactionRow(deliveryMessageLineItem, productTransaction.DepositId, dbContext);

					if(productTransactionRow == null)
					{
                        return null;
					}

					productTransaction.ProductTransactionRows.Add(productTransactionRow);
				}

				dbContext.ProductTransactions.Add(productTransaction);
				// This save must come first, because pallet ids are assigned by the database and
				// both the SSCC and the RecordId of the additional fields below need them.
				dbContext.SaveChanges();

				foreach(var productTransactionRow in productTransaction.ProductTransactionRows)
				{
					foreach(var productTransactionRowPallet in productTransactionRow.ProductTransactionRowPallets)
					{
						// The same code is stored as both Sscc and Barcode, replacing the empty
						// placeholders set when the pallet was created.
						string sscc = Utility.BuildSscc(productTransactionRowPallet.PalletId);
						productTransactionRowPallet.Pallet.Sscc = sscc;
						productTransactionRowPallet.Pallet.Barcode = sscc;
						dbContext.SaveChanges();
                        // Definition 5 stores the reel diameter text. The line item is found again
                        // by matching its number to RowNumber, which _getProductTransactionRow
                        // copied from DeliveryMessageLineItemNumber. With duplicate line numbers,
                        // the first item wins.
                        AdditionalField additionalField = new AdditionalField()
                        {
                            AdditionalFieldDefinitionId = 5,
                            Value = DeliveryMessage.DeliveryMessageLineItem.Where(x => x.DeliveryMessageLineItemNumber == productTransactionRow.RowNumber).First().Product.Paper.Reel.ReelConversionCharacteristics.ReelDiameter.Value.Text,
                            RecordId = productTransactionRowPallet.PalletId
                        };
						dbContext.AdditionalFields.Add(additionalField);

						// The SKU differs from the product lookup code because it also contains
						// the diameter; see _getPalletSku.
						AdditionalField additionalFieldPalletSku = new AdditionalField()
						{
							AdditionalFieldDefinitionId = (int)AdditionalFieldDefinitions.PaperSKU,
							Value = _getPalletSku(DeliveryMessage.DeliveryMessageLineItem.Where(x => x.DeliveryMessageLineItemNumber == productTransactionRow.RowNumber).First().Product),
							RecordId = productTransactionRowPallet.PalletId
						};
						dbContext.AdditionalFields.Add(additionalFieldPalletSku);

						// Changes are saved once per pallet, so each pallet's SSCC and fields are
						// stored before the next pallet is handled.
						dbContext.SaveChanges();
					}
				}

				return productTransaction;
			}
		}


        /// <summary>
        /// Builds one row from a line item, or returns null when its product code is not found. In
        /// that case _getProduct has already sent a notification.
        /// </summary>
        private ProductTransactionRow _getProductTransactionRow(DeliveryMessageLineItem deliveryMessageLineItem, int depositId, ErpDatabaseContainer dbContext)
		{
			ProductTransactionRow productTransactionRow = new ProductTransactionRow();
            productTransactionRow.IsSuspended = true; //allow printing before closing
			// Line quantity is the per-package quantity times the package count, e.g. 850.5 × 4 =
			// 3402. The XML always writes a point, so it is parsed culture-independently.
			decimal quantity = decimal.Parse(deliveryMessageLineItem.Quantity.Value.Text, CultureInfo.InvariantCulture) * deliveryMessageLineItem.NumberOfPackages;
            ERP.Database.Product product = _getProduct(deliveryMessageLineItem.Product, dbContext);
			if(product == null)
            {
                return null;
			}
			productTransactionRow.RowNumber = deliveryMessageLineItem.DeliveryMessageLineItemNumber;
            productTransactionRow.ProductCategoryId = product.ProductCategoryId;
			productTransactionRow.ProductId = product.Id;
			productTransactionRow.CertificationId = product.CertificationId;
			productTransactionRow.Description1 = product.Description1;
			productTransactionRow.Description2 = product.Description2;
			productTransactionRow.Description3 = product.Description3;
			// Missing product dimensions are stored as 0.
			productTransactionRow.Dimension1 = product.Dimension1.GetValueOrDefault(0);
			productTransactionRow.Dimension2 = product.Dimension2.GetValueOrDefault(0);
			productTransactionRow.Dimension3 = product.Dimension3.GetValueOrDefault(0);
			productTransactionRow.Grammage = product.Grammage;
			// The same total is used for the main, alternative and invoice quantities.
			productTransactionRow.MainQuantity = quantity;
			productTransactionRow.MainMeasureUnitId = product.MainMeasureUnitId;
			productTransactionRow.AlternativeQuantity = quantity;
			productTransactionRow.AlternativeMeasureUnitId = product.AlternativeMeasureUnitId;
			productTransactionRow.InvoiceQuantity = quantity;
			productTransactionRow.InvoiceMeasureUnitId = product.MainMeasureUnitId;
			// UdcNumber records the package count, which also equals the number of pallets added
			// below.
			productTransactionRow.UdcNumber = deliveryMessageLineItem.NumberOfPackages;

			var today = DateTime.Now.Date;
			// The price comes from a supplier-597 catalog row for this product whose catalog
			// covers today, with both ends compared by day and inclusive. Without ordering, any
			// matching row may be picked. If none matches, the price is 0.
			var valuePerUnit = dbContext.PurchaseCatalogRows.Where(x => x.PurchaseCatalog.ProductId == product.Id && x.PurchaseCatalog.SupplierId == 597
                        && (DbFunctions.TruncateTime(x.PurchaseCatalog.EffectiveDate) <= today && DbFunctions.TruncateTime(x.PurchaseCatalog.ExpirationDate) >= today)
						&& !x.IsDeleted)
				.Select(x => x.ValuePerUnit).FirstOrDefault().GetValueOrDefault();

			productTransactionRow.MainMeasureUnitId = product.MainMeasureUnitId;
			productTransactionRow.AlternativeMeasureUnitId = product.AlternativeMeasureUnitId;
			// This assignment runs after the earlier one, so the invoice unit ends up as the
			// alternative unit.
			productTransactionRow.InvoiceMeasureUnitId = product.AlternativeMeasureUnitId;

			productTransactionRow.ValuePerUnit = valuePerUnit;
			productTransactionRow.InvoiceValuePerUnit = valuePerUnit;

			// Creates one pallet per package, each holding the per-package quantity. For example,
			// 4 packages of 850.5 give four pallets of 850.5, matching the row total of 3402. All
			// of them share the package identifier as their external reference.
			for (int i = 0; i < deliveryMessageLineItem.NumberOfPackages; i++)
			{
				Pallet pallet = new Pallet();
                pallet.ExternalReference = deliveryMessageLineItem.PackageInformation.Identifier.Text;
				pallet.Sscc = string.Empty;
				pallet.Barcode = string.Empty;
				pallet.ProductId = product.Id;
				pallet.CertificationId = product.CertificationId;
				// Uses the deposit's default inbound location, or 123 when the deposit has none.
				// The lookup runs once per pallet.
				pallet.DepositLocationId = dbContext.Deposits.Where(x => x.Id == depositId).Select(x => x.DefaultInboundLocationId).First().GetValueOrDefault(123);
				pallet.HasBeenDownloaded = false;
				pallet.HasBeenPrinted = false;
				pallet.Quantity = decimal.Parse(deliveryMessageLineItem.Quantity.Value.Text, CultureInfo.InvariantCulture);
				// Links the pallet back to the row that received it, so saving the transaction
				// also saves the pallets.
				pallet.InboundProductTransactionRow = productTransactionRow;

				ProductTransactionRowPallet productTransactionRowPallet = new ProductTransactionRowPallet();
				productTransactionRowPallet.Pallet = pallet;
				productTransactionRowPallet.Quantity = pallet.Quantity;

				productTransactionRow.ProductTransactionRowPallets.Add(productTransactionRowPallet);
			}

			return productTransactionRow;
		}

		/// <summary>
		/// Builds the product code by joining the supplier BrandName identifier, the basis weight
		/// left-padded to three digits, and the reel width. For example, "ABC", "90" and "1250"
		/// give "ABC0901250". A missing brand identifier adds nothing to the string. If no
		/// non-deleted product has that ExternalCode, administrators are notified and null is
		/// returned.
		/// </summary>
		private ERP.Database.Product _getProduct(Product product, ErpDatabaseContainer dbContext)
		{
			string baseExternalCode = product.ProductIdentifier.Where(x => x.ProductIdentifierType == "BrandName" && x.Agency == "Supplier").Select(x => x.Text).FirstOrDefault();
			string weight = product.Paper.PaperCharacteristics.BasisWeight.DetailValue.Text.PadLeft(3, '0');
			string width = product.Paper.Reel.ReelConversionCharacteristics.ReelWidth.Value.Text;
			string productCode = baseExternalCode + weight + width;
			ERP.Database.Product productEntity = dbContext.Products.Where(x => x.ExternalCode == productCode && !x.IsDeleted).FirstOrDefault();

			if (productEntity == null)
			{
				Notification.NotificationManager.SendNotification(NotificationRecipient.GroupAdministrator, 1, "EDI SAICA: ERROR ALBARAN ENTRADA", "Missing product: " + productCode);
			}

			return productEntity;
		}
		/// <summary>
		/// Returns true when any of the given products has a non-deleted additional field with
		/// definition 7 set to "1".
		/// </summary>
		private bool _isVMI(List<ERP.Database.Product> products, ErpDatabaseContainer dbContext)
        {
			var productIds = products.Select(x => x.Id).ToList();
			return dbContext.AdditionalFields.Where(x => productIds.Contains(x.RecordId) & !x.IsDeleted & x.AdditionalFieldDefinitionId == 7 && x.Value == "1").Any();
        }

		/// <summary>
		/// The check is a case-sensitive substring search for "VMI" in the first line item's
		/// reference; later line items are not examined.
		/// </summary>
		private bool _hasVmiPurchaseOrder(List<DeliveryMessageLineItem> deliveryMessageLineItems, ErpDatabaseContainer dbContext)
        {
			if (deliveryMessageLineItems.First().PurchaseOrderInformation.PurchaseOrderReference.Text.Contains("VMI"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the open, non-deleted order row for the product that has the highest Id, or null
		/// when there is none.
		/// </summary>
		private PurchaseOrderRow _getPurchaseOrderRow(int productId, ErpDatabaseContainer dbContext)
        {
			return dbContext.PurchaseOrderRows.Where(x => !x.IsClosed && !x.PurchaseOrder.IsDeleted && x.ProductId == productId && !x.IsDeleted).OrderByDescending(x => x.Id).FirstOrDefault();
		}

		/// <summary>
		/// Loads the stored document together with its related data and rows, pallets included,
		/// without tracking. The returned graph is therefore fully populated but not attached to
		/// the context.
		/// </summary>
		private ProductTransaction _getExistingDocument(string documentNumber, ErpDatabaseContainer dbContext)
        {
			var productTransaction = dbContext.ProductTransactions.Where(x => x.DocumentNumber == documentNumber && !x.IsDeleted).Include(x => x.TransactionType).Include(x => x.Customer)
				.Include(x => x.Deposit.City.Province).Include(x => x.Supplier).Include(x => x.Machine).Include(x => x.PaymentMethod).Include(x => x.CarriageType)
				.Include(x => x.TransportType).Include(x => x.StateIdComboBoxItem).Include(x => x.Currency).Include(x => x.HolderDeposit).Include(x => x.Carrier.Supplier.City)
				.Include(x => x.InvoiceCustomer).Include(x => x.SubCarrier).Include(x => x.SalesAgent).Include(x => x.Deadline).Include(x => x.Destination.City.Province)
				.Include(x => x.ProductTransactionRows.Select(y => y.ProductTransactionRowPallets.Select(z => z.Pallet)))
				.Include(x => x.PalletMovements).Include(x => x.Plant).AsNoTracking().FirstOrDefault();

			return productTransaction;
		}

		/// <summary>
		/// Built like the product code in _getProduct, but with the diameter placed between weight
		/// and width. For example, "ABC", "090", "1000" and "1250" give "ABC09010001250".
		/// </summary>
		private string _getPalletSku(Product product)
        {
			string baseExternalCode = product.ProductIdentifier.Where(x => x.ProductIdentifierType == "BrandName" && x.Agency == "Supplier").Select(x => x.Text).FirstOrDefault();
			string weight = product.Paper.PaperCharacteristics.BasisWeight.DetailValue.Text.PadLeft(3, '0');
			string width = product.Paper.Reel.ReelConversionCharacteristics.ReelWidth.Value.Text;
			string diameter = product.Paper.Reel.ReelConversionCharacteristics.ReelDiameter.Value.Text;
			return baseExternalCode + weight + diameter + width;
		}
	}
}
