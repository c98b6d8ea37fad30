/*
 * Saves one NotificationMessage row per call, stamped with local time, through a context opened
 * and disposed within the call.
 */
using System;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;

namespace ERP.Notification
{
    public static class NotificationManager
    {
        /// <summary>
        /// Records a notification in the ERP database for the recipient group to read.
        /// </summary>
        public static void SendNotification(NotificationRecipient recipient, int number, string subject, string text)
        {
            // Needs DatabaseContextManager.InitConnectionsStrings to have run first; before that
            // ConnectionStringsManager is null and this line throws.
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                dbContext.NotificationMessages.Add(new NotificationMessage()
                {
                    Recipient = (int)recipient,
                    Number = number,
                    Subject = subject,
                    Text = text,
                    Date = DateTime.Now
                });
                // Errors from the save propagate to the caller; nothing is retried.
                dbContext.SaveChanges();
            }
        }
    }
}
