/*
 * Entity Framework mapping for AgeGroup: key Id, stored in table AgeGroup.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class AgeGroupMap : EntityTypeConfiguration<AgeGroup> {
    public AgeGroupMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("AgeGroup");
    }
  }
}
