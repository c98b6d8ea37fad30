using System.Linq;

namespace ERP.Domain.Components
{
    public enum NotificationRecipient
    {
        GroupAdministrator = 1
    }

    public static class Utility
    {
        /// <summary>
        /// Builds the 18-digit SSCC of a pallet: extension digit 0, the GS1 company prefix of the
        /// settings, the pallet id zero-padded to 17 digits in all, then the GS1 check digit.
        /// </summary>
        public static string BuildSscc(int palletId)
        {
            string prefix = AppSettings.GetValue("Gs1CompanyPrefix");
            string body = "0" + prefix + palletId.ToString().PadLeft(16 - prefix.Length, '0');
            // GS1 mod 10: from the right, digits are weighted 3, 1, 3, ...
            int sum = body.Reverse().Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
            return body + ((10 - sum % 10) % 10);
        }
    }
}
