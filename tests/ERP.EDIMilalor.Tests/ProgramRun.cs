/*
 * Gives each test an isolated run of the built program: a temp folder holding the SQLite database,
 * built from the repository's schema plus the test's seed, and the Desktop/EDI folders the program
 * writes to. Run starts the program as a child process and returns its combined output. Execute
 * and Query work on the same database between runs, and Dispose clears pooled connections before
 * deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ERP.EDIMilalor.Tests
{
    /// <summary>
    /// Runs the built program as a user would, in a fresh folder that is both its working folder
    /// (erp.db, made from schema.sql) and its HOME (Desktop/EDI/...).
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// SupplierService also uses this to locate its folder.
        /// </summary>
        public static readonly string RepositoryRoot = FindRepositoryRoot();
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "edimilalor-" + Guid.NewGuid().ToString("N"));
        public string Desktop => Path.Combine(Folder, "Desktop");
        private string ConnectionString => "Data Source=" + Path.Combine(Folder, "erp.db");

        public ProgramRun(string seedSql = "")
        {
            foreach (string folder in new[] { "InventoryChange", "InventoryStatus", "GoodReceipt" })
            {
                Directory.CreateDirectory(Path.Combine(Desktop, "EDI", folder));
            }
            // Schema and seed go in one command, which runs all their statements in order, so a
            // seed must fit the schema's columns.
            Execute(File.ReadAllText(Path.Combine(RepositoryRoot, "src", "Database", "schema.sql")) + seedSql);
        }

        public string Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardOutput = true, RedirectStandardError = true };
            // The program is the assembly that holds ErpDatabaseContainer, started through dotnet.
            start.ArgumentList.Add(typeof(ERP.Database.ErpDatabaseContainer).Assembly.Location);
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["HOME"] = Folder;
            // An Italian machine writes decimals with a comma: the program must not depend on it.
            start.Environment["LANG"] = "it_IT.UTF-8";
            using (var process = Process.Start(start))
            {
                // Reading stderr asynchronously while stdout is read to the end keeps the child
                // from blocking on a full stderr pipe.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Stderr is appended after stdout rather than interleaved, so tests look for
                // messages with Contains, not by their order.
                return output + error.Result;
            }
        }

        public void Execute(string sql)
        {
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>The rows of a query, each as its columns' values joined by '|'.</summary>
        public List<string> Query(string sql)
        {
            var rows = new List<string>();
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (var reader = new SQLiteCommand(sql, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        // Invariant culture keeps decimals as 2.5, and a NULL column becomes an
                        // empty string.
                        rows.Add(string.Join("|", values.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))));
                    }
                }
            }
            return rows;
        }

        public void Dispose()
        {
            // Pooled connections can keep erp.db open; releasing them lets the folder be deleted.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }

        private static string FindRepositoryRoot()
        {
            string folder = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding src/ERP.EDIMilalor.csproj. If
            // no folder has it, GetDirectoryName eventually yields null and Path.Combine throws.
            while (!File.Exists(Path.Combine(folder, "src", "ERP.EDIMilalor.csproj")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
