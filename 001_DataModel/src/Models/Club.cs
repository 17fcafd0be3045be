namespace DataModel.Models
{
    /// <summary>
    /// A club is just a company.
    /// This is optional in a competition, can be used for statistical purpose
    /// </summary>
    public class Club
    {

        /// <summary>
        /// Database Id, set by the database
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name of the company/club.
        /// </summary>
        public string ClubName { get; set; }

        /// <summary>
        /// Region of the Germany
        /// </summary>
        public string Region { get; set; }
    }
}
