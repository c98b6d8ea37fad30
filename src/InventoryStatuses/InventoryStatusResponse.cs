/*
 * Declares a class with no members or serialization attributes.
 */
namespace ERP.EDIMilalor.InventoryStatuses
{
    public class InventoryStatusResponse
    {
    }
}
