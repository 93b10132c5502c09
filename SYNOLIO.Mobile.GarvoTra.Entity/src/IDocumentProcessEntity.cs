/*
 * Describes a document with an id, description, raw byte content, type string and MimeType.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public interface IDocumentProcessEntity
    {
        int Id { get; set; }

        string Description { get; set; }

        byte[] Content { get; set; }

        string DocumentType { get; set; }
        MimeType MimeType { get; set; }
    }
}
