/*
 * Entity Framework mapping for DancesInCompetition: Id is the key, stored in table
 * DancesInCompetition.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DancesCompetitionMap : EntityTypeConfiguration<DancesInCompetition> {
    public DancesCompetitionMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("DancesInCompetition");
    }
  }
}
