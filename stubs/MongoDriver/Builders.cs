// Stand-in for the query and update builders of the 1.x MongoDB C# driver. Only the members that
// the project calls are here.
using MongoDB.Bson;

namespace MongoDB.Driver.Builders
{
    public static class Query
    {
        /// <summary>
        /// { name : { $in : values } }
        /// </summary>
        public static BsonDocument In(string name, BsonArray values)
        {
            return new BsonDocument(name, new BsonDocument("$in", values));
        }
    }

    public static class Update
    {
        public static UpdateBuilder Set(string name, BsonValue value)
        {
            return new UpdateBuilder().Set(name, value);
        }
    }

    public class UpdateBuilder
    {
        internal BsonDocument Document { get; } = new BsonDocument("$set", new BsonDocument());

        /// <summary>
        /// Adds name : value to the $set of the update.
        /// </summary>
        public UpdateBuilder Set(string name, BsonValue value)
        {
            Document["$set"][name] = value;
            return this;
        }
    }
}
