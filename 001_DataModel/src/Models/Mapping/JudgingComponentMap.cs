/*
 * Entity Framework mapping for JudgingComponent: Id is the key, stored in table JudgingComponent.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class JudgingComponentMap : EntityTypeConfiguration<JudgingComponent> {
    public JudgingComponentMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("JudgingComponent");
    }
  }
}
