/*
 * Entity Framework mapping for Qualified: key Id, stored in table Qualified.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class QualifiedMap : EntityTypeConfiguration<Qualified> {
    public QualifiedMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Qualified");
    }
  }
}
