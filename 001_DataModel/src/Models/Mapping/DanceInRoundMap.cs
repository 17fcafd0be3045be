/*
 * Entity Framework mapping for DanceInRound: Id is the key, table DanceInRound.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class DanceInRoundMap : EntityTypeConfiguration<DanceInRound> {
    public DanceInRoundMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("DanceInRound");
    }
  }
}
