/*
 * Checks the email check on accepted and refused forms, and the administrator check where no
 * Windows identity exists.
 */
using DorsaLixManager;
using Xunit;

namespace Tests
{
    public class CDbToolsTests
    {
        [Fact]
        public void IsValidEmailTellsAddressesFromOtherStrings()
        {
            foreach (var email in new[] { "jean.dupont@alpha.fr", "j-d+1@mail.alpha.com", "\"jean dupont\"@alpha.fr", "jean@[10.0.0.1]" })
            {
                Assert.True(CDbTools.IsValidEmail(email), email);
            }
            // Doubled or trailing dots, an empty local part, a dotless domain, a long last label
            // and a space are all refused.
            foreach (var text in new[] { "jean..dupont@alpha.fr", "jean.@alpha.fr", "@alpha.fr", "jean@alpha", "jean@alpha.francais", "jean dupont" })
            {
                Assert.False(CDbTools.IsValidEmail(text), text);
            }
        }

        [Fact]
        public void IsUserAdministratorIsFalseWithoutAWindowsIdentity()
        {
            Assert.False(CDbTools.IsUserAdministrator());
        }
    }
}
