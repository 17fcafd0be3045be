/*
 * Entity Framework configuration that stores Event entities in the Event table, keyed by Id.
 */
using System.Data.Entity.ModelConfiguration;
namespace DataModel.Models.Mapping {
  public class EventMap : EntityTypeConfiguration<Event> {
    public EventMap() {
      // Primary Key
      HasKey(t => t.Id);

      // Table & Column Mappings
      ToTable("Event");
    }
  }
}
