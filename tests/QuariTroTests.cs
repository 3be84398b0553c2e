/*
 * Runs the QuariTro terminal program against a freshly created data folder with a scripted
 * sequence of replies, then checks both its console output and the stored contacts k1 to k5.
 */
using MongoDB.Bson;
using Xunit;

namespace Tests
{
    public class QuariTroTests
    {
        [Fact]
        public void UnmergesTheQueuedContactsThenReindexesTheirDirectoryOnly()
        {
            CWebServices.Start();
            var database = CDataFolder.Create();

            var output = CProcessRunner.Run(CProcessRunner.Terminal("QuariTro"),
                "localhost) : ", "\r", "compagnie : ", "1\r", "domaine : ", "1\r", "des contacts.", "x", "quitter.");

            // Only directory r1 may be reindexed, and r2 must never appear in the output.
            Assert.Contains("Indexation de l'annuaire r1... OK", output);
            Assert.DoesNotContain("annuaire r2...", output);
            Assert.Contains("Relancer les synchronisations", output);
            // Expected internal keys for each contact: k1 keeps one address, while k2 and k3 end
            // with none.
            var keys = new[] { new BsonArray { "jean.dupont@alpha.fr" }, new BsonArray(), new BsonArray() };
            for (int i = 0; i < 3; i++)
            {
                var contact = CDataFolder.Contact(database, "k" + (i + 1));
                Assert.Equal("k" + (i + 1), contact["PersonGuid"]);
                Assert.Equal(keys[i], contact["DirectoryInfos"]["InternalKeys"]);
            }
            // k4 and k5 must equal their given state exactly, so the run leaves them untouched.
            Assert.Equal(CDataFolder.Given("k4"), CDataFolder.Contact(database, "k4"));
            Assert.Equal(CDataFolder.Given("k5"), CDataFolder.Contact(database, "k5"));
        }
    }
}
