/*
 * Checks a shipment against per-document completeness rules and supplies a suggested section name
 * and advisory text for each document key. MissingFields picks a rule set by the key string, runs
 * each check through a local helper that records a readable label when a value is blank or not
 * positive, and returns the labels in check order. SuggestedSection and UsageNote use the same key
 * strings and fall back to generic values for keys they do not list. DocumentService treats an
 * empty MissingFields result as "Ready" when no saved status is supplied.
 */
using ShippingDocumentsPro.Models;

namespace ShippingDocumentsPro.Services;

public static class DocumentRequirements
{
    /// <summary>
    /// Returns the labels of fields that must be filled before the document identified by key is
    /// complete. A key with no matching case, including any misspelt key, yields an empty list, so
    /// it reads as complete.
    /// </summary>
    public static List<string> MissingFields(Shipment s, string key)
    {
        var missing = new List<string>();
        // Appends the label only when its condition is true, so each Need call is a single
        // pass/fail check.
        void Need(bool missingValue, string label)
        {
            if (missingValue) missing.Add(label);
        }
        // Null, empty and whitespace-only strings all count as missing.
        bool Empty(string? v) => string.IsNullOrWhiteSpace(v);
        // A party counts as present if either its company name or its contact name is filled, so a
        // person with no company is accepted.
        bool NoParty(Party p) => Empty(p.CompanyName) && Empty(p.ContactName);

        // Unlike NoParty, this fails if any one of street line, city or country is blank; it is
        // only applied where an address must be printed, such as the certifier, principal and
        // agent.
        bool NoAddress(Party p) => Empty(p.Address1) || Empty(p.City) || Empty(p.Country);

        // The checks inside each case run in order and every failing one adds a label, so the
        // caller sees all gaps at once rather than only the first.
        switch (key)
        {
            case "commercial-invoice":
                Need(Empty(s.InvoiceNumber), "Invoice number"); Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Consignee), "Consignee");
                Need(Empty(s.CountryOfDestination), "Destination country"); Need(Empty(s.Currency), "Currency");
                // Any() over an empty item list is false, so with no items the per-item checks
                // pass and only "At least one line item" is reported.
                Need(s.Items.Count == 0, "At least one line item"); Need(s.Items.Any(i => Empty(i.Description)), "Item description");
                Need(s.Items.Any(i => i.Quantity <= 0), "Item quantity"); Need(s.Items.Any(i => i.UnitPrice <= 0), "Item unit price/value");
                Need(s.Items.Any(i => Empty(i.CountryOfOrigin)), "Item country of origin");
                break;
            case "packing-list":
                Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(s.Items.Count == 0, "At least one line item");
                Need(s.TotalPackages <= 0, "Total packages"); Need(s.GrossWeight <= 0, "Gross weight");
                Need(s.Items.Any(i => Empty(i.PackageType)), "Package type");
                break;
            case "pro-forma-invoice":
                Need(Empty(s.ProFormaNumber), "Pro forma number"); Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Consignee), "Consignee");
                Need(Empty(s.Currency), "Currency"); Need(s.Items.Count == 0, "At least one line item");
                // One label covers both problems: an item with quantity 3 and unit price 0 fails
                // it just as an item with quantity 0 does.
                Need(s.Items.Any(i => i.Quantity <= 0 || i.UnitPrice <= 0), "Item quantity/value");
                break;
            case "inland-bill-of-lading":
                Need(NoParty(s.Exporter), "Shipper/exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(Empty(s.CarrierName), "Carrier");
                Need(s.Items.Count == 0, "At least one line item"); Need(s.TotalPackages <= 0, "Total packages");
                break;
            case "certificate-of-origin":
                Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(s.Items.Count == 0, "At least one line item");
                Need(s.Items.Any(i => Empty(i.CountryOfOrigin)), "Country of origin for each item");
                break;
            case "usmca-certification":
                Need(Empty(s.UsmcaCertifierRole), "Certifier role");
                // The certifier party is chosen by substring, case-insensitively: a role
                // containing "Importer" checks s.Importer, one containing "Producer" checks
                // s.Producer, and any other text falls back to s.Exporter.
                var certifier = s.UsmcaCertifierRole.Contains("Importer", StringComparison.OrdinalIgnoreCase) ? s.Importer
                    : s.UsmcaCertifierRole.Contains("Producer", StringComparison.OrdinalIgnoreCase) ? s.Producer : s.Exporter;
                // Checks name and address of whichever party was chosen above, in addition to the
                // fixed Exporter and Producer checks below.
                Need(NoParty(certifier) || NoAddress(certifier), "Certifier name/address");
                Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Producer), "Producer");
                Need(Empty(s.CertifierName), "Certifier name"); Need(Empty(s.CertifierTitle), "Certifier title");
                Need(s.Items.Count == 0, "At least one qualifying item");
                Need(s.Items.Any(i => Empty(i.HSCode)), "6-digit HS classification for each item");
                // A shipment-level criterion covers every item, so an item is flagged only when
                // both its own criterion and the shipment-level one are blank.
                Need(s.Items.Any(i => Empty(i.OriginCriterion) && Empty(s.UsmcaOriginCriterion)), "USMCA origin criterion");
                break;
            case "shippers-letter":
                Need(NoParty(s.Exporter), "USPPI/exporter"); Need(Empty(s.USPPIEIN), "USPPI EIN");
                Need(NoParty(s.Consignee), "Ultimate consignee"); Need(Empty(s.CountryOfDestination), "Country of ultimate destination");
                Need(Empty(s.ModeOfTransport), "Method of transportation"); Need(Empty(s.PortOfExport), "Port of export");
                Need(Empty(s.ExportLicenseType), "License / exemption code or status");
                Need(s.Items.Count == 0, "At least one commodity line"); Need(s.Items.Any(i => Empty(i.ScheduleB)), "10-digit Schedule B / HTS code");
                break;
            case "air-waybill-worksheet":
                Need(NoParty(s.Exporter), "Shipper/exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(Empty(s.CarrierName), "Air carrier");
                Need(s.GrossWeight <= 0, "Gross weight"); Need(s.Items.Count == 0, "At least one line item");
                break;
            case "ocean-bill-of-lading-worksheet":
                Need(NoParty(s.Exporter), "Shipper/exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(Empty(s.CarrierName), "Ocean carrier");
                Need(Empty(s.PortOfExport), "Port of loading/export"); Need(Empty(s.PortOfUnloading), "Port of discharge/unloading");
                Need(s.Items.Count == 0, "At least one line item");
                break;
            case "aes-eei-filing":
                Need(NoParty(s.Exporter), "USPPI/exporter"); Need(Empty(s.USPPIEIN), "USPPI EIN");
                Need(NoParty(s.Consignee), "Ultimate consignee"); Need(Empty(s.CountryOfDestination), "Country of ultimate destination");
                Need(Empty(s.ModeOfTransport), "Method of transportation"); Need(Empty(s.PortOfExport), "Port of export");
                Need(Empty(s.CarrierName), "Export carrier"); Need(Empty(s.EEIStatus), "EEI filing status / determination");
                Need(Empty(s.ExportInformationCode), "Export information code");
                Need(s.Items.Count == 0, "At least one commodity line");
                Need(s.Items.Any(i => Empty(i.ScheduleB)), "10-digit Schedule B / HTS code");
                Need(s.Items.Any(i => Empty(i.CountryOfOrigin)), "Origin for each commodity");
                Need(s.Items.Any(i => i.Quantity <= 0), "Quantity for each commodity");
                break;
            case "aes-authorization":
                Need(Empty(s.AesAuthorizationPrincipalRole), "Principal role (USPPI or FPPI)");
                // Only "FPPI" (any case) switches the principal to the importer; any other role,
                // including "USPPI", checks the exporter.
                var principal = s.AesAuthorizationPrincipalRole.Contains("FPPI", StringComparison.OrdinalIgnoreCase) ? s.Importer : s.Exporter;
                Need(NoParty(principal) || NoAddress(principal), "Principal party name/address");
                // The forwarding agent is always checked here, regardless of which principal role
                // is selected.
                Need(NoParty(s.ForwardingAgent) || NoAddress(s.ForwardingAgent), "Authorized U.S. agent name/address");
                Need(Empty(s.AesAuthorizationType), "Authorization type");
                Need(Empty(s.AesAuthorizationSignerName), "Authorized signer name");
                Need(Empty(s.AesAuthorizationSignerTitle), "Authorized signer title");
                break;
            case "vgm-declaration":
                Need(NoParty(s.Exporter), "Shipper");
                // Per-container checks below pass on an empty list, so only this label appears
                // when no container is entered.
                Need(s.VgmContainers.Count == 0, "At least one packed container");
                Need(s.VgmContainers.Any(c => Empty(c.ContainerNumber)), "Container number");
                Need(s.VgmContainers.Any(c => c.VerifiedGrossMass <= 0), "Verified gross mass");
                Need(s.VgmContainers.Any(c => Empty(c.VerificationMethod)), "Verification method");
                Need(Empty(s.VgmAuthorizedPerson), "Authorized person name");
                break;
            case "fta-certification":
                Need(Empty(s.FtaAgreementName), "FTA / agreement name");
                Need(Empty(s.FtaCertifierRole), "Certifier role");
                var ftaCertifier = s.FtaCertifierRole.Contains("Importer", StringComparison.OrdinalIgnoreCase) ? s.Importer
                    : s.FtaCertifierRole.Contains("Producer", StringComparison.OrdinalIgnoreCase) ? s.Producer : s.Exporter;
                Need(NoParty(ftaCertifier) || NoAddress(ftaCertifier), "Certifier name/address");
                Need(Empty(s.FtaCertifierName), "Certifier name");
                Need(Empty(s.FtaCertifierTitle), "Certifier title");
                // True when exactly one of the two dates is set; two blank dates pass because the
                // blanket period is optional.
                Need(s.FtaBlanketStart.HasValue != s.FtaBlanketEnd.HasValue, "Both blanket-period dates or neither");
                // Both later date checks require both dates, so a half-filled period reports only
                // the rule above.
                Need(s.FtaBlanketStart.HasValue && s.FtaBlanketEnd.HasValue && s.FtaBlanketEnd.Value < s.FtaBlanketStart.Value, "Valid blanket period dates");
                // Compares whole elapsed days: a 365-day span passes, while a 366-day span fails.
                Need(s.FtaBlanketStart.HasValue && s.FtaBlanketEnd.HasValue && (s.FtaBlanketEnd.Value - s.FtaBlanketStart.Value).TotalDays > 365, "Blanket period no longer than 365 days");
                // The item checks that follow consider only items marked FtaQualified, so
                // unqualified items may leave description, HS code and origin criterion blank.
                Need(!s.Items.Any(i => i.FtaQualified), "At least one FTA-qualifying item");
                Need(s.Items.Where(i => i.FtaQualified).Any(i => Empty(i.Description)), "Description for qualifying items");
                Need(s.Items.Where(i => i.FtaQualified).Any(i => Empty(i.HSCode)), "HS classification for qualifying items");
                Need(s.Items.Where(i => i.FtaQualified).Any(i => Empty(i.OriginCriterion)), "Origin basis / criterion for qualifying items");
                break;
            case "shipment-summary":
                Need(NoParty(s.Exporter), "Exporter"); Need(NoParty(s.Consignee), "Consignee"); Need(s.Items.Count == 0, "At least one line item");
                break;
        }

        // Removes repeated labels, keeping each at its first position so the order of checks is
        // preserved.
        return missing.Distinct().ToList();
    }

    /// <summary>
    /// Maps a document key to the name of the section where its data is most likely entered;
    /// "shipment-summary" and unknown keys get "Shipment".
    /// </summary>
    public static string SuggestedSection(string key) => key switch
    {
        "commercial-invoice" => "Shipment",
        "packing-list" => "Items & Charges",
        "pro-forma-invoice" => "Shipment",
        "inland-bill-of-lading" => "Shipment",
        "certificate-of-origin" => "Items & Charges",
        "usmca-certification" => "Export / USMCA",
        "shippers-letter" => "Export / USMCA",
        "air-waybill-worksheet" => "Shipment",
        "ocean-bill-of-lading-worksheet" => "Shipment",
        "aes-eei-filing" => "Export / AES",
        "aes-authorization" => "Export / AES",
        "vgm-declaration" => "Transportation",
        "fta-certification" => "Export / Origin",
        _ => "Shipment"
    };

    /// <summary>
    /// Gives a per-document advisory note; keys without a dedicated note, including unknown ones,
    /// get the generic note about shared data.
    /// </summary>
    public static string UsageNote(string key) => key switch
    {
        "air-waybill-worksheet" => "Complete the air shipment information here; your carrier may require additional carrier-specific information.",
        "ocean-bill-of-lading-worksheet" => "Complete the ocean bill of lading information here; your carrier may require additional carrier-specific terms or identifiers.",
        "shippers-letter" => "This form does not transmit EEI in AES. When EEI is required, it must be filed through an authorized AES method.",
        "certificate-of-origin" => "Some destinations require chamber validation or a destination-specific certificate. Verify the importer/customs requirement.",
        "aes-eei-filing" => "Preparation worksheet only. EEI must be filed through an authorized AES method when required; use the correct ITN or NOEEI citation on loading documents.",
        "aes-authorization" => "Use when a USPPI or FPPI authorizes a U.S. agent to prepare and file EEI in AES. The principal and agent should retain the executed authorization as required by applicable recordkeeping rules.",
        "vgm-declaration" => "Use for packed ocean containers subject to SOLAS VGM requirements. The shipper is responsible for providing the verified gross mass to the carrier/master representative and terminal in time for stow planning.",
        "fta-certification" => "Use only for goods that qualify under the selected FTA. Agreement-specific data requirements vary, and an importer may request a different format; verify the applicable rules of origin before signing.",
        _ => "Fill out the document directly. Shared information carries to the other forms automatically."
    };
}
