/*
 * Configures how Entity Framework stores RoundType in the "RoundType" table, with Id as the key
 * and Name required and at most 150 characters.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class RoundTypeMap : EntityTypeConfiguration<RoundType> {
    public RoundTypeMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Properties
      Property(t => t.Name).IsRequired().HasMaxLength(150);

      // Table & Column Mappings
      ToTable("RoundType");
      Property(t => t.Id).HasColumnName("Id");
      Property(t => t.IsFinal).HasColumnName("IsFinal");
      Property(t => t.Name).HasColumnName("Name");
    }
  }
}
