/*
 * Wraps a MongoDB database reached through DorsaLix.CDatabaseMongo and serves queries for
 * companies, domains, directories and contacts, plus two maintenance writes. The constructor must
 * connect before any method is used, and every query goes through the shared _database field.
 * Domain and directory lookups filter by parent GUID, so callers narrow company to domain to
 * directory. UnMergeContact and Clean report failures through a DorsaLix.CResult ErrorMessage and
 * do not throw.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorsaLixManager
{
    public class CDbManager
    {
        private DorsaLix.CDatabaseMongo _database;
        /// <summary>
        /// Exposes the connected database to other callers.
        /// </summary>
        public DorsaLix.CDatabaseMongo Database { get { return _database; } }

        private string _mongoConnectionString = "mongodb://{0}:{1}@{2}";
        private string _username = "sa";
        private string _password = "<password>";
        /// <summary>
        /// Fills the format string with the stored user name, password and server name, then
        /// initializes the connection; the server name comes from the operator's choice.
        /// </summary>
        public CDbManager(string servername)
        {
            _database = new DorsaLix.CDatabaseMongo();
            _mongoConnectionString = string.Format(_mongoConnectionString, _username, _password, servername);
            _database.Initialize(_mongoConnectionString);
        }

        public DorsaLix.CCompany[] GetAllCompanies()
        {
           // Loads the entire company collection with no filter.
           return _database.Queryable<DorsaLix.CCompany>().ToArray();
        }

        public DorsaLix.CDomain[] GetAllDomains(string companyGuid)
        {
            return (from u in _database.Queryable<DorsaLix.CDomain>()
                    where u.CompanyGuid == companyGuid
                    select u).ToArray();
        }

        public DorsaLix.CDirectory[] GetAllDirectories(string domainGuid, bool includeFavorite = false)
        {
            // The query is deferred, so the optional filter below is added to it before anything
            // is read.
            var allDirectories = (from u in _database.Queryable<DorsaLix.CDirectory>()
                                  where u.DomainGuid == domainGuid
                                  select u);
            // When true, directories whose ServerType is LDAP_FAVORITE are removed from the
            // result.
            if (includeFavorite)
            {
                allDirectories = from dir in allDirectories
                                 where dir.ServerType != SELDAREX_Constants.LdapServerType.LDAP_FAVORITE
                                 select dir;
            }

            return allDirectories.ToArray();
        }

        public string[] GetAllDirectoriesGuids(DorsaLix.CDomain[] domains, bool includeFavorite = false)
        {
            List<string> retVal = new List<string>();
            // Results are concatenated in domain order, with no removal of duplicates; an empty
            // domains array gives an empty array.
            foreach (var domain in domains)
            {
                var allDirectories = (from u in _database.Queryable<DorsaLix.CDirectory>()
                                      where u.DomainGuid == domain.Guid
                                      select u);
                if (includeFavorite)
                {
                    allDirectories = from dir in allDirectories
                                     where dir.ServerType != SELDAREX_Constants.LdapServerType.LDAP_FAVORITE
                                     select dir;
                }

                // Only the Guid field is projected, not the whole directory.
                var guids = (from u in allDirectories
                             select u.Guid).ToArray();
                retVal.AddRange(guids);
            }

            return retVal.ToArray();
        }

        public DorsaLix.CDirectory GetDirectory(string directoryGuid)
        {
            // Returns null when no directory has that Guid.
            return (from u in _database.Queryable<DorsaLix.CDirectory>()
                    where u.Guid == directoryGuid
                    select u).FirstOrDefault();
        }

        public string[] GetAllContactsGuids(string domainGuid)
        {
            return (from u in _database.Queryable<DorsaLix.CContact>()
                    where u.DomainGuid == domainGuid
                    select u.Guid).ToArray();
        }

        public DorsaLix.CResult UnMergeContact(string contactGuid, string email)
        {
            var result = new DorsaLix.CResult();
            try
            {
                // A one-item list so Query.In can target the single contact by _id.
                List<object> guids = new List<object>();
                guids.Add(contactGuid);

                // A valid address is stored in lower case; a blank or invalid one sets the email
                // to null, which selects the first update branch.
                if (!string.IsNullOrWhiteSpace(email) && CDbTools.IsValidEmail(email))
                    email = email.ToLower();
                else
                    email = null;

                var newInternalKeys = email == null ? null : new string[] { email };

                var col = _database.getCollection<DorsaLix.CContact>();
                SafeModeResult results = null;
                if (newInternalKeys == null)
                {
                    // Both branches set PersonGuid to the contact's own Guid; they differ only in
                    // the array written to the nested DirectoryInfos.InternalKeys field.
                    results = col.Update(Query.In("_id", BsonArray.Create(guids)),
                                         Update.Set("PersonGuid", BsonString.Create(contactGuid))
                                               .Set("DirectoryInfos.InternalKeys", BsonArray.Create("")));
                }
                else
                {
                    results = col.Update(Query.In("_id", BsonArray.Create(guids)),
                                         Update.Set("PersonGuid", BsonString.Create(contactGuid))
                                               .Set("DirectoryInfos.InternalKeys", BsonArray.Create(newInternalKeys)));
                }
                // A null result is treated as success; only a result that reports failure copies
                // its error message.
                if (results != null && !results.Ok)
                    result.ErrorMessage = results.ErrorMessage;
            }
            catch (Exception ex)
            {
                // The exception is printed with stack trace and source, and only its message is
                // returned to the caller.
                Console.WriteLine(ex.Message + "\r\n" + ex.StackTrace + "\r\n" + ex.Source);
                result.ErrorMessage = ex.Message;
            }

            return result;
        }


        public DorsaLix.CResult Clean<T>()
        {
            var result = new DorsaLix.CResult();
            try
            {
                var col = _database.getCollection<T>();
                // T only selects which collection to reach; repairDatabase then runs on the whole
                // database that holds that collection.
                col.Database.RunCommand(new CommandDocument("repairDatabase", 1));
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }
    }
}
