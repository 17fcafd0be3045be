/*
 * Entity Framework mapping for Drawing: key Id, stored in table Drawing.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DrawingMap : EntityTypeConfiguration<Drawing> {
    public DrawingMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Drawing");
    }
  }
}
