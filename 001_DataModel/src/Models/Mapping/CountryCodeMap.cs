/*
 * Entity Framework mapping for CountryCode: Id is the key, stored in table CountryCode.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class CountryCodeMap : EntityTypeConfiguration<CountryCode> {
    public CountryCodeMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("CountryCode");
    }
  }
}
