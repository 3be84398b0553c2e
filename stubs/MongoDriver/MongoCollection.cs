// Stand-in for a collection of the 1.x MongoDB C# driver, kept in one JSON file (see MongoServer.cs).
// Only the members that the project calls are here.
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver.Builders;
using System.Collections.Generic;
using System.Linq;

namespace MongoDB.Driver
{
    public class MongoCollection<T>
    {
        private readonly string _file;

        internal MongoCollection(MongoDatabase database, string file)
        {
            Database = database;
            _file = file;
        }

        public MongoDatabase Database { get; private set; }

        /// <summary>
        /// LINQ over the documents of the collection, read afresh each time a query runs.
        /// </summary>
        public IQueryable<T> AsQueryable()
        {
            return new CFileQuery<T>(new CFileQueryProvider<T>(this), null);
        }

        internal List<T> FindAll()
        {
            return MongoDatabase.Read(_file).Select(u => BsonSerializer.Deserialize<T>(u.AsBsonDocument)).ToList();
        }

        /// <summary>
        /// Applies the $set of the update, dotted paths included, to every document that the $in
        /// query matches, then writes the collection file.
        /// </summary>
        public SafeModeResult Update(BsonDocument query, UpdateBuilder update)
        {
            var documents = MongoDatabase.Read(_file);
            var matched = documents.Select(u => u.AsBsonDocument).Where(u => query.All(q => u.Contains(q.Name) && q.Value["$in"].AsBsonArray.Contains(u[q.Name]))).ToList();
            foreach (var document in matched)
            {
                foreach (var element in update.Document["$set"].AsBsonDocument)
                {
                    var path = element.Name.Split('.');
                    var target = document;
                    for (int i = 0; i < path.Length - 1; i++)
                    {
                        if (!target.Contains(path[i]))
                        {
                            target[path[i]] = new BsonDocument();
                        }
                        target = target[path[i]].AsBsonDocument;
                    }
                    target[path[path.Length - 1]] = element.Value;
                }
            }
            if (matched.Count > 0)
            {
                MongoDatabase.Write(_file, documents);
            }
            return new SafeModeResult(true, null);
        }
    }

    public class SafeModeResult
    {
        internal SafeModeResult(bool ok, string errorMessage)
        {
            Ok = ok;
            ErrorMessage = errorMessage;
        }

        public bool Ok { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
