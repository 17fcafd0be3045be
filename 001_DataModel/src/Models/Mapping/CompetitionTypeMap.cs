/*
 * Entity Framework mapping for CompetitionType: Id is the key, table CompetitionType.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class CompetitionTypeMap : EntityTypeConfiguration<CompetitionType> {
    public CompetitionTypeMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("CompetitionType");
    }
  }
}
