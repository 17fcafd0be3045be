/*
 * Entity Framework mapping for Participant: Id is the key, stored in table Participant.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class ParticipantMap : EntityTypeConfiguration<Participant> {
    public ParticipantMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Participant");
    }
  }
}
