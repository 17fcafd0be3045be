/*
 * Pairs a country's long name with its IOC code in one row.
 */
namespace DataModel.Models
{
    public class CountryCode
    {
        public int Id { get; set; }
        public string LongName { get; set; }
        public string IocCode { get; set; }
    }
}
