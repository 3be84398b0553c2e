/*
 * Checks that CCryptingManager round-trips AES and DES with the same key, fails with another key,
 * and gives back undecodable input.
 */
using DorsaLix;
using Xunit;

namespace Tests
{
    public class CryptingManagerTests
    {
        /// <summary>
        /// Longer than one AES block of 16 bytes and one DES block of 8, and holds an accented
        /// letter.
        /// </summary>
        private const string TEXT = "Une chaîne bien plus longue qu'un bloc, pour AES comme pour DES : 0123456789";

        [Fact]
        public void AesAndDesGiveATextLongerThanOneBlockBackWhole()
        {
            var manager = new CCryptingManager("clé de l'utilisateur");

            Assert.Equal(TEXT, manager.UncryptAes(manager.CryptAes(TEXT)));
            Assert.Equal(TEXT, manager.UncryptDes(manager.CryptDes(TEXT)));
        }

        [Fact]
        public void AnotherKeyDoesNotGiveTheTextBack()
        {
            var manager = new CCryptingManager("clé de l'utilisateur");
            var other = new CCryptingManager("autre clé");

            Assert.NotEqual(TEXT, other.UncryptAes(manager.CryptAes(TEXT)));
            Assert.NotEqual(TEXT, other.UncryptDes(manager.CryptDes(TEXT)));
        }

        [Fact]
        public void UndecodableInputComesBackAsItIs()
        {
            var manager = new CCryptingManager();

            // Text that is not base64 is expected back unchanged, here with the key-less
            // constructor.
            Assert.Equal("pas du base64 !", manager.UncryptAes("pas du base64 !"));
            Assert.Equal("pas du base64 !", manager.UncryptDes("pas du base64 !"));
        }
    }
}
