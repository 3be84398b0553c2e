using MongoDB.Driver;
using System.Linq;

namespace DorsaLix
{
    /// <summary>
    /// The mongo database class gives the collections of the DorsaLix database, one per class, named after the class
    /// </summary>
    public class CDatabaseMongo
    {
        const string DATABASE_NAME = "DorsaLix";
        MongoDatabase _database;

        /// <summary>
        /// Connects to the server of the connection string and opens the DorsaLix database
        /// </summary>
        /// <param name="connectionString">the mongo connection string, which names no database</param>
        public void Initialize(string connectionString)
        {
            _database = MongoServer.Create(connectionString).GetDatabase(DATABASE_NAME);
        }

        /// <summary>
        /// Gives the collection of a class
        /// </summary>
        /// <typeparam name="T">the class of the documents</typeparam>
        /// <returns>the collection named after the class</returns>
        public MongoCollection<T> getCollection<T>()
        {
            return _database.GetCollection<T>(typeof(T).Name);
        }

        /// <summary>
        /// Gives a LINQ query over the collection of a class
        /// </summary>
        /// <typeparam name="T">the class of the documents</typeparam>
        /// <returns>the query over every document of the collection</returns>
        public IQueryable<T> Queryable<T>()
        {
            return getCollection<T>().AsQueryable();
        }
    }
}
