/*
 * Entity Framework mapping for ClimbUp: key Id, stored in table ClimbUp.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class ClimbUpMap : EntityTypeConfiguration<ClimbUp> {
    public ClimbUpMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("ClimbUp");
    }
  }
}
