/*
 * Turns a per-machine identifier into a displayed installation ID and a matching numeric passcode,
 * and keeps a JSON registration record that caps unregistered document outputs.
 * RegistrationCodeService derives both codes from the Windows MachineGuid (or a name-based
 * fallback), and IsValid recomputes the expected passcode on every call instead of storing it.
 * RegistrationStore reads and writes the record through AppPaths; TryUseOutput is the load, check,
 * increment and save step to run before each output. TemplateDataBuilder flattens a Shipment into
 * HTML-encoded placeholder values plus named row lists for templates. TestDataFactory fills a
 * Shipment with consistent sample data for preview and print testing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using ShippingDocumentsPro.Models;
using Microsoft.Win32;
using System.Linq;

namespace ShippingDocumentsPro.Services;

/// <summary>
/// Derives installation IDs and passcodes without any stored state, so the same machine always
/// yields the same pair.
/// </summary>
public static class RegistrationCodeService
{
    /// <summary>
    /// Appended to the normalized installation ID before hashing, so every issued passcode depends
    /// on this exact value and changes if it is edited.
    /// </summary>
    private const string SharedSecret = "REPLACE-WITH-REGISTRATION-SECRET";

    /// <summary>
    /// Produces a value such as "SDP-A1B2-C3D4-E5F6" that stays stable on a machine because it
    /// depends only on the fingerprint.
    /// </summary>
    public static string GetInstallationId()
    {
        var raw = GetMachineFingerprint();
        // Convert.ToHexString returns uppercase hex, and only the first 12 of its 64 characters
        // are kept, giving 48 bits of the SHA-256 digest.
        var hex = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes("ShippingDocumentsPro|" + raw))).Substring(0, 12);
        return $"SDP-{hex.Substring(0,4)}-{hex.Substring(4,4)}-{hex.Substring(8,4)}";
    }

    /// <summary>
    /// Accepts the ID with any dashes, spaces or letter case, because it is normalized first; for
    /// example "sdp-a1b2-c3d4-e5f6" and "SDPA1B2C3D4E5F6" give the same passcode.
    /// </summary>
    public static string GeneratePasscode(string installationId)
    {
        var normalized = NormalizeInstallationId(installationId);
        // Null or punctuation-only input yields an empty passcode rather than a hash of the secret
        // alone.
        if (normalized.Length == 0) return string.Empty;
        var payload = normalized + "|" + SharedSecret;
        // FNV-1a style 64-bit hash; the multiplications wrap modulo 2^64 because the project does
        // not enable checked arithmetic here.
        ulong hash = 14695981039346656037UL;
        foreach (var ch in payload)
        {
            // Each UTF-16 char is fed as its low byte and then its high byte, so non-ASCII
            // characters affect the result fully.
            hash ^= (byte)(ch & 0xFF); hash *= 1099511628211UL;
            hash ^= (byte)((ch >> 8) & 0xFF); hash *= 1099511628211UL;
        }
        // Taking the remainder modulo 10^12 keeps twelve digits, and D12 zero-pads; a remainder of
        // 42 becomes "000000000042", shown as "0000-0000-0042".
        var digits = (hash % 1000000000000UL).ToString("D12");
        return $"{digits.Substring(0,4)}-{digits.Substring(4,4)}-{digits.Substring(8,4)}";
    }

    /// <summary>
    /// Compares digits only, so "1234 5678 9012" and "1234-5678-9012" both match an expected
    /// "1234-5678-9012".
    /// </summary>
    public static bool IsValid(string enteredCode)
    {
        if (string.IsNullOrWhiteSpace(enteredCode)) return false;
        // Recomputed from the current machine, so a code issued for another installation ID fails
        // here.
        var expected = NormalizePasscode(GeneratePasscode(GetInstallationId()));
        var entered = NormalizePasscode(enteredCode);
        return string.Equals(entered, expected, StringComparison.Ordinal);
    }

    /// <summary>
    /// Keeps only letters and digits in uppercase; the "SDP" prefix survives normalization and
    /// therefore takes part in the hash.
    /// </summary>
    public static string NormalizeInstallationId(string value)
        => new string((value ?? string.Empty).Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

    /// <summary>
    /// Any non-digit character, including letters a user might mistype, is dropped rather than
    /// rejected.
    /// </summary>
    public static string NormalizePasscode(string value)
        => new string((value ?? string.Empty).Where(char.IsDigit).ToArray());

    /// <summary>
    /// Any registry failure is swallowed so that ID generation never throws.
    /// </summary>
    private static string GetMachineFingerprint()
    {
        try
        {
            // Reads HKLM\SOFTWARE\Microsoft\Cryptography\MachineGuid; a missing key gives null
            // through the null-conditional access and falls through to the fallback.
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            var machineGuid = Convert.ToString(key?.GetValue("MachineGuid"));
            if (!string.IsNullOrWhiteSpace(machineGuid)) return machineGuid.Trim();
        }
        catch { }
        // The fallback changes whenever the machine is renamed or joins another domain, which
        // changes the installation ID and invalidates its passcode.
        return Environment.MachineName + "|" + Environment.UserDomainName;
    }
}

/// <summary>
/// Persists RegistrationInfo as indented JSON in AppPaths.RegistrationFile and counts trial outputs
/// against a fixed limit.
/// </summary>
public static class RegistrationStore
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    /// <summary>
    /// Maximum number of outputs allowed while unregistered; RemainingTrialOutputs and TryUseOutput
    /// both measure against it.
    /// </summary>
    public const int TrialOutputLimit = 5;

    /// <summary>
    /// Never throws: a missing file, unreadable file, malformed JSON or a literal JSON null all
    /// produce a default-constructed RegistrationInfo.
    /// </summary>
    public static RegistrationInfo Load()
    {
        try
        {
            AppPaths.EnsureFolders();
            if (File.Exists(AppPaths.RegistrationFile))
                return JsonSerializer.Deserialize<RegistrationInfo>(File.ReadAllText(AppPaths.RegistrationFile), Options) ?? new();
        }
        catch { }
        return new();
    }

    /// <summary>
    /// Unlike Load, lets file and serialization exceptions reach the caller.
    /// </summary>
    public static void Save(RegistrationInfo info)
    {
        AppPaths.EnsureFolders();
        // Stamps the registration time only on the first save after registration, so later saves
        // keep the original time.
        if (info.IsRegistered && info.RegisteredAt is null) info.RegisteredAt = DateTime.Now;
        File.WriteAllText(AppPaths.RegistrationFile, JsonSerializer.Serialize(info, Options));
    }

    /// <summary>
    /// Loads from disk only when no record is passed in; registered installs report int.MaxValue as
    /// "unlimited".
    /// </summary>
    public static int RemainingTrialOutputs(RegistrationInfo? info = null)
    {
        info ??= Load();
        if (info.IsRegistered) return int.MaxValue;
        // Both bounds are clamped: with a limit of 5, uses of 3 give 2, uses of 7 give 0, and a
        // negative count is treated as 0, giving 5.
        return Math.Max(0, TrialOutputLimit - Math.Max(0, info.TrialOutputUses));
    }

    /// <summary>
    /// Reads the record fresh each call, so the count reflects what is on disk rather than a cached
    /// copy.
    /// </summary>
    public static bool TryUseOutput(out int remainingAfter)
    {
        var info = Load();
        if (info.IsRegistered) { remainingAfter = int.MaxValue; return true; }
        // At or past the limit, returns false without saving, so refused attempts do not change
        // the file.
        if (info.TrialOutputUses >= TrialOutputLimit) { remainingAfter = 0; return false; }
        // The increment is saved before the result is reported, so an output that fails afterwards
        // still uses up a trial.
        info.TrialOutputUses++;
        Save(info);
        remainingAfter = RemainingTrialOutputs(info);
        return true;
    }
}

/// <summary>
/// Every free-text value is HTML-encoded here, so templates can insert values directly; Styles and
/// the prebuilt HTML fragments are the exceptions.
/// </summary>
public static class TemplateDataBuilder
{
    /// <summary>
    /// Null or unconvertible values become an empty string before encoding.
    /// </summary>
    private static string E(object? value) => WebUtility.HtmlEncode(Convert.ToString(value) ?? "");
    /// <summary>
    /// Encodes first and then inserts &lt;br&gt;, so the inserted tags are not escaped; "\r\n" is
    /// replaced before "\n" so that a Windows line ending gives one break, not two.
    /// </summary>
    private static string Br(string? value) => E(value).Replace("\r\n", "<br>").Replace("\n", "<br>");
    /// <summary>
    /// N2 uses the current culture, so 1234.5 in USD renders as "USD 1,234.50" under en-US.
    /// </summary>
    private static string Money(decimal value, string currency) => E(currency) + " " + value.ToString("N2");

    /// <summary>
    /// Builds a multi-line address block; blank lines are dropped, so missing fields leave no empty
    /// rows.
    /// </summary>
    private static string PartyBlock(Party p)
    {
        // The city line joins city, ", state" and postal code, then trims it; "Madison", "WI",
        // "53703" gives "Madison, WI 53703", and an all-blank line trims to empty and is dropped.
        var lines = new[]
        {
            p.CompanyName, p.Address1, p.Address2, (p.City + (string.IsNullOrWhiteSpace(p.StateProvince) ? "" : ", " + p.StateProvince) + " " + p.PostalCode).Trim(), p.Country, p.ContactName, p.Phone, p.Email
        }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(E);
        return string.Join("<br>", lines);
    }

    /// <summary>
    /// Returns scalar placeholders plus named repeating sections, both with case-insensitive keys,
    /// so templates may write "invoicetotal" or "InvoiceTotal".
    /// </summary>
    public static (Dictionary<string, string> Values, Dictionary<string, List<Dictionary<string, string>>> Rows) Build(Shipment s, string css)
    {
        // Dates use the "MMMM d, yyyy" pattern with the current culture's month names; boolean
        // flags become the literal "Yes" or "No".
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Styles"] = css,
            ["ShipmentNumber"] = E(s.ShipmentNumber),
            ["DocumentDate"] = E(s.DocumentDate.ToString("MMMM d, yyyy")),
            ["InvoiceNumber"] = E(s.InvoiceNumber),
            ["ProFormaNumber"] = E(s.ProFormaNumber),
            ["PurchaseOrderNumber"] = E(s.PurchaseOrderNumber),
            ["CustomerAccount"] = E(s.CustomerAccount),
            ["Terms"] = E(s.Terms),
            ["Incoterm"] = E(s.Incoterm),
            ["Currency"] = E(s.Currency),
            ["ReasonForExport"] = E(s.ReasonForExport),
            ["DestinationCountry"] = E(s.CountryOfDestination),
            ["StateOfOrigin"] = E(s.StateOfOrigin),
            ["PortOfExport"] = E(s.PortOfExport),
            ["PortOfUnloading"] = E(s.PortOfUnloading),
            ["CarrierName"] = E(s.CarrierName),
            ["VesselFlight"] = E(s.VesselFlight),
            ["BookingNumber"] = E(s.BookingNumber),
            ["TrackingNumber"] = E(s.TrackingNumber),
            ["FreightTerms"] = E(s.FreightTerms),
            ["ModeOfTransport"] = E(s.ModeOfTransport),
            ["TotalPackages"] = E(s.TotalPackages),
            ["GrossWeight"] = E(s.GrossWeight.ToString("N2") + " " + s.WeightUnit),
            ["NetWeight"] = E(s.NetWeight.ToString("N2") + " " + s.WeightUnit),
            ["Measurement"] = E(s.Measurement.ToString("N2") + " " + s.MeasurementUnit),
            ["Notes"] = Br(s.Notes),
            ["SpecialInstructions"] = Br(s.SpecialInstructions),
            ["Exporter"] = PartyBlock(s.Exporter),
            ["Consignee"] = PartyBlock(s.Consignee),
            ["IntermediateConsignee"] = PartyBlock(s.IntermediateConsignee),
            ["ForwardingAgent"] = PartyBlock(s.ForwardingAgent),
            ["Producer"] = PartyBlock(s.Producer),
            ["Importer"] = PartyBlock(s.Importer),
            ["MerchandiseTotal"] = Money(s.MerchandiseTotal, s.Currency),
            ["ChargesTotal"] = Money(s.ChargesTotal, s.Currency),
            ["InvoiceTotal"] = Money(s.InvoiceTotal, s.Currency),
            ["ExportDate"] = E(s.ExportDate.ToString("MMMM d, yyyy")),
            ["ITN"] = E(s.ITN),
            ["EEIStatus"] = E(s.EEIStatus),
            ["EEICitation"] = E(s.EEICitation),
            ["ECCN"] = E(s.ECCN),
            ["ExportLicenseType"] = E(s.ExportLicenseType),
            ["ExportLicenseNumber"] = E(s.ExportLicenseNumber),
            ["ExportInformationCode"] = E(s.ExportInformationCode),
            ["UltimateConsigneeType"] = E(s.UltimateConsigneeType),
            ["CarrierCode"] = E(s.CarrierCode),
            ["InbondCode"] = E(s.InbondCode),
            ["ForeignTradeZone"] = E(s.ForeignTradeZone),
            ["HazardousMaterials"] = s.HazardousMaterials ? "Yes" : "No",
            ["RoutedExport"] = s.RoutedExportTransaction ? "Yes" : "No",
            ["USPPIEIN"] = E(s.USPPIEIN),
            ["DestinationControlStatement"] = Br(s.DestinationControlStatement),
            ["DestinationControlBlock"] = string.IsNullOrWhiteSpace(s.DestinationControlStatement) ? "" : "<div class=\"notice\"><b>Destination Control Statement</b><br>" + Br(s.DestinationControlStatement) + "</div>",
            ["UsmcaCertifierRole"] = E(s.UsmcaCertifierRole),
            ["UsmcaOriginCriterion"] = E(s.UsmcaOriginCriterion),
            ["UsmcaBlanketPeriod"] = s.UsmcaBlanketStart is null ? "" : E($"{s.UsmcaBlanketStart:MM/dd/yyyy} - {s.UsmcaBlanketEnd:MM/dd/yyyy}"),
            ["CertifierName"] = E(s.CertifierName),
            ["CertifierTitle"] = E(s.CertifierTitle),
            ["CertifierDate"] = E(s.CertifierDate.ToString("MMMM d, yyyy")),
            ["CertifierParty"] = PartyBlock(s.UsmcaCertifierRole.Contains("Importer", StringComparison.OrdinalIgnoreCase) ? s.Importer : s.UsmcaCertifierRole.Contains("Producer", StringComparison.OrdinalIgnoreCase) ? s.Producer : s.Exporter),
            ["AesAuthorizationType"] = E(s.AesAuthorizationType),
            ["AesAuthorizationPrincipalRole"] = E(s.AesAuthorizationPrincipalRole),
            ["AesAuthorizationEffectiveDate"] = E(s.AesAuthorizationEffectiveDate.ToString("MMMM d, yyyy")),
            ["AesAuthorizationExpirationDate"] = s.AesAuthorizationExpirationDate is null ? "Until revoked" : E(s.AesAuthorizationExpirationDate.Value.ToString("MMMM d, yyyy")),
            ["AesAuthorizationSignerName"] = E(s.AesAuthorizationSignerName),
            ["AesAuthorizationSignerTitle"] = E(s.AesAuthorizationSignerTitle),
            ["AesAuthorizationSignedDate"] = E(s.AesAuthorizationSignedDate.ToString("MMMM d, yyyy")),
            ["AesAuthorizationScopeNotes"] = Br(s.AesAuthorizationScopeNotes),
            ["AesAuthorizationPrincipalParty"] = PartyBlock(s.AesAuthorizationPrincipalRole.Contains("FPPI", StringComparison.OrdinalIgnoreCase) ? s.Importer : s.Exporter),
            ["AesAuthorizationAgentParty"] = PartyBlock(s.ForwardingAgent),
            ["VgmAuthorizedPerson"] = E(s.VgmAuthorizedPerson),
            ["VgmAuthorizedTitle"] = E(s.VgmAuthorizedTitle),
            ["VgmSignedDate"] = E(s.VgmSignedDate.ToString("MMMM d, yyyy")),
            ["VgmNotes"] = Br(s.VgmNotes),
            ["FtaAgreementName"] = E(s.FtaAgreementName),
            ["FtaCertifierRole"] = E(s.FtaCertifierRole),
            ["FtaBlanketPeriod"] = s.FtaBlanketStart is null ? "Single shipment" : E($"{s.FtaBlanketStart:MM/dd/yyyy} - {s.FtaBlanketEnd:MM/dd/yyyy}"),
            ["FtaCertifierName"] = E(s.FtaCertifierName),
            ["FtaCertifierTitle"] = E(s.FtaCertifierTitle),
            ["FtaCertifierDate"] = E(s.FtaCertifierDate.ToString("MMMM d, yyyy")),
            ["FtaCertificationNotes"] = Br(s.FtaCertificationNotes),
            ["FtaCertifierParty"] = PartyBlock(s.FtaCertifierRole.Contains("Importer", StringComparison.OrdinalIgnoreCase) ? s.Importer : s.FtaCertifierRole.Contains("Producer", StringComparison.OrdinalIgnoreCase) ? s.Producer : s.Exporter)
        };

        // Row numbers are 1-based, and weights take each item's own figures with the
        // shipment-level WeightUnit.
        var rows = new List<Dictionary<string, string>>(s.Items.Select((i, idx) => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Row"] = (idx + 1).ToString(),
            ["ProductCode"] = E(i.ProductCode),
            ["Description"] = E(i.Description),
            ["HSCode"] = E(i.HSCode),
            ["ScheduleB"] = E(i.ScheduleB),
            ["CountryOfOrigin"] = E(i.CountryOfOrigin),
            ["Quantity"] = E(i.Quantity.ToString("N2")),
            ["Unit"] = E(i.Unit),
            ["UnitPrice"] = Money(i.UnitPrice, s.Currency),
            ["LineTotal"] = Money(i.LineTotal, s.Currency),
            ["GrossWeight"] = E(i.GrossWeight.ToString("N2") + " " + s.WeightUnit),
            ["NetWeight"] = E(i.NetWeight.ToString("N2") + " " + s.WeightUnit),
            ["PackageCount"] = E(i.PackageCount),
            ["PackageType"] = E(i.PackageType),
            ["MarksNumbers"] = E(i.MarksNumbers),
            ["OriginCriterion"] = E(i.OriginCriterion)
        }));
        // Charge amounts use the shipment currency, the same as item prices.
        var charges = new List<Dictionary<string, string>>(s.Charges.Select(c => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["ChargeDescription"] = E(c.Description),
            ["ChargeAmount"] = Money(c.Amount, s.Currency)
        }));
        // Rows are numbered after filtering, so if only the first and third items are FtaQualified
        // they appear as rows 1 and 2.
        var ftaRows = new List<Dictionary<string, string>>(s.Items.Where(i => i.FtaQualified).Select((i, idx) => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Row"] = (idx + 1).ToString(),
            ["ProductCode"] = E(i.ProductCode),
            ["Description"] = E(i.Description),
            ["HSCode"] = E(i.HSCode),
            ["CountryOfOrigin"] = E(i.CountryOfOrigin),
            ["OriginCriterion"] = E(i.OriginCriterion),
            ["Quantity"] = E(i.Quantity.ToString("N2")),
            ["Unit"] = E(i.Unit)
        }));
        // Uses each container's own WeightUnit rather than the shipment's; TareMass is left blank
        // when it is zero or negative.
        var vgmRows = new List<Dictionary<string, string>>(s.VgmContainers.Select((c, idx) => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Row"] = (idx + 1).ToString(),
            ["ContainerNumber"] = E(c.ContainerNumber),
            ["SealNumber"] = E(c.SealNumber),
            ["VerifiedGrossMass"] = E(c.VerifiedGrossMass.ToString("N2")),
            ["VgmWeightUnit"] = E(c.WeightUnit),
            ["VerificationMethod"] = E(c.VerificationMethod),
            ["TareMass"] = c.TareMass > 0 ? E(c.TareMass.ToString("N2") + " " + c.WeightUnit) : "",
            ["VgmContainerNotes"] = E(c.Notes)
        }));
        // Template sections are looked up by these four names: Items, Charges, FtaItems and
        // VgmContainers.
        return (values, new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase)
        {
            ["Items"] = rows,
            ["Charges"] = charges,
            ["FtaItems"] = ftaRows,
            ["VgmContainers"] = vgmRows
        });
    }
}

/// <summary>
/// Supplies internally consistent sample shipments for previewing and printing every document.
/// </summary>
public static class TestDataFactory
{
    public static Shipment CreateCompleteSample()
    {
        var s = new Shipment();
        Populate(s);
        return s;
    }

    /// <summary>
    /// Overwrites nearly every field of an existing shipment in place; the shipment number is the
    /// one field that may be kept.
    /// </summary>
    public static void Populate(Shipment s)
    {
        var now = DateTime.Now;
        // A real shipment number is preserved, while a blank one or an earlier "TEST-" number is
        // replaced with a fresh timestamped one, for example "TEST-20240105-143210"-style.
        if (string.IsNullOrWhiteSpace(s.ShipmentNumber) || s.ShipmentNumber.StartsWith("TEST-", StringComparison.OrdinalIgnoreCase))
            s.ShipmentNumber = $"TEST-{now:yyyyMMdd-HHmmss}";
        s.DocumentDate = DateTime.Today;
        s.InvoiceNumber = "TEST-INV-1001";
        s.ProFormaNumber = "TEST-PF-1001";
        s.PurchaseOrderNumber = "TEST-PO-8472";
        s.CustomerAccount = "TEST-CUST-001";
        s.Terms = "Net 30";
        s.Incoterm = "FCA";
        s.Currency = "USD";
        s.ReasonForExport = "Sale - TEST DATA";
        s.CountryOfDestination = "Canada";
        s.StateOfOrigin = "Wisconsin";
        s.PortOfExport = "Port of Milwaukee, WI";
        s.PortOfUnloading = "Port of Montreal, QC";
        s.CarrierName = "Sample Global Freight";
        s.VesselFlight = "MV SAMPLE STAR / Voyage 101";
        s.BookingNumber = "BOOK-TEST-1001";
        s.TrackingNumber = "BOL-TEST-1001";
        s.FreightTerms = "Prepaid";
        s.ModeOfTransport = "Ocean";
        s.TotalPackages = 4;
        s.GrossWeight = 2750m;
        s.NetWeight = 2460m;
        s.WeightUnit = "KG";
        s.Measurement = 18.50m;
        s.MeasurementUnit = "CBM";
        s.Notes = "TEST DATA ONLY - created with Pre-Fill Test Data for preview and print testing.";
        s.SpecialInstructions = "TEST DATA ONLY. Do not use for an actual shipment.";
        s.Exporter = new Party { CompanyName = "Sample Export Manufacturing LLC", Address1 = "1234 Commerce Drive", City = "Madison", StateProvince = "WI", PostalCode = "53703", Country = "United States", ContactName = "Alex Morgan", Phone = "608-555-0100", Email = "shipping@example.com", TaxId = "39-1234567" };
        s.Consignee = new Party { CompanyName = "Sample Import Canada Ltd.", Address1 = "500 Example Street", City = "Toronto", StateProvince = "ON", PostalCode = "M5V 2T6", Country = "Canada", ContactName = "Erika Schmidt", Phone = "416-555-0110", Email = "receiving@example.ca", TaxId = "TEST-CA-1001" };
        s.IntermediateConsignee = new Party { CompanyName = "Sample Customs Warehouse", Address1 = "75 Port Avenue", City = "Montreal", StateProvince = "QC", PostalCode = "H3C 1A1", Country = "Canada", ContactName = "Jordan Tremblay", Phone = "514-555-0120", Email = "warehouse@example.ca" };
        s.ForwardingAgent = new Party { CompanyName = "Sample Forwarding & Logistics LLC", Address1 = "2000 Airport Road", City = "Chicago", StateProvince = "IL", PostalCode = "60666", Country = "United States", ContactName = "Jordan Lee", Phone = "312-555-0130", Email = "exports@example.com", TaxId = "36-7654321" };
        // Producer and Importer get Clone() results of Exporter and Consignee rather than the same
        // references.
        s.Producer = s.Exporter.Clone(); s.Importer = s.Consignee.Clone();

        // The collections are cleared first, so calling Populate repeatedly does not pile up
        // duplicate lines; item weights 1200 + 1550 = 2750 and 1080 + 1380 = 2460, and packages 2
        // + 2 = 4, match the shipment totals set above.
        s.Items.Clear();
        s.Items.Add(new ShipmentItem { FtaQualified = true, ProductCode = "ABC-480", Description = "Industrial pump component - TEST DATA", HSCode = "8413.91", ScheduleB = "8413919080", CountryOfOrigin = "United States", Quantity = 10, Unit = "EA", UnitPrice = 475.00m, GrossWeight = 1200m, NetWeight = 1080m, PackageCount = 2, PackageType = "Cartons", MarksNumbers = "SAMPLE-1 / 1-2", OriginCriterion = "B" });
        s.Items.Add(new ShipmentItem { FtaQualified = true, ProductCode = "BRK-220", Description = "Stainless steel mounting bracket - TEST DATA", HSCode = "7326.90", ScheduleB = "7326908688", CountryOfOrigin = "United States", Quantity = 20, Unit = "EA", UnitPrice = 65.00m, GrossWeight = 1550m, NetWeight = 1380m, PackageCount = 2, PackageType = "Crates", MarksNumbers = "SAMPLE-2 / 3-4", OriginCriterion = "C" });

        s.Charges.Clear();
        s.Charges.Add(new Charge { Description = "Freight", Amount = 250.00m });
        s.Charges.Add(new Charge { Description = "Insurance", Amount = 50.00m });

        // Export date is tomorrow, and the ITN and its citation embed today's date, so all three
        // change with the day of the run.
        s.ExportDate = DateTime.Today.AddDays(1);
        s.ITN = $"X{DateTime.Today:yyyyMMdd}999999";
        s.EEIStatus = "EEI filed - TEST DATA";
        s.EEICitation = $"AES ITN: X{DateTime.Today:yyyyMMdd}999999 - TEST DATA";
        s.ECCN = "EAR99";
        s.ExportLicenseType = "NLR";
        s.ExportLicenseNumber = "N/A - TEST DATA";
        s.ExportInformationCode = "OS";
        s.UltimateConsigneeType = "Direct Consumer";
        s.CarrierCode = "TEST";
        s.InbondCode = "N/A";
        s.ForeignTradeZone = "N/A";
        s.HazardousMaterials = false;
        s.RoutedExportTransaction = false;
        s.USPPIEIN = "39-1234567";
        s.DestinationControlStatement = "These commodities, technology or software were exported from the United States in accordance with applicable U.S. export regulations. TEST DATA ONLY.";

        s.UsmcaCertifierRole = "Exporter";
        s.UsmcaOriginCriterion = "B";
        s.UsmcaBlanketStart = DateTime.Today;
        // Start plus 364 days gives a blanket period that covers one year including both end days.
        s.UsmcaBlanketEnd = DateTime.Today.AddDays(364);
        s.CertifierName = "Alex Morgan";
        s.CertifierTitle = "Shipping Manager";
        s.CertifierDate = DateTime.Today;

        s.AesAuthorizationType = "Written Authorization";
        s.AesAuthorizationPrincipalRole = "USPPI";
        s.AesAuthorizationEffectiveDate = DateTime.Today;
        s.AesAuthorizationExpirationDate = DateTime.Today.AddYears(1);
        s.AesAuthorizationSignerName = "Alex Morgan";
        s.AesAuthorizationSignerTitle = "Shipping Manager";
        s.AesAuthorizationSignedDate = DateTime.Today;
        s.AesAuthorizationScopeNotes = "TEST DATA ONLY - authorization limited to preparation and filing of EEI for sample/test shipments.";

        s.VgmContainers.Clear();
        s.VgmContainers.Add(new VgmContainer { ContainerNumber = "TSTU1234567", SealNumber = "TEST-SEAL-001", VerifiedGrossMass = 5200m, WeightUnit = "KG", VerificationMethod = "Method 1", TareMass = 3800m, Notes = "TEST DATA ONLY" });
        s.VgmContainers.Add(new VgmContainer { ContainerNumber = "TSTU7654321", SealNumber = "TEST-SEAL-002", VerifiedGrossMass = 5100m, WeightUnit = "KG", VerificationMethod = "Method 2", TareMass = 3750m, Notes = "TEST DATA ONLY" });
        s.VgmAuthorizedPerson = "Alex Morgan";
        s.VgmAuthorizedTitle = "Shipping Manager";
        s.VgmSignedDate = DateTime.Today;
        s.VgmNotes = "TEST DATA ONLY - sample VGM values for preview and print testing.";

        s.FtaAgreementName = "United States-Mexico-Canada Agreement (USMCA) - TEST DATA";
        s.FtaCertifierRole = "Exporter";
        s.FtaBlanketStart = DateTime.Today;
        s.FtaBlanketEnd = DateTime.Today.AddDays(364);
        s.FtaCertifierName = "Alex Morgan";
        s.FtaCertifierTitle = "Shipping Manager";
        s.FtaCertifierDate = DateTime.Today;
        s.FtaCertificationNotes = "TEST DATA ONLY - verify the actual applicable agreement and rules of origin before use.";

        // Selects every catalogued document so that a single fill exercises all templates.
        s.SelectedDocumentKeys = DocumentCatalog.All.Select(d => d.Key).ToList();
        s.ModifiedAt = DateTime.Now;
    }
}
