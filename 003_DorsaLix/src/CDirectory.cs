using MongoDB.Bson.Serialization.Attributes;
using SELDAREX_Constants;

namespace DorsaLix
{
    /// <summary>
    /// A directory of a domain, read from a server of the given type
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CDirectory
    {
        [BsonId]
        public string Guid { get; set; }
        public string DomainGuid { get; set; }
        public LdapServerType ServerType { get; set; }
    }
}
