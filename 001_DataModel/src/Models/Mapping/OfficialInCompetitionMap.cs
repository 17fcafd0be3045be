/*
 * Entity Framework mapping for OfficialInCompetition: Id is the primary key, stored in table
 * OfficialInCompetition.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class OfficialInCompetitionMap : EntityTypeConfiguration<OfficialInCompetition> {
    public OfficialInCompetitionMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("OfficialInCompetition");
    }
  }
}
