using MongoDB.Bson.Serialization.Attributes;

namespace DorsaLix
{
    /// <summary>
    /// A domain of a company, which holds directories and contacts
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CDomain
    {
        [BsonId]
        public string Guid { get; set; }
        public string Name { get; set; }
        public string CompanyGuid { get; set; }
    }
}
