/*
 * Holds one named HTML layout with its key and optional status.
 */
namespace ShippingDocumentsPro.Services
{
    public record PdfLayoutDocument(string Key, string Name, string Html, string Status = "");
}
