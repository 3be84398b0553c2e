// Stand-in for the server and database classes of the 1.x MongoDB C# driver, and for the MongoDB
// server itself: each database is a folder and each collection one JSON file holding an array of
// documents, under the folder named by MONGO_STUB_DATA (by default mongo-data in the working
// directory). Only the members that the project calls are here.
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using System;
using System.IO;

namespace MongoDB.Driver
{
    public class MongoServer
    {
        private readonly string _folder;

        private MongoServer(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Every server name of the connection string reaches the same data folder.
        /// </summary>
        public static MongoServer Create(string connectionString)
        {
            return new MongoServer(Environment.GetEnvironmentVariable("MONGO_STUB_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "mongo-data"));
        }

        public MongoDatabase GetDatabase(string databaseName)
        {
            return new MongoDatabase(Path.Combine(_folder, databaseName));
        }
    }

    public class MongoDatabase
    {
        private readonly string _folder;

        internal MongoDatabase(string folder)
        {
            _folder = folder;
        }

        public MongoCollection<T> GetCollection<T>(string collectionName)
        {
            return new MongoCollection<T>(this, Path.Combine(_folder, collectionName + ".json"));
        }

        /// <summary>
        /// repairDatabase reads and rewrites every collection file of the database; any other
        /// command fails as an unknown command does on a server.
        /// </summary>
        public void RunCommand(CommandDocument command)
        {
            var name = command.GetElement(0).Name;
            if (name != "repairDatabase")
            {
                throw new InvalidOperationException(string.Format("Command '{0}' failed: no such command: '{0}'", name));
            }
            if (Directory.Exists(_folder))
            {
                foreach (var file in Directory.GetFiles(_folder, "*.json"))
                {
                    Write(file, Read(file));
                }
            }
        }

        internal static BsonArray Read(string file)
        {
            return File.Exists(file) ? BsonSerializer.Deserialize<BsonArray>(File.ReadAllText(file)) : new BsonArray();
        }

        internal static void Write(string file, BsonArray documents)
        {
            File.WriteAllText(file, documents.ToJson(new JsonWriterSettings { Indent = true }));
        }
    }

    public class CommandDocument : BsonDocument
    {
        public CommandDocument(string name, BsonValue value) : base(name, value)
        {
        }
    }
}
