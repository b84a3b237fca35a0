/*
 * Builds the editor page for one shipping document, chosen by its key string. It looks up the
 * document's catalog definition and the shipment's missing fields for that key, and sets the item
 * columns for that key. It then fills a flow page in a fixed order: a header, a key-specific run
 * of field grids, party sections, an item or VGM section, and notes, with an action panel last.
 * WrapPage returns the finished control. Many field identifiers, such as docDate, destination and
 * carrier, are reused across several document keys under different labels.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Builds a fresh control tree on every call. The key must match a DocumentCatalog entry. A key
    /// that is in the catalog but has no case in the switch still gets a page with only the header
    /// and the action panel.
    /// </summary>
    private Control BuildDocumentPage(string key)
    {
        // First throws InvalidOperationException when no catalog entry has this key, so an unknown
        // key fails here before any control is created.
        var definition = DocumentCatalog.All.First(d => d.Key == key);
        // The missing-field list is computed once from the current Shipment when the page is
        // built. Within this method it is only handed to the header and is not recomputed.
        var missing = DocumentRequirements.MissingFields(Shipment, key);
        // This runs before the switch, so every ItemsSection call below happens after the item
        // columns have been set for this key.
        ConfigureItemColumnsForDocument(key);

        // Controls are added to this page in sequence, and the sections below follow the order of
        // the Add calls.
        var page = NewPageFlow();
        page.BackColor = Color.FromArgb(248, 251, 255);
        // The header is added first and receives both the definition and the missing fields
        // computed above.
        page.Controls.Add(DocumentFormHeader(definition, missing));

        // Per-document forms collect only the fields that document actually uses. Shared, reusable blocks
        // (parties, item lines, charges/totals) are composed identically across forms so the layout stays consistent.
        switch (key)
        {
            // Nine fields in the invoice grid with the argument 3. The exporter and consignee
            // parties, the items and the charges follow. The export-statement grid then passes 2
            // for its three fields.
            case "commercial-invoice":
                page.Controls.Add(FormFieldsGrid("Invoice Information", 3,
                    ("Invoice #", invoiceNo), ("Invoice date", docDate), ("PO #", poNo), ("Terms", terms), ("Incoterm", incoterm), ("Currency", currency),
                    ("Reason for export", reason), ("Destination country", destination), ("State of origin", originState)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Invoice Items"));
                page.Controls.Add(ChargesSection());
                page.Controls.Add(FormFieldsGrid("Export Statements / Notes", 2,
                    ("AES ITN / NOEEI citation", eeiCitation), ("Destination control statement", dcs), ("Notes", notes)));
                break;
            // The packing list carries weights, measurements and package counts. It has no
            // ChargesSection, so totals and charges are not edited on this page.
            case "packing-list":
                page.Controls.Add(FormFieldsGrid("Packing List Information", 3,
                    ("Shipment #", shipmentNo), ("Document date", docDate), ("Invoice #", invoiceNo), ("PO #", poNo), ("Destination country", destination), ("Carrier", carrier),
                    ("Total packages", packages), ("Gross weight", gross), ("Net weight", net), ("Weight unit", weightUnit), ("Measurement", measurement), ("Measurement unit", measurementUnit)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Packages / Contents"));
                page.Controls.Add(FormFieldsGrid("Packing Notes", 1, ("Notes", notes)));
                break;
            // This case has the same block order as the commercial invoice. Its grid uses
            // proformaNo and the customer account where the invoice uses invoiceNo and state of
            // origin. It ends with a single notes field instead of export statements.
            case "pro-forma-invoice":
                page.Controls.Add(FormFieldsGrid("Pro Forma Invoice Information", 3,
                    ("Pro Forma #", proformaNo), ("Document date", docDate), ("PO #", poNo), ("Terms", terms), ("Incoterm", incoterm), ("Currency", currency),
                    ("Reason for export", reason), ("Destination country", destination), ("Customer account", account)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Quoted Items"));
                page.Controls.Add(ChargesSection());
                page.Controls.Add(FormFieldsGrid("Notes", 1, ("Notes", notes)));
                break;
            // The certifier fields certName, certTitle and certDate are the same identifiers used
            // by the USMCA case below. There is no charges block here.
            case "certificate-of-origin":
                page.Controls.Add(FormFieldsGrid("Certificate Information", 3,
                    ("Document date", docDate), ("Destination country", destination), ("Invoice #", invoiceNo),
                    ("Certifier name", certName), ("Certifier title", certTitle), ("Certification date", certDate)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Goods / Country of Origin"));
                page.Controls.Add(FormFieldsGrid("Certification Notes", 1, ("Notes", notes)));
                break;
            // USMCA lists the producer and importer in place of the consignee. It adds
            // blanket-period dates and a default origin criterion, and has no trailing notes grid.
            case "usmca-certification":
                page.Controls.Add(FormFieldsGrid("USMCA Certification Information", 3,
                    ("Certifier role", usmcaRole), ("Default origin criterion", usmcaCriterion), ("Certification date", certDate),
                    ("Blanket period start", blanketStart), ("Blanket period end", blanketEnd), ("Destination country", destination),
                    ("Certifier name", certName), ("Certifier title", certTitle), ("Invoice #", invoiceNo)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(producer));
                page.Controls.Add(PartySection(importer));
                page.Controls.Add(ItemsSection("Goods Covered by Certification"));
                break;
            // Four party sections are added here, and forwarder comes before intermediate. The
            // ocean worksheet reverses that order.
            case "shippers-letter":
                page.Controls.Add(FormFieldsGrid("Export / Filing Information", 3,
                    ("Date of export", exportDate), ("USPPI EIN", ein), ("AES ITN", itn), ("EEI / NOEEI citation", eeiCitation), ("ECCN", eccn),
                    ("License / exemption", license), ("License number", licenseNumber), ("Mode of transport", mode), ("Port of export", portExport), ("Carrier", carrier),
                    ("Carrier code", carrierCode), ("Destination country", destination), ("Routed transaction", routed), ("Hazardous materials", hazardous), ("Ultimate consignee type", ultimateConsigneeType)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(PartySection(forwarder));
                page.Controls.Add(PartySection(intermediate));
                page.Controls.Add(ItemsSection("Commodity / Schedule B Information"));
                page.Controls.Add(FormFieldsGrid("Forwarding Instructions", 1, ("Special instructions", special)));
                break;
            // Inland bill of lading. The tracking field is labelled "BOL / tracking #" here, and
            // freightTerms is shared with the ocean worksheet.
            case "inland-bill-of-lading":
                page.Controls.Add(FormFieldsGrid("Bill of Lading Information", 3,
                    ("Shipment #", shipmentNo), ("Document date", docDate), ("Carrier", carrier), ("BOL / tracking #", tracking), ("Freight terms", freightTerms), ("Mode of transport", mode),
                    ("Total packages", packages), ("Gross weight", gross), ("Net weight", net), ("Weight unit", weightUnit), ("Destination country", destination), ("PO #", poNo), ("AES ITN / NOEEI citation", eeiCitation)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Freight / Articles"));
                page.Controls.Add(FormFieldsGrid("Instructions", 1, ("Special instructions", special)));
                break;
            // On the air waybill, the vessel identifier is labelled "Flight #". portExport and
            // portUnload are labelled as departure and destination airports. Editing them changes
            // the same values that the ocean and VGM pages show as vessel and ports.
            case "air-waybill-worksheet":
                page.Controls.Add(FormFieldsGrid("Air Waybill Information", 3,
                    ("Shipment #", shipmentNo), ("Document date", docDate), ("Air carrier", carrier), ("Flight #", vessel), ("Air waybill / tracking #", tracking), ("Mode", mode),
                    ("Airport / port of departure", portExport), ("Airport / port of destination", portUnload), ("Destination country", destination), ("Total packages", packages), ("Gross weight", gross),
                    ("Weight unit", weightUnit), ("AES ITN / NOEEI citation", eeiCitation), ("Hazardous materials", hazardous)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(ItemsSection("Pieces / Goods"));
                page.Controls.Add(FormFieldsGrid("Handling Information", 1, ("Special instructions", special)));
                break;
            // The ocean worksheet has the largest party set after the shipper's letter, with
            // intermediate placed before forwarder. It also carries measurement fields, which the
            // air worksheet omits.
            case "ocean-bill-of-lading-worksheet":
                page.Controls.Add(FormFieldsGrid("Ocean Bill of Lading Information", 3,
                    ("Shipment #", shipmentNo), ("Document date", docDate), ("Ocean carrier", carrier), ("Vessel / voyage", vessel), ("Booking / BOL #", booking), ("Freight terms", freightTerms),
                    ("Port of loading", portExport), ("Port of discharge", portUnload), ("Destination country", destination), ("Total packages", packages), ("Gross weight", gross), ("Net weight", net),
                    ("Weight unit", weightUnit), ("Measurement", measurement), ("Measurement unit", measurementUnit), ("AES ITN / NOEEI citation", eeiCitation), ("Hazardous materials", hazardous)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(PartySection(intermediate));
                page.Controls.Add(PartySection(forwarder));
                page.Controls.Add(ItemsSection("Marks / Packages / Description of Goods"));
                page.Controls.Add(FormFieldsGrid("Shipping Instructions", 1, ("Special instructions", special)));
                break;
            // VGM replaces ItemsSection with VgmSection and shows only the exporter party. Its
            // signer fields are the vgm-prefixed identifiers, not certName or certTitle.
            case "vgm-declaration":
                page.Controls.Add(FormFieldsGrid("Shipment / Container VGM Information", 3,
                    ("Shipment #", shipmentNo), ("Document date", docDate), ("Carrier", carrier), ("Vessel / voyage", vessel), ("Booking / BOL #", booking), ("Port of loading", portExport),
                    ("Port of discharge", portUnload), ("Destination country", destination), ("Authorized person", vgmSignerName), ("Authorized title", vgmSignerTitle), ("Signed date", vgmSignedDate)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(VgmSection());
                page.Controls.Add(FormFieldsGrid("VGM Notes", 1, ("Additional notes", vgmNotes)));
                break;
            // The AES authorization page adds no item, charges or VGM section. It has three
            // parties (exporter, importer, forwarder) and a single scope field after them.
            case "aes-authorization":
                page.Controls.Add(FormFieldsGrid("AES Agent Authorization", 3,
                    ("Authorization type", aesAuthType), ("Principal role (USPPI / FPPI)", aesAuthPrincipalRole), ("Effective date", aesAuthEffectiveDate), ("Expiration date", aesAuthExpirationDate), ("Signer name", aesAuthSignerName), ("Signer title", aesAuthSignerTitle), ("Signed date", aesAuthSignedDate)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(importer));
                page.Controls.Add(PartySection(forwarder));
                page.Controls.Add(FormFieldsGrid("Authorization Scope / Limitations", 1, ("Additional scope or limitations", aesAuthScope)));
                break;
            // The FTA page binds its own ftaCertifier*, ftaBlanket* and ftaAgreement identifiers.
            // It does not use the certName, certDate and blanketStart identifiers that the USMCA
            // case uses. Only invoiceNo and destination are common to both.
            case "fta-certification":
                page.Controls.Add(FormFieldsGrid("FTA Certification Information", 3,
                    ("FTA / agreement name", ftaAgreement), ("Certifier role", ftaCertifierRole), ("Certification date", ftaCertifierDate), ("Blanket period start", ftaBlanketStart), ("Blanket period end", ftaBlanketEnd), ("Destination country", destination),
                    ("Certifier name", ftaCertifierName), ("Certifier title", ftaCertifierTitle), ("Invoice #", invoiceNo)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(producer));
                page.Controls.Add(PartySection(importer));
                // The section title tells the user to tick each qualifying item. The item columns
                // for this key were set by ConfigureItemColumnsForDocument above.
                page.Controls.Add(ItemsSection("FTA-Qualifying Goods (check FTA Qualifies for each item included)"));
                page.Controls.Add(FormFieldsGrid("Agreement-Specific Notes", 1, ("Origin / agreement notes", ftaNotes)));
                break;
            // The filing page has the largest field grid in the method, with twenty fields. That
            // includes export information code, in-bond code and Foreign Trade Zone, which no
            // other case collects.
            case "aes-eei-filing":
                page.Controls.Add(FormFieldsGrid("AES / EEI Filing Information", 3,
                    ("Date of export", exportDate), ("USPPI EIN", ein), ("Ultimate consignee type", ultimateConsigneeType), ("EEI filing status", eeiStatus), ("Destination country", destination), ("State of origin", originState),
                    ("Mode of transport", mode), ("Port of export", portExport), ("Export carrier", carrier), ("Carrier code / SCAC / IATA", carrierCode), ("Export information code", exportInfoCode),
                    ("License / exemption", license), ("License number", licenseNumber), ("ECCN", eccn), ("AES ITN", itn), ("EEI / NOEEI citation", eeiCitation), ("In-bond code", inbondCode), ("Foreign Trade Zone", ftz),
                    ("Routed export", routed), ("Hazardous materials", hazardous)));
                page.Controls.Add(PartySection(exporter));
                page.Controls.Add(PartySection(consignee));
                page.Controls.Add(PartySection(forwarder));
                page.Controls.Add(ItemsSection("Commodity / Schedule B Information"));
                page.Controls.Add(FormFieldsGrid("Filing Notes", 1, ("Special instructions", special)));
                break;
        }

        // The action panel is appended after the switch for every key, including catalog keys that
        // have no case, so it always ends the page.
        page.Controls.Add(FormActionPanel(definition));
        // The flow page is not returned directly. WrapPage's result is what callers receive.
        return WrapPage(page);
    }
}
