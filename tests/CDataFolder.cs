using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A data folder of the database stand-in, written anew for each test: two companies, three
    /// domains, three directories (r1 is a favorite) and contacts for each unmerge rule.
    /// </summary>
    internal static class CDataFolder
    {
        public const string CONTACTS = @"[
  { '_id' : 'k1', 'PersonGuid' : 'p1', 'DomainGuid' : 'd1', 'Extra' : 1, 'Emails' : [{ 'Value' : 'Jean.Dupont@Alpha.FR', 'Type' : 'work' }], 'DirectoryInfos' : { 'DirectoryGuid' : 'r1', 'InternalKeys' : ['old'] } },
  { '_id' : 'k2', 'PersonGuid' : 'p1', 'DomainGuid' : 'd1', 'DirectoryInfos' : { 'DirectoryGuid' : 'r1', 'InternalKeys' : ['key'] } },
  { '_id' : 'k3', 'PersonGuid' : 'p1', 'DomainGuid' : 'd1', 'Emails' : [], 'DirectoryInfos' : { 'DirectoryGuid' : 'r1', 'InternalKeys' : [] } },
  { '_id' : 'k4', 'PersonGuid' : 'k4', 'DomainGuid' : 'd1', 'DirectoryInfos' : { 'DirectoryGuid' : 'r2', 'InternalKeys' : [] } },
  { '_id' : 'k5', 'PersonGuid' : 'p5', 'DomainGuid' : 'd2', 'DirectoryInfos' : { 'DirectoryGuid' : 'r3', 'InternalKeys' : ['z'] } }]";

        /// <summary>
        /// Writes the collections and points MONGO_STUB_DATA, which the programs started by the
        /// test inherit, at the new folder. Returns the folder of the DorsaLix database.
        /// </summary>
        public static string Create()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var database = Directory.CreateDirectory(Path.Combine(root, "DorsaLix")).FullName;
            File.WriteAllText(Path.Combine(database, "CCompany.json"), "[{ '_id' : 'c1', 'Name' : 'Alpha' }, { '_id' : 'c2', 'Name' : 'Beta' }]");
            File.WriteAllText(Path.Combine(database, "CDomain.json"), @"[{ '_id' : 'd1', 'Name' : 'alpha.fr', 'CompanyGuid' : 'c1' },
  { '_id' : 'd2', 'Name' : 'alpha.com', 'CompanyGuid' : 'c1' }, { '_id' : 'd3', 'Name' : 'beta.fr', 'CompanyGuid' : 'c2' }]");
            File.WriteAllText(Path.Combine(database, "CDirectory.json"), @"[{ '_id' : 'r1', 'DomainGuid' : 'd1', 'ServerType' : 0 },
  { '_id' : 'r2', 'DomainGuid' : 'd1', 'ServerType' : 1 }, { '_id' : 'r3', 'DomainGuid' : 'd2', 'ServerType' : 1 }]");
            File.WriteAllText(Path.Combine(database, "CContact.json"), CONTACTS);
            Environment.SetEnvironmentVariable("MONGO_STUB_DATA", root);
            return database;
        }

        /// <summary>
        /// The contact as the collection file holds it now.
        /// </summary>
        public static BsonDocument Contact(string database, string guid)
        {
            return Find(File.ReadAllText(Path.Combine(database, "CContact.json")), guid);
        }

        /// <summary>
        /// The contact as the test wrote it.
        /// </summary>
        public static BsonDocument Given(string guid)
        {
            return Find(CONTACTS, guid);
        }

        private static BsonDocument Find(string contacts, string guid)
        {
            return BsonSerializer.Deserialize<BsonArray>(contacts).Select(u => u.AsBsonDocument).Single(u => u["_id"] == guid);
        }
    }
}
