using DorsaLixManager;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class CDbCmdTests
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly CDbManager _manager;

        public CDbCmdTests()
        {
            // The folder and MONGO_STUB_DATA are set before the manager is made; xUnit builds a
            // new instance for each test, so each test starts from the same data.
            CDataFolder.Create();
            _manager = new CDbManager("localhost");
            Console.SetOut(_output);
        }

        [Fact]
        public void ChooseCompanyAsksAgainUntilANumberOfTheMenuOrALL()
        {
            // With two companies, 3 is past the menu and Beta is no number, so both are asked
            // again; 2 gives c2, the menu counting from 1.
            Console.SetIn(new StringReader("3\nBeta\n2\nALL\n"));

            Assert.Equal(new[] { "c2" }, CDbCmd.ChooseCompany(_manager).Select(u => u.Guid));
            Assert.Equal(new[] { "c1", "c2" }, CDbCmd.ChooseCompany(_manager).Select(u => u.Guid));
            Assert.Equal(4, _output.ToString().Split("Choisissez votre compagnie").Length - 1);
        }

        [Fact]
        public void ChooseDomainAsksForOneCompanyAndTakesEveryDomainOfSeveral()
        {
            var companies = _manager.GetAllCompanies();
            // 0 is refused, then 2 gives d2 of c1; with two companies no prompt is shown and every
            // domain is taken.
            Console.SetIn(new StringReader("0\n2\nALL\n"));

            Assert.Equal(new[] { "d2" }, CDbCmd.ChooseDomain(_manager, companies.Take(1).ToArray()).Select(u => u.Guid));
            Assert.Equal(new[] { "d1", "d2" }, CDbCmd.ChooseDomain(_manager, companies.Take(1).ToArray()).Select(u => u.Guid));
            Assert.Equal(new[] { "d1", "d2", "d3" }, CDbCmd.ChooseDomain(_manager, companies).Select(u => u.Guid));
            Assert.Equal(3, _output.ToString().Split("Choisissez votre domaine").Length - 1);
            Assert.Contains("3 domaine(s) à traiter.", _output.ToString());
            Assert.Empty(CDbCmd.ChooseDomain(_manager, new[] { new DorsaLix.CCompany { Guid = "x1" }, new DorsaLix.CCompany { Guid = "x2" } }));
        }

        [Fact]
        public void ChooseServernameRefusesAnUnreachableOrInvalidNameThenTakesLocalhost()
        {
            CWebServices.Start();
            // A name that does not resolve and one with a space are refused; the empty answer
            // gives localhost.
            Console.SetIn(new StringReader("serveur.invalid\nserveur invalide\n\n"));

            Assert.Equal("localhost", CDbCmd.ChooseServername());
            Assert.Contains("serveur.invalid", _output.ToString());
            Assert.Equal(3, _output.ToString().Split("Saisissez le nom").Length - 1);
        }

        [Fact]
        public void IndexationPrintsAnHttpErrorAndGoesOn()
        {
            CWebServices.Start();

            CDbCmd.Indexation("localhost", new[] { "", "r1" });

            Assert.Equal("\nIndexation de l'annuaire ... Error code: BadRequest\nLe paramètre guidDirectory est vide.\nIndexation de l'annuaire r1... OK\n", _output.ToString());
        }
    }
}
