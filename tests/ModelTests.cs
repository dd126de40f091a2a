/*
 * Calls the model persistence methods directly inside a running application through Host.Run, then
 * checks what they return and what the store file holds. Counter is a second model with a string
 * key and an int field, used to check that records match on their key alone.
 */
using System.IO;
using Nebulosa.Data.Orm;
using Nebulosa.Models;
using Xunit;

namespace Nebulosa.Tests
{
    public class Counter : Model
    {
        /// <summary>
        /// Marks Name as the key the store matches Counter records on in these tests.
        /// </summary>
        [PrimaryKey]
        public string Name { get; set; }

        public int Hits { get; set; }
    }

    public class ModelTests
    {
        static DatabaseConfigModel Config(string type, string server)
        {
            return new DatabaseConfigModel { DatabaseType = type, DatabaseServer = server, DatabaseName = "nebulosa" };
        }

        static string ServerOf(string type)
        {
            // A model holding only the key asks the store for the record with that DatabaseType; a
            // null result becomes "none".
            DatabaseConfigModel found = (DatabaseConfigModel)new DatabaseConfigModel { DatabaseType = type }.Get();
            return found == null ? "none" : found.DatabaseServer;
        }

        [Fact]
        public void UpdateReplacesTheStoredRecordAndLeavesUnstoredKeysOut()
        {
            using (Site site = new Site())
            {
                string found = site.Start().Run(() =>
                {
                    Config("sqlserver", "first").Insert();
                    Config("sqlserver", "second").Update();
                    // Update with a key not yet stored, expected to add nothing.
                    Config("mysql", "third").Update();
                    return ServerOf("sqlserver") + " " + ServerOf("mysql");
                });

                Assert.Equal("second none", found);
                string file = File.ReadAllText(site.StorePath);
                Assert.Contains("\\\"DatabaseServer\\\":\\\"second\\\"", file);
                Assert.DoesNotContain("first", file);
                Assert.DoesNotContain("third", file);
            }
        }

        [Fact]
        public void DeleteRemovesOnlyTheRecordWithTheModelsKey()
        {
            using (Site site = new Site())
            {
                string found = site.Start().Run(() =>
                {
                    Config("sqlserver", "first").Insert();
                    Config("mysql", "second").Insert();
                    Config("oracle", "third").Delete();
                    // Same key but a different server: the expected "first none" shows Delete
                    // matches on the key, not on all fields.
                    Config("mysql", "other").Delete();
                    return ServerOf("sqlserver") + " " + ServerOf("mysql");
                });

                Assert.Equal("first none", found);
                string file = File.ReadAllText(site.StorePath);
                Assert.Contains("first", file);
                Assert.DoesNotContain("mysql", file);
            }
        }

        [Fact]
        public void HidrateFillsAKeyOnlyModelAndLeavesAnUnknownKeyAsItWas()
        {
            using (Site site = new Site())
            {
                string found = site.Start().Run(() =>
                {
                    Config("sqlserver", "first").Insert();
                    DatabaseConfigModel known = new DatabaseConfigModel { DatabaseType = "sqlserver" };
                    // Preset server on a key the store lacks; Hidrate is expected to leave it, and
                    // the unset DatabaseName adds nothing after the last space, hence "first
                    // nebulosa kept ".
                    DatabaseConfigModel unknown = new DatabaseConfigModel { DatabaseType = "oracle", DatabaseServer = "kept" };
                    known.Hidrate();
                    unknown.Hidrate();
                    return known.DatabaseServer + " " + known.DatabaseName + " " + unknown.DatabaseServer + " " + unknown.DatabaseName;
                });

                Assert.Equal("first nebulosa kept ", found);
            }
        }

        [Fact]
        public void InsertUpdateAndDeleteMatchOnKeysAloneWhenOtherFieldsAreValueTypes()
        {
            using (Site site = new Site())
            {
                site.Start().Run(() =>
                {
                    // Trace: the second "a" insert is expected to be dropped, "b" goes from 1 to 3
                    // by Update, and "c" is inserted then deleted, leaving a with 1 and b with 3.
                    new Counter { Name = "a", Hits = 1 }.Insert();
                    new Counter { Name = "a", Hits = 2 }.Insert();
                    new Counter { Name = "b", Hits = 1 }.Insert();
                    new Counter { Name = "b", Hits = 3 }.Update();
                    new Counter { Name = "c", Hits = 1 }.Insert();
                    new Counter { Name = "c", Hits = 1 }.Delete();
                    return "";
                });

                // The escaped quotes match the form in which the record list is written into the
                // file.
                Assert.Contains("[{\\\"Name\\\":\\\"a\\\",\\\"Hits\\\":1},{\\\"Name\\\":\\\"b\\\",\\\"Hits\\\":3}]", File.ReadAllText(site.StorePath));
            }
        }
    }
}
