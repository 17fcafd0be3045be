using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class RoleMap : EntityTypeConfiguration<Role> {
    public RoleMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Role");
    }
  }
}
