/*
 * Entity Framework mapping for Official: key Id, stored in table Official.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class OfficialMap : EntityTypeConfiguration<Official> {
    public OfficialMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Official");
    }
  }
}
