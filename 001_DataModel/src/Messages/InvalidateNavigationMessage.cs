/*
 * Plain message object that carries a Competition and does not derive from MessageBase.
 */
using DataModel.Models;

namespace DataModel.Messages
{
    public class InvalidateNavigationMessage 
    {
        public Competition Competition { get; set; }
    }
}
