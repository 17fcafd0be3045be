/*
 * Entity Framework mapping for Couple: key Id, stored in table Couple.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class CoupleMap : EntityTypeConfiguration<Couple> {
    public CoupleMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Couple");
    }
  }
}
