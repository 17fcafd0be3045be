/*
 * MvvmLight message that carries one competition's id as an int.
 */
using GalaSoft.MvvmLight.Messaging;

namespace DataModel.Messages
{
    public class StartlistChangesMessage : MessageBase
    {
        public int CompetitionId { get; set; }
    }
}
