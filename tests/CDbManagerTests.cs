using DorsaLix;
using DorsaLixManager;
using MongoDB.Bson;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class CDbManagerTests
    {
        private readonly string _database = CDataFolder.Create();
        private readonly CDbManager _manager = new CDbManager("localhost");

        [Fact]
        public void QueriesGiveTheStoredDocuments()
        {
            Assert.Equal(new[] { "Alpha", "Beta" }, _manager.GetAllCompanies().Select(u => u.Name));
            Assert.Equal(new[] { "d1", "d2" }, _manager.GetAllDomains("c1").Select(u => u.Guid));
            Assert.Equal(new[] { "r1", "r2" }, _manager.GetAllDirectories("d1").Select(u => u.Guid));
            // r1 has ServerType 0, LDAP_FAVORITE, so passing true leaves it out.
            Assert.Equal(new[] { "r2" }, _manager.GetAllDirectories("d1", true).Select(u => u.Guid));
            Assert.Equal(new[] { "r1", "r2", "r3" }, _manager.GetAllDirectoriesGuids(_manager.GetAllDomains("c1")));
            Assert.Equal(new[] { "r2", "r3" }, _manager.GetAllDirectoriesGuids(_manager.GetAllDomains("c1"), true));
            Assert.Equal("d2", _manager.GetDirectory("r3").DomainGuid);
            Assert.Null(_manager.GetDirectory("inconnu"));
            // k5 belongs to d2 and is left out.
            Assert.Equal(new[] { "k1", "k2", "k3", "k4" }, _manager.GetAllContactsGuids("d1"));
        }

        [Fact]
        public void UnMergeContactMakesTheContactItsOwnPersonWithItsValidEmailAsOnlyKey()
        {
            // k1 holds a valid mixed-case email, k2 a blank and k3 an invalid one.
            Assert.True(_manager.UnMergeContact("k1", "Jean.Dupont@Alpha.FR").Ok);
            Assert.True(_manager.UnMergeContact("k2", " ").Ok);
            Assert.True(_manager.UnMergeContact("k3", "pas-un-email").Ok);

            var k1 = CDataFolder.Contact(_database, "k1");
            Assert.Equal("k1", k1["PersonGuid"]);
            // The key list becomes the lowercased email alone, and the old key is dropped.
            Assert.Equal(new BsonArray { "jean.dupont@alpha.fr" }, k1["DirectoryInfos"]["InternalKeys"]);
            Assert.Equal("r1", k1["DirectoryInfos"]["DirectoryGuid"]);
            // A field that CContact does not map must survive the unmerge.
            Assert.Equal(1, k1["Extra"]);
            foreach (var guid in new[] { "k2", "k3" })
            {
                Assert.Equal(guid, CDataFolder.Contact(_database, guid)["PersonGuid"]);
                // A blank or invalid email leaves no key, but the contact still becomes its own
                // person.
                Assert.Equal(new BsonArray(), CDataFolder.Contact(_database, guid)["DirectoryInfos"]["InternalKeys"]);
            }
            Assert.Equal(CDataFolder.Given("k4"), CDataFolder.Contact(_database, "k4"));
            Assert.Equal(CDataFolder.Given("k5"), CDataFolder.Contact(_database, "k5"));
        }

        [Fact]
        public void CleanRepairsTheDatabaseAndGivesBackItsFailure()
        {
            Assert.True(_manager.Clean<CContact>().Ok);
            // The repair rewrites every collection file, and k1 must read back equal to what was
            // written.
            Assert.Equal(CDataFolder.Given("k1"), CDataFolder.Contact(_database, "k1"));

            // Truncated JSON in another collection makes the repair fail, which Clean<CContact>
            // must return as an error message rather than throw.
            File.WriteAllText(Path.Combine(_database, "CDomain.json"), "[{ '_id' : ");
            Assert.False(string.IsNullOrEmpty(_manager.Clean<CContact>().ErrorMessage));
        }
    }
}
