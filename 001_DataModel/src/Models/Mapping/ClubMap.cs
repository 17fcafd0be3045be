using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class ClubMap : EntityTypeConfiguration<Club> {
    public ClubMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Club");
    }
  }
}
