/*
 * Runs as a command-line entry point. It parses options, fills in a default date range, and
 * dispatches on the mode option to one of four jobs. Inbound fetches the delivery code list for
 * the range and imports each delivery note. SendAllInventoryChange sends yesterday's roll status
 * transactions on the corrugator one by one. SendInventory posts the inventory status. GoodReceipt
 * sends the M1 transaction matching the document number. Options live in static fields exposed
 * through read-only properties, which the jobs read after parsing.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using ERP.Domain.Utilities;
using ERP.EDIMilalor.DeliveriesCodeLists;
using ERP.EDIMilalor.DeliveryNotes;
using ERP.EDIMilalor.GoodReceipts;
using ERP.EDIMilalor.InventoryChanges;
using ERP.EDIMilalor.InventoryStatuses;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Mono.Options;
using System.Data.Entity;

namespace ERP.EDIMilalor
{
    class Program
    {
        private static string _startDate = string.Empty;
        private static string _endDate = string.Empty;
        private static string _mode = string.Empty;
        private static string _documentNumber = string.Empty;
        public static string StartDate { get { return _startDate; } }
        public static string EndDate { get { return _endDate; } }
        public static string Mode { get { return _mode; } }
        public static string DocumentNumber { get { return _documentNumber; } }

        static async Task Main(string[] args)
        {
            // Runs first because the jobs below open database contexts from
            // SelectedConnectionString.
            DatabaseContextManager.InitConnectionsStrings();

            // Sets TLS 1.2 process-wide for outgoing HTTPS calls.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            bool showHelp = false;

            // A trailing "=" makes an option take a value. For the help flag, v is non-null when
            // the flag is given.
            var p = new OptionSet() {
                {   "s|startDate=", "StartDate",
                   v => _startDate = v },
                {   "e|endDate=", "EndDate",
                       v => _endDate = v },
                { "m|mode=", "Mode (Inbound)",
                       v => _mode = v },
               { "d|documentNumber=", "DocumentNumber GoodReceipt",
                   v => _documentNumber = v },
                { "h|help",  "",
                   v => showHelp = v != null }
            };

            try
            {
                // Parse returns arguments that match no option, and they are ignored here.
                p.Parse(args);
            }
            catch (OptionException e)
            {
                Console.Write("Error: ");
                Console.WriteLine(e.Message);
                Console.WriteLine("Try `ERP.Import -h|--help` for more information.");
                return;
            }

            if (showHelp)
            {
                ShowHelp(p);
                return;
            }

            // The default range runs from yesterday to tomorrow. In a dd/MM/yyyy custom format,
            // "/" is replaced by the current culture's date separator.
            if (_startDate == string.Empty)
            {
                _startDate = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");
            }

            if (_endDate == string.Empty)
            {
                _endDate = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
            }
            Console.WriteLine(_mode);
            // The match is case-sensitive; any other mode value, including none, ends the program
            // after echoing it.
            switch (_mode)
            {
                case "Inbound":
                    await GetInbound(StartDate, EndDate);
                    break;
                case "SendAllInventoryChange":
                    await SendAllInventoryChange();
                    break;
                case "SendInventory":
                    await SendInventory();
                    break;
                case "GoodReceipt":
                    await GoodReceipt();
                    break;
            }
        }

        /// <summary>
        /// Each missing level of the code list ends the import silently. Delivery notes are fetched
        /// one at a time, and null responses are skipped.
        /// </summary>
        public static async Task GetInbound(string startDate, string endDate)
        {
            DeliveriesCodeListResponse response = await ERP.EDIMilalor.DeliveriesCodeLists.DeliveriesCodeList.Send(startDate, endDate);
            if (response == null) return;
            if (response.NewDataSet == null) return;
            if (response.NewDataSet.Table == null) return;
            foreach (Table table in response.NewDataSet.Table)
            {
                Console.WriteLine("Loading " + table.CodCarga + "...");
                DeliveryNoteResponse resp = await ERP.EDIMilalor.DeliveryNotes.DeliveryNote.Send(table.CodCarga);
                if (resp != null)
                {
                    resp.ToProductTransaction();
                }
            }
        }

        public static async Task SendAllInventoryChange()
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // FirstOrDefault yields 0 when no transaction type has the roll status code.
                int transactionTypeId = dbContext.TransactionTypes.Where(x => x.Code == DRUtils.RollStatusTransactionTypeCode).Select(x => x.Id).FirstOrDefault();

                int corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
                string defaultCorrugatorCode = AppSettings.GetValue("ManufacturingInformations.SheetsOrdersDefaultCorrugator");

                // The configured default corrugator code is preferred within the corrugator group;
                // otherwise the first non-deleted corrugator is used, and with neither the job
                // stops.
                Machine machine = null;
                if (!string.IsNullOrEmpty(defaultCorrugatorCode))
                {
                    machine = dbContext.Machines
                        .Where(x => x.MachineGroupId == corrugator && x.Code == defaultCorrugatorCode && !x.IsDeleted)
                        .FirstOrDefault();
                }
                if (machine == null)
                {
                    machine = dbContext.Machines
                        .Where(x => x.MachineGroupId == corrugator && !x.IsDeleted)
                        .FirstOrDefault();
                }
                if (machine == null)
                {
                    Console.WriteLine("Error elaborating: No Corrugator found");
                    return;
                }

                // Only transactions whose document date falls on yesterday are taken; AsNoTracking
                // keeps the loaded rows out of the context's change tracking.
                DateTime yesterday = DateTime.Today.AddDays(-1);
                var transactions = dbContext.ProductTransactions
                    .Where(x => x.TransactionTypeId == transactionTypeId &&
                               x.MachineId == machine.Id &&
                               !x.IsDeleted &&
                               DbFunctions.TruncateTime(x.DocumentDate) == DbFunctions.TruncateTime(yesterday))
                    .AsNoTracking()
                    .ToList();

                foreach (ProductTransaction productTransaction in transactions)
                {
                    Console.WriteLine("Loading " + productTransaction.DocumentNumber + "...");
                    // Sends are awaited sequentially. A null result is reported as an error and
                    // the loop moves on to the next transaction.
                    InventoryChangeResponse ret = await InventoryChange.Send(productTransaction);
                    if (ret == null)
                    {
                        Console.WriteLine("Error elaborating " + productTransaction.DocumentNumber + "!!");
                        continue;
                    }

                    // Only an exact, case-sensitive "SKIPPED" counts as skipped; any other
                    // response text is reported as correctly elaborated.
                    if (ret.Response == "SKIPPED")
                    {
                        Console.WriteLine("SKIPPED" + productTransaction.DocumentNumber + "!!");
                        continue;
                    }
                    Console.WriteLine("Correctly elaborated" + productTransaction.DocumentNumber + "!!");
                }
            }
        }

        public static async Task SendInventory()
        {
            // The returned response is not inspected; the only output is the files and console
            // lines written by Send.
            await InventoryStatus.Send();
        }

        public static async Task GoodReceipt()
        {
            Console.WriteLine("PARSING DOCUMENTNUMBER: " + DocumentNumber);
            using (ERP.Database.ErpDatabaseContainer dbContext = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Takes the first M1 transaction with exactly the given document number and
                // eager-loads its rows; when none is found, nothing is sent and nothing is
                // printed.
                ERP.Database.ProductTransaction p = dbContext.ProductTransactions.Include("ProductTransactionRows").Where(x => x.DocumentNumber == Program.DocumentNumber && x.TransactionType.Code == "M1").FirstOrDefault();
                if (p != null)
                {
                    await ERP.EDIMilalor.GoodReceipts.GoodReceipt.Send(p);
                }
            }
        }

        static void ShowHelp(OptionSet p)
        {
            Console.WriteLine("Usage: ERP.Import [OPTIONS]+ message");
            Console.WriteLine();
            Console.WriteLine("Options:");
            // Writes each option's prototype and description as registered in the OptionSet.
            p.WriteOptionDescriptions(Console.Out);
        }
    }
}
