/*
 * Mutable holder pairing a data type string with a description, both set by the constructor.
 */
namespace SYNOLIO.Mobile.Client
{
    public class MailboxEntry
    {
        public string DataType { get; set; }
        public string Description { get; set; }

        public MailboxEntry(string dataType, string description)
        {
            DataType = dataType;
            Description = description;
        }
    }
}
