/*
 * Entity Framework mapping for DanceTemplate: Id is the key, table DanceTemplate.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DanceTemplateMap : EntityTypeConfiguration<DanceTemplate> {
    public DanceTemplateMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("DanceTemplate");
    }
  }
}
