using System.Threading.Tasks;
using ERP.EDIMilalor.DeliveriesCodeLists;

namespace ERP.EDIMilalor.DeliveryNotes
{
    public static class DeliveryNote
    {
        /// <summary>
        /// Fetches the delivery note of a load code; null when the service has none or fails.
        /// </summary>
        public static Task<DeliveryNoteResponse> Send(string codCarga)
        {
            return DeliveriesCodeList.Post<DeliveryNoteResponse>("Deliveries.asmx/DeliveryNote", ("codCarga", codCarga));
        }
    }
}
