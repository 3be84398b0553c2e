using MongoDB.Bson.Serialization.Attributes;

namespace DorsaLix
{
    /// <summary>
    /// A company, which owns domains
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CCompany
    {
        [BsonId]
        public string Guid { get; set; }
        public string Name { get; set; }
    }
}
