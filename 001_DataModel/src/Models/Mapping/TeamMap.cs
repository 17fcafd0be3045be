using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  /// <summary>
  /// Teams are stored with the couples they derive from, in the Couple table.
  /// </summary>
  public class TeamMap : EntityTypeConfiguration<Team> {
  }
}
