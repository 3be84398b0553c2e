/*
 * Console tool that undoes contact merges for every directory of a chosen domain, then asks for
 * those directories to be indexed. Main gets the server, company and domain from CDbCmd and stores
 * a CDbManager in a static field, which the other methods need before they run.
 * AddToUnMergeContactsOfDir runs once per directory, waits for its task, and fills the shared
 * queue of (contact guid, email or null) pairs. It also records in a shared dictionary each
 * directory that queued at least one contact. UnMergeContactsOfDir then empties the queue through
 * the manager, and CDbCmd.Indexation receives the recorded directory guids.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorsaLix;
using DorsaLixManager;

namespace QuariTro
{
    class Program
    {
        /// <summary>
        /// This default is always replaced by the server chosen in Main before any database access.
        /// </summary>
        static string _servername = "localhost";
       

        /// <summary>
        /// Cursor origin saved just before the progress loop. WriteAt places its text relative to
        /// this point, so progress overwrites the same spot.
        /// </summary>
        protected static int origRow;
        protected static int origCol;

        /// <summary>
        /// Each pair is a contact guid and its first email value, or null when the contact is
        /// queued without an email.
        /// </summary>
        private static ConcurrentQueue<Tuple<string, string>> _result = new ConcurrentQueue<Tuple<string, string>>();
        /// <summary>
        /// Keys are directory guids that queued contacts. Only the keys reach Indexation; the value
        /// goes from false to true once the directory scan finishes with contacts queued.
        /// </summary>
        private static ConcurrentDictionary<string, bool> _directoriesToIndex = new ConcurrentDictionary<string, bool>();
        private static CDbManager _manager;

        static void Main(string[] args)
        {

            try
            {
                
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("***************************************");
                Console.WriteLine("* /!\\  défusion des contacts SELDAREX  /!\\ *");
                Console.WriteLine("***************************************");
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine();

                _servername = CDbCmd.ChooseServername();

                _manager = new CDbManager(_servername);

                var company = CDbCmd.ChooseCompany(_manager);
                var domain = CDbCmd.ChooseDomain(_manager, company);

                Console.WriteLine();
                Console.WriteLine("Appuyez sur une touche pour commencer la défusion des contacts.");
                Console.ReadKey();

                Console.WriteLine();
                Console.Write("Initialisation... ");
                var result = _manager.GetAllDirectoriesGuids(domain, false);

                // With no directories, nothing is processed and the run goes straight to the
                // closing message.
                if (result.Length > 0)
                {
                    Console.WriteLine("Ok");
                    foreach (var dir in result)
                    {
                        AddToUnMergeContactsOfDir(dir);
                    }

                    Console.WriteLine();
                    programLog(_directoriesToIndex.Count + " annuaires à traiter");
                    // If no directory queued a contact, both the unmerge pass and indexation are
                    // skipped.
                    if (_directoriesToIndex.Count > 0)
                    {
                        UnMergeContactsOfDir();
                        CDbCmd.Indexation(_servername, _directoriesToIndex.Select(u => u.Key).ToArray());
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception here skips the remaining steps, but the closing instructions below
                // are still shown.
                programLog("Erreur n1 : " + exc.Message);
            }

            Console.WriteLine("");
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Relancer les synchronisations de tous les imports utilisateurs ainsi que de tous les annuaires pour fusion à nouveau les contacts.");
            Console.ForegroundColor = ConsoleColor.White;

            Console.WriteLine("Appuyer sur une touche pour quitter.");
            Console.ReadLine();
        }

        public static void AddToUnMergeContactsOfDir(string dirguid)
        {
            if (!string.IsNullOrWhiteSpace(dirguid))
            {
                var result = _manager.Database.Queryable<CContact>().Where(u => u.DirectoryInfos.DirectoryGuid == dirguid);
                // The projection is evaluated only inside the task, once by Count() and again by
                // ToArray().
                var resultGuid = result.Select(u => new { Guid = u.Guid, PersonGuid = u.PersonGuid, Emails = u.Emails, InternalKeys = u.DirectoryInfos.InternalKeys });

                // Wait() at the end of this task means directories are scanned one at a time, in
                // the order returned by Main's loop.
                Task.Factory.StartNew(() =>
                {
                    var numArray = 0;
                    var totalNum = 0;
                    try
                    {
                        if (resultGuid != null && resultGuid.Count() > 0)
                        {
                            foreach (var fusion in resultGuid.ToArray())
                            {
                                Tuple<string, string> tmp = null;
                                // The first matching rule decides the contact's entry. A contact
                                // with no email, no internal keys and a Guid equal to its
                                // PersonGuid gets no entry and only raises totalNum.
                                if (fusion.Emails != null && fusion.Emails.Count > 0)
                                {
                                    tmp = new Tuple<string, string>(fusion.Guid, fusion.Emails[0].Value);
                                }
                                else if (fusion.InternalKeys != null && fusion.InternalKeys.Count > 0)
                                {
                                    tmp = new Tuple<string, string>(fusion.Guid, null);
                                }
                                else if (fusion.Guid != fusion.PersonGuid)
                                {
                                    // le contact n'a pas d'email, mais son guid et famille ne sont pas les mêmes => il est forcément fusionné avec autre chose !
                                    //=> surement ancienne fusion ! donc besoin de unmerge
                                    tmp = new Tuple<string, string>(fusion.Guid, null);
                                }

                                if(tmp != null)
                                {
                                    // The directory is registered on its first queued contact
                                    // only. TryAdd leaves an existing key unchanged if the same
                                    // guid was scanned before.
                                    if (numArray == 0)
                                    {
                                        _directoriesToIndex.TryAdd(dirguid, false);
                                    }
                                    _result.Enqueue(tmp);
                                    numArray++;
                                    totalNum++;
                                }
                                else
                                {
                                    totalNum++;
                                }
                                
                                
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Contacts queued before the exception stay in the queue, so the flag
                        // update below still applies to them.
                        programLog("Erreur annuaire " + dirguid + " : " + exc.Message);
                    }

                    if (numArray > 0)
                    {
                        // Changes the flag to true only if it is still false.
                        _directoriesToIndex.TryUpdate(dirguid, true, false);
                    }

                    programLog("Annuaire " + dirguid + ", contacts à traiter : " + numArray + " / " + totalNum + " contacts listés");

                }).Wait();
            }

        }

        public static void UnMergeContactsOfDir()
        {
            Task.Factory.StartNew(() =>
            {
                
                // numArray counts contacts not yet unmerged, i keeps the starting count, and total
                // is the count at the last progress print.
                var numArray = _result.Count();
                var i = numArray;
                var total = numArray;
                programLog(numArray + " contacts à traiter");
                Console.WriteLine();
                Console.Write("Traitement en cours : ");
                origRow = Console.CursorTop;
                origCol = Console.CursorLeft;


                Tuple<string, string> tp;
                while (_result.TryDequeue(out tp))
                {
                    try
                    {
                        var guid = tp.Item1;
                        var email = tp.Item2;

                        var ret = _manager.UnMergeContact(guid, email);
                        if (ret.Ok)
                        {
                            // Only successful unmerges are counted. A failed result or an
                            // exception leaves the contact in the remaining count.
                            numArray--;
                        }

                        // Progress is printed after every 100 successes. For example, with i =
                        // 250, numArray reaches 150, the difference is 100, total becomes 150, and
                        // round(1 - 150/250, 2) * 100 prints 40%.
                        if ((total - numArray) == 100)
                        {
                            total = numArray;
                            WriteAt((Math.Round(1 - ((double)total / i), 2) * 100) + "%", 0, 0);
                        }
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc.Message + "\r\n" + exc.StackTrace + "\r\n" + exc.Source);
                    }
                }

                // A positive value here is the number of contacts whose unmerge did not succeed.
                if (numArray <= 0)
                {
                    WriteAt("Tous les contacts ont été traités", 0, 0);
                }
                else
                {
                    WriteAt(numArray + " contacts restent à traiter", 0, 0);
                }
                
            }).Wait();

            Console.WriteLine();
        }

        /// <summary>
        /// x and y are offsets from the saved origin. If the position falls outside the buffer, the
        /// console is cleared and the exception message is shown instead.
        /// </summary>
        protected static void WriteAt(string s, int x, int y)
        {
            try
            {
                Console.SetCursorPosition(origCol + x, origRow + y);
                Console.Write(s);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.Clear();
                Console.WriteLine(e.Message);
            }
        }

        private static void programLog(string log)
        {
            Console.WriteLine(log);
        }
    }
}
