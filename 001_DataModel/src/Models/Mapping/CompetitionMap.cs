/*
 * Entity Framework mapping for Competition: Id is the key, stored in table Competition.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class CompetitionMap : EntityTypeConfiguration<Competition> {
    public CompetitionMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Competition");
    }
  }
}
