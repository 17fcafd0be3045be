/*
 * Entity Framework configuration that stores Dance entities in the Dance table, keyed by Id.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DanceMap : EntityTypeConfiguration<Dance> {
    public DanceMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Dance");
    }
  }
}
