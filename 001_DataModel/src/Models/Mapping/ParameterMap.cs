/*
 * Entity Framework mapping for Parameter: key Id, stored in table Parameter.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class ParameterMap : EntityTypeConfiguration<Parameter> {
    public ParameterMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Parameter");
    }
  }
}
