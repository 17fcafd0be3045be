/*
 * An Entity Framework context that chooses its store from a data source string, exposes the entity
 * sets, and keeps two side stores. A string starting with "Data Source" is used as a full
 * connection string. Any other string is taken as a SQL Server Compact file path, migrated when
 * the file exists and created through DatabaseCreator with the XML content when it does not. Named
 * parameters are binary-serialized into Parameter rows and read back through a binder that limits
 * which types can be built. A per-user officials list lives in the current-user registry, loaded
 * lazily by OfficialDb and written back by SaveOfficialDb.
 */
namespace DataModel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Validation;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using DataModel.Migrations;
    using Microsoft.Win32;

    public class ScrutinusContext : DbContext
    {
        /// <summary>
        /// Stays null until OfficialDb is first read, then caches the loaded list for the life of
        /// this context.
        /// </summary>
        private List<SerialiazableOfficial> officialsDb;

        /// <summary>
        /// Reuses the static CurrentDataSource with no initial XML, so it throws
        /// ArgumentNullException unless some earlier constructor call has set a source.
        /// </summary>
        public ScrutinusContext()
            : this(CurrentDataSource, "")
        {
        }

        /// <summary>
        /// Both branches only set the connection and register an initializer. Entity Framework runs
        /// the initializer when the database is first used, not here.
        /// </summary>
        public ScrutinusContext(string dataSource, string xmlInitialContent)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource", "CurrentDataSource cannot be null");
            }

            // Stored before any other step, so later parameterless constructions and
            // GetNewScrutinusContext reuse this source.
            CurrentDataSource = dataSource;
            // For example, "Data Source=srv;Initial Catalog=x" takes the else branch unchanged,
            // while "C:\event.sdf" is prefixed with "Data Source=" below.
            if (!dataSource.StartsWith("Data Source"))
            {
                // DefaultConnectionFactory is static, so this also changes the factory for every
                // context created later in the process.
                Database.DefaultConnectionFactory = new
                System.Data.Entity.Infrastructure.SqlCeConnectionFactory("System.Data.SqlServerCe.4.0");
                this.Database.Connection.ConnectionString = "Data Source=" + dataSource;

                // An existing file is brought up to the latest migration in Configuration. A
                // missing file is created and seeded from xmlInitialContent instead.
                if (File.Exists(dataSource))
                {
                    Database.SetInitializer(new MigrateDatabaseToLatestVersion<ScrutinusContext, Configuration>());
                }
                else
                {
                    Database.SetInitializer(new DatabaseCreator(xmlInitialContent));
                }
            }
            else
            {
                // A full connection string always gets the creating initializer, never the
                // migration one.
                this.Database.Connection.ConnectionString = dataSource;
                Database.SetInitializer(new DatabaseCreator(xmlInitialContent));
            }
        }

        public DbSet<AgeGroup> AgeGroups { get; set; }
        public DbSet<Class> Classes { get; set; }
        public DbSet<ClimbUp> ClimbUps { get; set; }
        public DbSet<Competition> Competitions { get; set; }
        public DbSet<Couple> Couples { get; set; }
        public DbSet<Team> Teams { get; set; }
        public DbSet<Dance> Dances { get; set; }
        public DbSet<DanceInRound> DancesInRounds { get; set; }
        public DbSet<DancesInCompetition> DancesCompetition { get; set; }
        public DbSet<Drawing> Drawings { get; set; }
        public DbSet<DrawingType> DrawingTypes { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<Marking> Markings { get; set; }
        public DbSet<Official> Officials { get; set; }
        public DbSet<OfficialInCompetition> OfficialCompetition { get; set; }
        public DbSet<Participant> Participants { get; set; }
        public DbSet<Qualified> Qualifieds { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Round> Rounds { get; set; }
        public DbSet<RoundType> RoundTypes { get; set; }
        public DbSet<Section> Sections { get; set; }
        public DbSet<CompetitionRule> CompetitionRules { get; set; }
        public DbSet<CompetitionType> CompetitionTypes { get; set; }
        public DbSet<DanceTemplate> DanceTemplates { get; set; }
        public DbSet<JudgingComponent> JudgingComponents { get; set; }
        public DbSet<CountryCode> CountryCodes { get; set; }
        public DbSet<Club> Clubs { get; set; }
        public DbSet<Parameter> Parameters { get; set; }

        /// <summary>
        /// Returns the same list instance on every call. Callers change it in place and must call
        /// SaveOfficialDb to persist those changes.
        /// </summary>
        public IList<SerialiazableOfficial> OfficialDb
        {
            get
            {
                if (officialsDb == null)
                {
                    LoadOfficialDb();
                }

                return officialsDb;
            }
        }

        /// <summary>
        /// Opens the registry key for writing, creating it if absent, and stores the whole cached
        /// list as one binary value named "Officials". The value is replaced on every call.
        /// </summary>
        public void SaveOfficialDb()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\obvevo\TPS.net", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.SetValue);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\obvevo\TPS.net");
            }
            
            var memstream = new MemoryStream();
            var formatter = new BinaryFormatter();
            formatter.Serialize(memstream, officialsDb);

            key.SetValue("Officials", memstream.GetBuffer(), RegistryValueKind.Binary);
            key.Close();
        }

        /// <summary>
        /// A missing key and a missing "Officials" value both give an empty list, so OfficialDb
        /// never returns null.
        /// </summary>
        private void LoadOfficialDb()
        {
            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\obvevo\TPS.net");
            if (key == null)
            {
                officialsDb = new List<SerialiazableOfficial>();
            }
            else
            {
                var data = (byte[])key.GetValue("Officials");
                // The key is closed before deserializing because only the byte array is needed
                // from here on.
                key.Close();
                if (data == null)
                {
                    officialsDb = new List<SerialiazableOfficial>();
                }
                else
                {
                    MemoryStream memstream = new MemoryStream(data);
                    BinaryFormatter formatter = new BinaryFormatter();
                    officialsDb = (List<SerialiazableOfficial>)formatter.Deserialize(memstream);    
                }
            }
        }

        /// <summary>
        /// Serializes before touching the database, so a value that cannot be serialized is logged
        /// and rethrown with no row added. The lookup is by exact name and inserts a row when none
        /// exists. SaveChanges also commits any other pending changes tracked by this context.
        /// </summary>
        public void SetParameter(string parameterName, object value)
        {
            var memstream = new MemoryStream();
            var formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(memstream, value);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception serializing object: " + ex.Message);
                throw;
            }

            // Find the parameter in the database
            var parameter = Parameters.SingleOrDefault(p => p.ParameterName == parameterName);
            if (parameter == null)
            {
                parameter = new Parameter();
                parameter.ParameterName = parameterName;
                Parameters.Add(parameter);
            }

            parameter.SerializedValue = memstream.GetBuffer();
            this.SaveChanges();
        }

        /// <summary>
        /// If no row has this name, defaultValue is returned without deserializing. For example,
        /// GetParameter&lt;int&gt;("x", 5) with no "x" row gives 5. SingleOrDefault throws if two
        /// rows share the name.
        /// </summary>
        public T GetParameter<T>(string parameterName, T defaultValue = default(T))
        {
            var parameter = Parameters.SingleOrDefault(p => p.ParameterName == parameterName);

            if (parameter == null)
            {
                return defaultValue;
            }

            var memstream = new MemoryStream(parameter.SerializedValue);
            // The binder is built from T, so only T and the types reachable through its serialized
            // fields can come out of the stored bytes. Anything else fails with a
            // SerializationException.
            var formatter = new BinaryFormatter { Binder = new ParameterBinder(typeof(T)) };
            return (T)formatter.Deserialize(memstream);
        }

        /// <summary>
        /// Lets the formatter build only the requested type and the types its serialized fields
        /// declare, so a database file from elsewhere cannot make it create any other type.
        /// </summary>
        private class ParameterBinder : SerializationBinder
        {
            /// <summary>
            /// Grows only in the constructor. Its contents are then fixed for the life of the
            /// binder.
            /// </summary>
            private readonly HashSet<Type> allowed = new HashSet<Type>();

            public ParameterBinder(Type type)
            {
                Allow(type);
            }

            private void Allow(Type type)
            {
                // HashSet.Add returns false for a type already seen, which ends the recursion on
                // self-referencing or cyclic field types.
                if (type == null || !allowed.Add(type)) return;
                // GetElementType is null for non-arrays, which the guard above absorbs. For int[]
                // this adds int.
                Allow(type.GetElementType());
                foreach (var argument in type.GetGenericArguments()) Allow(argument);
                // Walks up the base chain with DeclaredOnly, so private fields of every base class
                // are covered exactly once. Fields marked NonSerialized are skipped, since the
                // formatter never writes them.
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsNotSerialized) Allow(field.FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Matches on full type name only and ignores the assembly name in the stream. An
                // unknown name throws, and the exception reaches the caller of GetParameter.
                var type = allowed.FirstOrDefault(t => t.FullName == typeName);
                if (type == null) throw new SerializationException("Type not allowed in a parameter: " + typeName);
                return type;
            }
        }

        /// <summary>
        /// Removes the row and saves at once, which also commits any other pending changes on this
        /// context.
        /// </summary>
        public void DeleteQualified(Qualified qualified)
        {
            Qualifieds.Remove(qualified);
            this.SaveChanges();
        }

        /// <summary>
        /// Equivalent to the parameterless constructor, so it depends on CurrentDataSource having
        /// been set.
        /// </summary>
        public static ScrutinusContext GetNewScrutinusContext()
        {
            return new ScrutinusContext();
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this convention Entity Framework does not create or check its EdmMetadata
            // table.
            modelBuilder.Conventions.Remove<System.Data.Entity.Infrastructure.IncludeMetadataConvention>();
            // SQLite, which stands in for SQL Server Compact off Windows, has no image type.
            if (Database.Connection.GetType().Name == "SQLiteConnection")
            {
                // Maps every byte[] property to a blob column. Adding it after
                // ColumnAttributeConvention makes its column type win over one set by a column
                // attribute.
                var blob = new System.Data.Entity.ModelConfiguration.Conventions.Convention();
                blob.Properties<byte[]>().Configure(c => c.HasColumnType("blob"));
                modelBuilder.Conventions.AddAfter<System.Data.Entity.ModelConfiguration.Conventions.ColumnAttributeConvention>(blob);
            }
            // Each map class holds the table, key and relationship setup for one entity. An entity
            // whose map is missing here falls back to default conventions.
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.AgeGroupMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.ClassMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.CompetitionMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.CoupleMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.TeamMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DanceMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DanceInRoundMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DancesCompetitionMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DrawingMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DrawingTypeMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.EventMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.MarkingMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.OfficialMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.OfficialInCompetitionMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.ParticipantMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.QualifiedMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.RoleMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.RoundMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.RoundTypeMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.SectionMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.CompetitionRuleMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.CompetitionTypeMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.DanceTemplateMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.JudgingComponentMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.CountryCodeMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.ClimbUpMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.ClubMap());
            modelBuilder.Configurations.Add(new DataModel.Models.Mapping.ParameterMap());
        }

        /// <summary>
        /// Shared by every instance and thread in the process, and overwritten by each constructor
        /// call.
        /// </summary>
        public static string CurrentDataSource { get; set; }
    }
}
