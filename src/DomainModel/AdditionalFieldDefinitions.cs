/*
 * An enum with one named value, PaperSKU, fixed at 6.
 */
namespace ERP.DomainModel.Common.Sale
{
    public enum AdditionalFieldDefinitions
    {
        PaperSKU = 6
    }
}
