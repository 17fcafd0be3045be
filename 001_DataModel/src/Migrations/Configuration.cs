/*
 * Entity Framework migrations configuration for ScrutinusContext. Automatic migrations are on,
 * schema changes that drop data are allowed, the context key is fixed, and Seed adds no data.
 */
namespace DataModel.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using DataModel.Models;

    internal sealed class Configuration : DbMigrationsConfiguration<ScrutinusContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;
            ContextKey = "DataModel.Models.ScrutinusContext";
        }

        protected override void Seed( ScrutinusContext context )
        {
            //  This method will be called after migrating to the latest version.
        }
    }
}
