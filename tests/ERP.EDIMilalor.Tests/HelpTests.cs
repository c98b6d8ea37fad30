/*
 * Runs the program with -h and with -m lacking its value, expecting the usage text for the first
 * and, for the second, an error that stops before any usage is printed.
 */
using Xunit;

namespace ERP.EDIMilalor.Tests
{
    public class HelpTests
    {
        [Fact]
        public void HelpPrintsUsageAndMalformedOptionStops()
        {
            using (var run = new ProgramRun())
            {
                string help = run.Run("-h");
                Assert.Contains("Usage: ERP.Import [OPTIONS]+ message", help);
                Assert.Contains("-m, --mode=VALUE", help);

                string error = run.Run("-m");
                Assert.StartsWith("Error: Missing required value for option '-m'", error);
                Assert.DoesNotContain("Usage", error);
            }
        }
    }
}
