/*
 * Encryption states for stored tables; the last three names are aliases of earlier values, not
 * extra states.
 */
namespace SYNOLIO.Mobile.Client.Persistance.Encryption
{
    public enum TableEncryptionStateEnum
    {
        Encrypted,
        Raw,
        NonExisting,
        BothVersionsExistsError,
        SchemaOutOfDate,
        /// <summary>
        /// TablesEncrypted equals Encrypted (0), UserNotFound equals Raw (1) and TablesDecrypted
        /// equals NonExisting (2), so each compares equal to its target and cannot sit beside it as
        /// a second switch case label.
        /// </summary>
        TablesEncrypted = Encrypted,
        TablesDecrypted = NonExisting,
        UserNotFound = Raw
    }
}
