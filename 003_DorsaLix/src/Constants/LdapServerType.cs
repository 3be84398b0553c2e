namespace SELDAREX_Constants
{
    /// <summary>
    /// The types of server that a directory is read from
    /// </summary>
    public enum LdapServerType
    {
        LDAP_FAVORITE
    }
}
