/*
 * Entity Framework mapping for DrawingType: Id is the key, table DrawingType.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DrawingTypeMap : EntityTypeConfiguration<DrawingType> {
    public DrawingTypeMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("DrawingType");
    }
  }
}
