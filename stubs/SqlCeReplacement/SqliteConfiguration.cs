// Stand-in for SQL Server Compact, which is Windows only: EF6 configuration that lets the data
// context work against SQLite files through the System.Data.SQLite EF6 provider. Named in the
// app.config of each program or test that opens a context (codeConfigurationType).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.SQLite;
using System.Linq;

namespace SqlCeReplacement
{
    public class SqliteConfiguration : DbConfiguration
    {
        public SqliteConfiguration()
        {
            const string provider = "System.Data.SQLite";
            SetProviderFactoryResolver(new FactoryResolver());
            SetTableExistenceChecker(provider, new SqliteTableExistenceChecker());
            SetMigrationSqlGenerator(provider, () => new SqliteMigrationSqlGenerator());
            AddInterceptor(new DataSourceInterceptor());
        }

        /// <summary>
        /// The netstandard build of SQLite does not expose its factory through the connection.
        /// </summary>
        private class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }

        /// <summary>
        /// Opening a missing file creates it empty, so existence is told by the tables in it.
        /// </summary>
        private class SqliteTableExistenceChecker : TableExistenceChecker
        {
            public override bool AnyModelTableExistsInDatabase(ObjectContext context, DbConnection connection, IEnumerable<EntitySet> modelTables, string edmMetadataContextTableName)
            {
                var names = modelTables.Select(GetTableName).ToList();
                bool close = connection.State != System.Data.ConnectionState.Open;
                if (close) connection.Open();
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                        using (var reader = command.ExecuteReader())
                            while (reader.Read())
                                if (names.Contains(reader.GetString(0))) return true;
                    }
                    return false;
                }
                finally
                {
                    if (close) connection.Close();
                }
            }
        }

        /// <summary>
        /// EF sees a changed connection string only through DataSource, which SQLite leaves empty
        /// until the connection opens.
        /// </summary>
        private class DataSourceInterceptor : IDbConnectionInterceptor
        {
            public void DataSourceGot(DbConnection c, DbConnectionInterceptionContext<string> i) { if (c is SQLiteConnection) i.Result = c.ConnectionString; }
            public void BeginningTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
            public void BeganTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
            public void Closing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Closed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void ConnectionStringGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringSetting(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionStringSet(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionTimeoutGetting(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void ConnectionTimeoutGot(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void DatabaseGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DatabaseGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DataSourceGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void Disposing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Disposed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void EnlistingTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
            public void EnlistedTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
            public void Opening(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Opened(DbConnection c, DbConnectionInterceptionContext i) { }
            public void ServerVersionGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ServerVersionGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void StateGetting(DbConnection c, DbConnectionInterceptionContext<System.Data.ConnectionState> i) { }
            public void StateGot(DbConnection c, DbConnectionInterceptionContext<System.Data.ConnectionState> i) { }
        }

        /// <summary>
        /// The SQL of creating and migrating a database: tables, columns, drops, renames and the
        /// migration history row. Foreign keys, indexes and column changes are left out.
        /// </summary>
        private class SqliteMigrationSqlGenerator : MigrationSqlGenerator
        {
            public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
            {
                ProviderManifest = ((System.Data.Entity.Core.Common.DbProviderServices)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance.GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices))).GetProviderManifest(providerManifestToken);
                foreach (var operation in migrationOperations)
                {
                    // The dynamic call picks the most specific Sql overload at run time; any
                    // operation without its own overload falls to the MigrationOperation one,
                    // returns null and is skipped, so for example adding a foreign key or an index
                    // writes no SQL here, while EF's SQL Server generator writes a statement for
                    // each.
                    string sql = Sql(operation as dynamic);
                    if (sql != null) yield return new MigrationStatement { Sql = sql };
                }
            }

            private static string Name(string name)
            {
                // Only the part after the last dot is kept, so "dbo.Couple" becomes "Couple" and
                // the schema is dropped, whereas EF's SQL Server generator writes schema and
                // table, as [dbo].[Couple].
                return "\"" + name.Split('.').Last() + "\"";
            }

            private string Column(ColumnModel column, bool soleIdentityKey)
            {
                if (soleIdentityKey) return Name(column.Name) + " integer PRIMARY KEY AUTOINCREMENT";
                return Name(column.Name) + " " + (column.StoreType ?? ProviderManifest.GetStoreType(column.TypeUsage).EdmType.Name) + (column.IsNullable == false ? " NOT NULL" : "");
            }

            private string Sql(CreateTableOperation op)
            {
                var keys = op.PrimaryKey.Columns.ToList();
                bool identity = keys.Count == 1 && op.Columns.Single(c => c.Name == keys[0]).IsIdentity;
                var columns = op.Columns.Select(c => Column(c, identity && c.Name == keys[0])).ToList();
                if (!identity) columns.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(Name)) + ")");
                return "CREATE TABLE " + Name(op.Name) + " (" + string.Join(", ", columns) + ")";
            }

            private string Sql(AddColumnOperation op) { return "ALTER TABLE " + Name(op.Table) + " ADD COLUMN " + Column(op.Column, false); }
            private string Sql(DropColumnOperation op) { return "ALTER TABLE " + Name(op.Table) + " DROP COLUMN " + Name(op.Name); }
            private string Sql(DropTableOperation op) { return "DROP TABLE " + Name(op.Name); }
            private string Sql(RenameTableOperation op) { return "ALTER TABLE " + Name(op.Name) + " RENAME TO " + Name(op.NewName); }
            private string Sql(RenameColumnOperation op) { return "ALTER TABLE " + Name(op.Table) + " RENAME COLUMN " + Name(op.Name) + " TO " + Name(op.NewName); }
            private string Sql(MigrationOperation op) { return null; }

            /// <summary>
            /// The migration history row, with EF's own values written as literals (as every
            /// migration SQL generator does: a migration statement carries no parameters).
            /// </summary>
            private string Sql(HistoryOperation op)
            {
                var insert = (System.Data.Entity.Core.Common.CommandTrees.DbInsertCommandTree)op.CommandTrees.Single();
                var clauses = insert.SetClauses.Cast<System.Data.Entity.Core.Common.CommandTrees.DbSetClause>().ToList();
                var columns = clauses.Select(c => Name(((System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression)c.Property).Property.Name));
                var values = clauses.Select(c => Literal(((System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)c.Value).Value));
                return "INSERT INTO " + Name(((System.Data.Entity.Core.Common.CommandTrees.DbScanExpression)insert.Target.Expression).Target.Table) + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
            }

            private static string Literal(object value)
            {
                var bytes = value as byte[];
                if (bytes != null) return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
