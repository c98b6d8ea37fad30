namespace ERP.Domain.Utilities
{
    public static class DRUtils
    {
        /// <summary>
        /// Code of the transaction type of the roll-status documents.
        /// </summary>
        public const string RollStatusTransactionTypeCode = "RS";
    }
}
