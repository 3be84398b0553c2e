/*
 * Walks an operator through console prompts to pick a server, then companies, then domains, and
 * asks the server to index a list of directory GUIDs. ChooseServername probes the server's admin
 * web service until one answers. ChooseCompany and ChooseDomain read from a CDbManager connected
 * to that server, and the companies chosen feed ChooseDomain. Indexation takes server name and
 * directory GUIDs and calls the directory web service once per GUID, printing each outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace DorsaLixManager
{
    public static class CDbCmd
    {
        /// <summary>
        /// Cursor row and column just after the latest company or domain prompt, shared by both
        /// choosers and overwritten at each prompt.
        /// </summary>
        private static int origRow;
        private static int origCol;

        public static string ChooseServername()
        {
            // Stays null until a server answers, which keeps the loop asking.
            string retVal = null;

            while(string.IsNullOrWhiteSpace(retVal))
            {
                Console.WriteLine();
                Console.Write("Saisissez le nom de votre serveur SELDAREX (Laissez vide pour localhost) : ");
                var servername = Console.ReadLine();
                if (string.IsNullOrWhiteSpace(servername))
                {
                    servername = "localhost";
                }

                try
                {
                    // The name is only accepted if the version endpoint on port 8000 answers, so a
                    // typo or a stopped service is caught before any database work starts.
                    WebRequest webRequest = WebRequest.Create(string.Format("http://{0}:8000/seldarex/SELDAREX_AdminWebSvc/SELDAREX_AdminWebSvc.svc/Json/SELDAREX_GetVersion", servername));

                    using (WebResponse response = webRequest.GetResponse())
                    {
                        // Any successful response accepts the name; the body is never read.
                        retVal = servername;
                    }
                }
                catch (WebException webEx)
                {
                    // WebException covers unreachable hosts and HTTP error statuses; its message
                    // is shown and the prompt repeats. Exception types other than these two are
                    // not caught here and leave the method.
                    Console.WriteLine(webEx.Message);
                }
                catch (UriFormatException uriEx)
                {
                    Console.WriteLine(uriEx.Message);
                }
            }
            return retVal;
        }

        public static DorsaLix.CCompany[] ChooseCompany(CDbManager manager)
        {
            List<DorsaLix.CCompany> retVal = new List<DorsaLix.CCompany>();

            while (retVal.Count == 0)
            {
                // Companies are read again from the database on every pass, so the numbers always
                // match the list just printed.
                var companies = manager.GetAllCompanies();
                int i = 1;
                Console.WriteLine();
                foreach (var company in companies)
                {
                    Console.WriteLine("[{0}] - {1}", i++, company.Name);
                }

                Console.Write("Choisissez votre compagnie : ");
                origRow = Console.CursorTop;
                origCol = Console.CursorLeft;
                string companyEntry = Console.ReadLine();
                int choice = 0;
                if (int.TryParse(companyEntry, out choice))
                {
                    // Entries are 1-based: with 3 companies, entry 2 passes and --choice turns it
                    // into index 1. Entries of 0, a negative number or 4 fail and the list is
                    // printed again.
                    if (choice > 0 && companies.Count() >= choice)
                    {
                        retVal.Add(companies[--choice]);
                        return retVal.ToArray();
                    }
                }
                else if (companyEntry == "ALL")
                {
                    // Only the exact upper-case text ALL returns every company; "all" or any other
                    // text repeats the prompt.
                    return companies;
                }
            }

            // The loop can only end through its returns, since retVal gains an entry only right
            // before one.
            return null;
        }

        /// <summary>
        /// With a single company, the operator picks one domain by number or types "ALL". With
        /// several companies, every domain of every company is taken without a prompt, and none may
        /// be found. A rejected entry for a single company queries and asks again.
        /// </summary>
        public static DorsaLix.CDomain[] ChooseDomain(CDbManager manager, DorsaLix.CCompany[] companies)
        {
            List<DorsaLix.CDomain> retVal = new List<DorsaLix.CDomain>();

            while (retVal.Count == 0)
            {
                foreach (var company in companies)
                {
                    // Domains are fetched per company by its Guid. For example, two companies with
                    // 2 and 3 domains yield 5 entries on the multi-company path.
                    var domains = manager.GetAllDomains(company.Guid);
                    int i = 1;

                    Console.WriteLine();

                    if (companies.Length == 1)
                    {
                        foreach (var domain in domains)
                        {
                            Console.WriteLine("[{0}] - {1}", i++, domain.Name);
                        }

                        Console.Write("Choisissez votre domaine : ");
                        origRow = Console.CursorTop;
                        origCol = Console.CursorLeft;
                        string domainEntry = Console.ReadLine();
                        int choice = 0;
                        if (int.TryParse(domainEntry, out choice))
                        {
                            // Same 1-based rule as for companies: entry 1 maps to index 0, and
                            // anything outside 1 to the domain count asks again.
                            if (choice > 0 && domains.Count() >= choice)
                            {
                                retVal.Add(domains[--choice]);
                                return retVal.ToArray();
                            }
                        }
                        else if (domainEntry == "ALL")
                        {
                            // As for companies, only the exact text ALL returns every domain of
                            // the single company.
                            return domains;
                        }
                    }
                    else
                    {
                        retVal.AddRange(domains);
                    }
                }

                // Only the multi-company path reaches this point with entries, and it returns even
                // with none. A rejected single-company entry leaves the list empty and repeats the loop.
                if (retVal.Count > 0 || companies.Length != 1)
                {
                    // The count is written without a trailing newline.
                    Console.Write("{0} domaine(s) à traiter.", retVal.Count);
                    return retVal.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Directories are indexed one after another; each call blocks until the service replies or
        /// the timeout passes.
        /// </summary>
        public static void Indexation(string servername, string[] dirGuids)
        {
            Console.WriteLine();

            foreach (var dirGuid in dirGuids)
            {
                try
                {
                    Console.Write("Indexation de l'annuaire " + dirGuid + "... ");

                    // The GUID is placed in the query string exactly as given.
                    WebRequest request = WebRequest.Create(string.Format("http://{0}:8000/seldarex/SELDAREX_DirectoryWebSvc/SELDAREX_DirectoryWebSvc.svc/Json/SELDAREX_IndexDirectory?guidDirectory={1}", servername, dirGuid));
                    // 10 minutes.
                    request.Timeout = 10 * 60 * 1000;

                    try
                    {
                        using (WebResponse response = request.GetResponse())
                        {
                            Console.WriteLine("OK");
                        }
                    }
                    catch (WebException er)
                    {
                        // When the server replied with an error status, er.Response holds that
                        // reply, and its status code and body are printed.
                        using (WebResponse response = er.Response)
                        {
                            var httpResponse = (HttpWebResponse)response;
                            Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
                            using (Stream data = response.GetResponseStream())
                                using (var reader = new System.IO.StreamReader(data))
                                {                                    
                                    Console.WriteLine(reader.ReadToEnd());
                                }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything raised in this iteration, including from the error handler
                    // above, prints its message and moves on to the next GUID.
                    Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
