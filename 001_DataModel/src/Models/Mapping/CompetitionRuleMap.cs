/*
 * Entity Framework mapping for CompetitionRule: Id is the key, table CompetitionRule.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class CompetitionRuleMap : EntityTypeConfiguration<CompetitionRule> {
    public CompetitionRuleMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("CompetitionRule");
    }
  }
}
