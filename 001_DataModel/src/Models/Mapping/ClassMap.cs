/*
 * Entity Framework configuration that stores Class entities in the Class table, keyed by Id.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class ClassMap : EntityTypeConfiguration<Class> {
    public ClassMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Class");
    }
  }
}
