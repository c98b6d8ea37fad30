-- ERP database tables used by ERP.EDIMilalor (Entity Framework's pluralised names).
-- Dates are text 'yyyy-MM-dd HH:mm:ss', booleans 0/1.
-- Create with: sqlite3 erp.db < src/Database/schema.sql

CREATE TABLE Provinces (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE Cities (Id integer PRIMARY KEY AUTOINCREMENT, ProvinceId integer REFERENCES Provinces(Id));
CREATE TABLE Customers (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE PaymentMethods (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE Deadlines (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE CarriageTypes (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE TransportTypes (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE Currencies (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE ComboBoxItems (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE SalesAgents (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE Plants (Id integer PRIMARY KEY AUTOINCREMENT);
CREATE TABLE TransactionTypes (Id integer PRIMARY KEY AUTOINCREMENT, Code nvarchar);
CREATE TABLE Deposits (Id integer PRIMARY KEY AUTOINCREMENT, DefaultInboundLocationId integer, CityId integer REFERENCES Cities(Id));
CREATE TABLE Destinations (Id integer PRIMARY KEY AUTOINCREMENT, CityId integer REFERENCES Cities(Id));
CREATE TABLE Suppliers (Id integer PRIMARY KEY AUTOINCREMENT, DepositId integer, PaymentMethodId integer, DeadlineId integer,
    CarriageTypeId integer, TransportTypeId integer, CurrencyId integer, Discount2 decimal, CityId integer REFERENCES Cities(Id));
CREATE TABLE SupplierPlants (Id integer PRIMARY KEY AUTOINCREMENT, SupplierId integer NOT NULL REFERENCES Suppliers(Id));
CREATE TABLE Carriers (Id integer PRIMARY KEY AUTOINCREMENT, SupplierId integer REFERENCES Suppliers(Id));
CREATE TABLE Machines (Id integer PRIMARY KEY AUTOINCREMENT, MachineGroupId integer NOT NULL, Code nvarchar, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE Products (Id integer PRIMARY KEY AUTOINCREMENT, ExternalCode nvarchar, ProductCategoryId integer, CertificationId integer,
    Description1 nvarchar, Description2 nvarchar, Description3 nvarchar, Dimension1 decimal, Dimension2 decimal, Dimension3 decimal,
    Grammage decimal, MainMeasureUnitId integer, AlternativeMeasureUnitId integer, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE ExchangeRates (Id integer PRIMARY KEY AUTOINCREMENT, CurrencyId integer NOT NULL, Date datetime NOT NULL,
    ExchangeRateValue decimal NOT NULL, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE AdditionalFields (Id integer PRIMARY KEY AUTOINCREMENT, AdditionalFieldDefinitionId integer NOT NULL, RecordId integer NOT NULL,
    Value nvarchar, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PurchaseCatalogs (Id integer PRIMARY KEY AUTOINCREMENT, ProductId integer NOT NULL, SupplierId integer NOT NULL,
    EffectiveDate datetime NOT NULL, ExpirationDate datetime NOT NULL);
CREATE TABLE PurchaseCatalogRows (Id integer PRIMARY KEY AUTOINCREMENT, PurchaseCatalogId integer NOT NULL REFERENCES PurchaseCatalogs(Id),
    ValuePerUnit decimal, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PurchaseOrders (Id integer PRIMARY KEY AUTOINCREMENT, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PurchaseOrderRows (Id integer PRIMARY KEY AUTOINCREMENT, PurchaseOrderId integer NOT NULL REFERENCES PurchaseOrders(Id),
    ProductId integer NOT NULL, IsClosed bit NOT NULL DEFAULT 0, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PaperTypes (Id integer PRIMARY KEY AUTOINCREMENT, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PaperTypeProductRanges (Id integer PRIMARY KEY AUTOINCREMENT, PaperTypeId integer NOT NULL REFERENCES PaperTypes(Id),
    ProductId integer NOT NULL, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE ProductSupplierReferences (Id integer PRIMARY KEY AUTOINCREMENT, ProductId integer NOT NULL, SupplierId integer NOT NULL,
    IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE ProductTransactions (Id integer PRIMARY KEY AUTOINCREMENT, DocumentNumber nvarchar, DocumentDate datetime NOT NULL,
    IsDeleted bit NOT NULL DEFAULT 0, StateId integer NOT NULL REFERENCES ComboBoxItems(Id),
    TransactionTypeId integer NOT NULL REFERENCES TransactionTypes(Id), DepositId integer NOT NULL REFERENCES Deposits(Id),
    HolderDepositId integer REFERENCES Deposits(Id), SupplierId integer REFERENCES Suppliers(Id), CustomerId integer REFERENCES Customers(Id),
    InvoiceCustomerId integer REFERENCES Customers(Id), MachineId integer REFERENCES Machines(Id),
    PaymentMethodId integer REFERENCES PaymentMethods(Id), DeadlineId integer REFERENCES Deadlines(Id),
    CarriageTypeId integer REFERENCES CarriageTypes(Id), TransportTypeId integer REFERENCES TransportTypes(Id),
    CurrencyId integer REFERENCES Currencies(Id), CarrierId integer REFERENCES Carriers(Id), SubCarrierId integer REFERENCES Carriers(Id),
    SalesAgentId integer REFERENCES SalesAgents(Id), DestinationId integer REFERENCES Destinations(Id), PlantId integer REFERENCES Plants(Id),
    Discount1 decimal NOT NULL DEFAULT 0, Discount2 decimal NOT NULL DEFAULT 0, ExchangeRateValue decimal NOT NULL DEFAULT 0);
CREATE TABLE ProductTransactionRows (Id integer PRIMARY KEY AUTOINCREMENT,
    ProductTransactionId integer NOT NULL REFERENCES ProductTransactions(Id), IsDeleted bit NOT NULL DEFAULT 0,
    IsSuspended bit NOT NULL DEFAULT 0, RowNumber integer NOT NULL, ProductCategoryId integer, ProductId integer NOT NULL,
    CertificationId integer, Description1 nvarchar, Description2 nvarchar, Description3 nvarchar,
    Dimension1 decimal NOT NULL DEFAULT 0, Dimension2 decimal NOT NULL DEFAULT 0, Dimension3 decimal NOT NULL DEFAULT 0, Grammage decimal,
    MainQuantity decimal NOT NULL DEFAULT 0, MainMeasureUnitId integer, AlternativeQuantity decimal NOT NULL DEFAULT 0,
    AlternativeMeasureUnitId integer, InvoiceQuantity decimal NOT NULL DEFAULT 0, InvoiceMeasureUnitId integer,
    UdcNumber integer NOT NULL DEFAULT 0, ValuePerUnit decimal NOT NULL DEFAULT 0, InvoiceValuePerUnit decimal NOT NULL DEFAULT 0);
CREATE TABLE Pallets (Id integer PRIMARY KEY AUTOINCREMENT, ExternalReference nvarchar, Sscc nvarchar, Barcode nvarchar,
    ProductId integer NOT NULL REFERENCES Products(Id), CertificationId integer, DepositLocationId integer NOT NULL DEFAULT 0,
    HasBeenDownloaded bit NOT NULL DEFAULT 0, HasBeenPrinted bit NOT NULL DEFAULT 0, Quantity decimal NOT NULL DEFAULT 0,
    InboundProductTransactionRowId integer REFERENCES ProductTransactionRows(Id),
    OutboundProductTransactionRowId integer REFERENCES ProductTransactionRows(Id), FatherPalletId integer,
    IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE ProductTransactionRowPallets (Id integer PRIMARY KEY AUTOINCREMENT,
    ProductTransactionRowId integer NOT NULL REFERENCES ProductTransactionRows(Id), PalletId integer NOT NULL REFERENCES Pallets(Id),
    Quantity decimal NOT NULL DEFAULT 0, IsDeleted bit NOT NULL DEFAULT 0);
CREATE TABLE PalletMovements (Id integer PRIMARY KEY AUTOINCREMENT, ProductTransactionId integer NOT NULL REFERENCES ProductTransactions(Id));
CREATE TABLE NotificationMessages (Id integer PRIMARY KEY AUTOINCREMENT, Recipient integer NOT NULL, Number integer NOT NULL,
    Subject nvarchar, Text nvarchar, Date datetime NOT NULL);
