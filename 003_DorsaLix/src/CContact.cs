using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace DorsaLix
{
    /// <summary>
    /// A contact of a directory; contacts merged into one person share its PersonGuid
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CContact
    {
        [BsonId]
        public string Guid { get; set; }
        public string PersonGuid { get; set; }
        public string DomainGuid { get; set; }
        public List<CEmail> Emails { get; set; }
        public CDirectoryInfos DirectoryInfos { get; set; }
    }

    /// <summary>
    /// An email address of a contact
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CEmail
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// The directory of a contact, and the internal keys that the contacts are merged on
    /// </summary>
    [BsonIgnoreExtraElements]
    public class CDirectoryInfos
    {
        public string DirectoryGuid { get; set; }
        public List<string> InternalKeys { get; set; }
    }
}
