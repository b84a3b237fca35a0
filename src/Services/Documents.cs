/*
 * Declares the fixed set of shipping documents the program offers, each with a key, a display
 * name, a template file name and a description. The list is built once, when the class is first
 * used, and is exposed through a property typed as read-only, so callers enumerate it rather than
 * add to it.
 */
namespace ShippingDocumentsPro.Services;

/// <summary>
/// As a record, two definitions with the same four values compare equal, and the positional
/// parameters become init-only properties.
/// </summary>
public record DocumentDefinition(string Key, string Name, string TemplateFile, string Description);

public static class DocumentCatalog
{
    /// <summary>
    /// Callers enumerate the entries in this order. Keys are lowercase and hyphenated, and no two
    /// in this list repeat, although nothing checks that. A key need not match its template name:
    /// "air-waybill-worksheet" maps to "air-waybill.html".
    /// </summary>
    public static IReadOnlyList<DocumentDefinition> All { get; } = new List<DocumentDefinition>
    {
        new("commercial-invoice", "Commercial Invoice", "commercial-invoice.html", "Commercial invoice for the shipment."),
        new("packing-list", "Packing List", "packing-list.html", "Packing list showing packages, quantities, weights, and contents."),
        new("pro-forma-invoice", "Pro Forma Invoice", "pro-forma-invoice.html", "Pre-shipment quotation-style invoice."),
        new("inland-bill-of-lading", "Inland Bill of Lading", "inland-bill-of-lading.html", "Bill of lading for an inland shipment."),
        new("certificate-of-origin", "Certificate of Origin", "certificate-of-origin.html", "Certificate identifying the origin of the shipped goods."),
        new("usmca-certification", "USMCA Certification of Origin", "usmca-certification.html", "USMCA origin certification containing the required data elements."),
        new("shippers-letter", "Shipper's Letter of Instruction", "shippers-letter.html", "Shipping and export instructions for a freight forwarder."),
        new("air-waybill-worksheet", "Air Waybill", "air-waybill.html", "Air shipment document containing shipper, consignee, routing, package, and handling information."),
        new("ocean-bill-of-lading-worksheet", "Ocean Bill of Lading", "ocean-bill-of-lading.html", "Ocean shipment bill of lading containing routing, party, package, and goods information."),
        new("aes-eei-filing", "AES / EEI Filing Worksheet", "aes-eei-filing.html", "Preparation worksheet for Electronic Export Information filed through AES when required."),
        new("aes-authorization", "AES Power of Attorney / Written Authorization", "aes-authorization.html", "Authorization for a U.S. agent to prepare and file EEI in AES on behalf of a principal party in interest."),
        new("vgm-declaration", "VGM Declaration", "vgm-declaration.html", "SOLAS verified gross mass declaration for packed ocean containers."),
        new("fta-certification", "General FTA Certification of Origin", "fta-certification.html", "Flexible FTA origin certification for qualifying goods when the applicable agreement does not require a prescribed form."),
        new("shipment-summary", "Shipment Summary / Manifest", "shipment-summary.html", "Shipment summary with parties, items, weights, and values.")
    };
}
