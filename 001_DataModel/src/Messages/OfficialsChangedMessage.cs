/*
 * Empty MvvmLight message whose type alone is the signal sent.
 */
using GalaSoft.MvvmLight.Messaging;

namespace DataModel.Messages
{
    public class OfficialsChangedMessage : MessageBase
    {
    }
}
