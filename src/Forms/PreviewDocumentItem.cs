/*
 * Positional record with value-based equality, holding a key, name, nullable HTML path and status.
 */
namespace ShippingDocumentsPro.Forms
{
    public record PreviewDocumentItem(string Key, string Name, string? HtmlPath, string Status);
}
