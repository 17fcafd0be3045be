/*
 * Entity Framework configuration that stores Round entities in the Round table, keyed by Id.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class RoundMap : EntityTypeConfiguration<Round> {
    public RoundMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Round");
    }
  }
}
