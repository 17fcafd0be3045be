/*
 * Configures how Entity Framework stores Section in the "Section" table, keyed by Id.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class SectionMap : EntityTypeConfiguration<Section> {
    public SectionMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Properties
      Property(t => t.SectionName).IsRequired().HasMaxLength(50);

      // Table & Column Mappings
      ToTable("Section");
      Property(t => t.Id).HasColumnName("Id");
      // The SectionName property is stored in a column named "Section", not one named after the
      // property.
      Property(t => t.SectionName).HasColumnName("Section");
    }
  }
}
