/*
 * Entity Framework mapping for Marking: key Id, stored in table Marking.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class MarkingMap : EntityTypeConfiguration<Marking> {
    public MarkingMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Marking");
    }
  }
}
