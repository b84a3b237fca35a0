/*
 * Shipment is the one record behind a set of export documents: header, transport, AES/EEI, USMCA,
 * AES authorization, VGM and FTA fields, six party roles, line items and charges. Invoice totals
 * are computed from Items and Charges on each read. Three methods build a new shipment from an
 * existing one. CloneAsNew makes a full deep copy through a System.Text.Json round-trip and resets
 * identity and some dates. The other two start from a customer base that copies parties and
 * commercial defaults, and may add deep-copied items.
 */
using System.Text.Json;

namespace ShippingDocumentsPro.Models;

public class Shipment
{
    /// <summary>
    /// Each new instance gets a fresh GUID. Deserialization overwrites it with the stored value,
    /// and CloneAsNew replaces it after copying.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public string ShipmentNumber { get; set; } = "";
    /// <summary>
    /// Timestamps use local time. CreatedAt and ModifiedAt keep the time of day, while DocumentDate
    /// is today at midnight.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    public DateTime ModifiedAt { get; set; } = DateTime.Now;
    public DateTime DocumentDate { get; set; } = DateTime.Today;
    public string InvoiceNumber { get; set; } = "";
    public string ProFormaNumber { get; set; } = "";
    public string PurchaseOrderNumber { get; set; } = "";
    public string CustomerAccount { get; set; } = "";
    public string Terms { get; set; } = "";
    public string Incoterm { get; set; } = "";
    public string Currency { get; set; } = "USD";
    public string ReasonForExport { get; set; } = "Sale";
    public string CountryOfDestination { get; set; } = "";
    public string StateOfOrigin { get; set; } = "";
    public string PortOfExport { get; set; } = "";
    public string PortOfUnloading { get; set; } = "";
    public string CarrierName { get; set; } = "";
    public string VesselFlight { get; set; } = "";
    public string BookingNumber { get; set; } = "";
    public string TrackingNumber { get; set; } = "";
    public string FreightTerms { get; set; } = "Prepaid";
    public string ModeOfTransport { get; set; } = "Truck";
    public string WeightUnit { get; set; } = "LB";
    public string MeasurementUnit { get; set; } = "CFT";
    public int TotalPackages { get; set; }
    public decimal GrossWeight { get; set; }
    public decimal NetWeight { get; set; }
    public decimal Measurement { get; set; }
    public bool HazardousMaterials { get; set; }
    public string Notes { get; set; } = "";
    public string SpecialInstructions { get; set; } = "";
    public Party Exporter { get; set; } = new();
    public Party Consignee { get; set; } = new();
    public Party IntermediateConsignee { get; set; } = new();
    public Party ForwardingAgent { get; set; } = new();
    public Party Producer { get; set; } = new();
    public Party Importer { get; set; } = new();

    // AES / EEI export information
    public DateTime ExportDate { get; set; } = DateTime.Today;
    public string ITN { get; set; } = "";
    public string EEIStatus { get; set; } = "";
    public string EEICitation { get; set; } = "";
    public string ECCN { get; set; } = "";
    public string ExportLicenseType { get; set; } = "NLR";
    public string ExportLicenseNumber { get; set; } = "";
    public string ExportInformationCode { get; set; } = "";
    public string UltimateConsigneeType { get; set; } = "";
    public string CarrierCode { get; set; } = "";
    public string InbondCode { get; set; } = "";
    public string ForeignTradeZone { get; set; } = "";
    public string USPPIEIN { get; set; } = "";
    public bool RoutedExportTransaction { get; set; } = false;
    public string DestinationControlStatement { get; set; } = "";

    // USMCA certification
    public DateTime? UsmcaBlanketStart { get; set; }
    public DateTime? UsmcaBlanketEnd { get; set; }
    public string UsmcaCertifierRole { get; set; } = "Exporter";
    public string UsmcaOriginCriterion { get; set; } = "";
    public string CertifierName { get; set; } = "";
    public string CertifierTitle { get; set; } = "";
    public DateTime CertifierDate { get; set; } = DateTime.Today;

    // AES authorization letter
    public string AesAuthorizationType { get; set; } = "Written Authorization";
    public string AesAuthorizationPrincipalRole { get; set; } = "USPPI";
    public DateTime AesAuthorizationEffectiveDate { get; set; } = DateTime.Today;
    /// <summary>
    /// Optional, unlike the non-nullable effective date; null means no expiration was entered.
    /// </summary>
    public DateTime? AesAuthorizationExpirationDate { get; set; }
    public string AesAuthorizationSignerName { get; set; } = "";
    public string AesAuthorizationSignerTitle { get; set; } = "";
    public DateTime AesAuthorizationSignedDate { get; set; } = DateTime.Today;
    public string AesAuthorizationScopeNotes { get; set; } = "";

    // Verified Gross Mass / VGM
    public List<VgmContainer> VgmContainers { get; set; } = new();
    public string VgmAuthorizedPerson { get; set; } = "";
    public string VgmAuthorizedTitle { get; set; } = "";
    public DateTime VgmSignedDate { get; set; } = DateTime.Today;
    public string VgmNotes { get; set; } = "";

    // FTA certification packet
    public string FtaAgreementName { get; set; } = "";
    public DateTime? FtaBlanketStart { get; set; }
    public DateTime? FtaBlanketEnd { get; set; }
    public string FtaCertifierRole { get; set; } = "Exporter";
    public string FtaCertifierName { get; set; } = "";
    public string FtaCertifierTitle { get; set; } = "";
    public DateTime FtaCertifierDate { get; set; } = DateTime.Today;
    public string FtaCertificationNotes { get; set; } = "";

    public List<ShipmentItem> Items { get; set; } = new();
    public List<Charge> Charges { get; set; } = new();
    /// <summary>
    /// Plain string keys. CreateCustomerBase does not copy them, so customer-based copies start
    /// with none selected.
    /// </summary>
    public List<string> SelectedDocumentKeys { get; set; } = new();

    /// <summary>
    /// Adds up each item's LineTotal, which is already rounded to cents. For example, 3 × 1.333 =
    /// 3.999 gives 4.00, and 2 × 0.50 gives 1.00, so the total is 5.00. An empty list gives 0.
    /// </summary>
    public decimal MerchandiseTotal => Items.Sum(i => i.LineTotal);
    /// <summary>
    /// Charge amounts are summed as entered, with no rounding.
    /// </summary>
    public decimal ChargesTotal => Charges.Sum(c => c.Amount);
    /// <summary>
    /// For example, merchandise of 5.00 plus charges of 12.50 gives 17.50.
    /// </summary>
    public decimal InvoiceTotal => MerchandiseTotal + ChargesTotal;
    /// <summary>
    /// When ShipmentNumber is blank, shows "Shipment " followed by DocumentDate in the current
    /// culture's short date format.
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(ShipmentNumber) ? $"Shipment {DocumentDate:d}" : ShipmentNumber;

    /// <summary>
    /// Full duplicate of every public read-write property, including items, charges, parties, VGM
    /// containers and selected document keys. Only identity, number, timestamps and DocumentDate
    /// are then reset.
    /// </summary>
    public Shipment CloneAsNew()
    {
        var copy = DeepClone(this);
        copy.Id = Guid.NewGuid();
        // The number is precise only to the minute, so copies made within the same minute get
        // identical numbers.
        copy.ShipmentNumber = $"SHP-{DateTime.Now:yyyyMMdd-HHmm}";
        // Chained assignment gives CreatedAt exactly the same value as ModifiedAt.
        copy.CreatedAt = copy.ModifiedAt = DateTime.Now;
        // Only DocumentDate is reset. ExportDate and the certifier, authorization and VGM dates
        // keep the source's values.
        copy.DocumentDate = DateTime.Today;
        return copy;
    }

    /// <summary>
    /// Adds a deep JSON copy of the item list to the customer base, so editing the copied items
    /// leaves the source's items unchanged. Charges are not copied.
    /// </summary>
    public Shipment CloneCustomerAndItemsAsNew()
    {
        var copy = CreateCustomerBase();
        copy.Items = DeepClone(Items);
        return copy;
    }

    /// <summary>
    /// Same base with an empty item list.
    /// </summary>
    public Shipment CloneCustomerOnlyAsNew() => CreateCustomerBase();

    /// <summary>
    /// Builds a new shipment whose Id and timestamps come from the initializers. It copies
    /// currency, units, terms, Incoterm, reason for export, customer account and five party roles.
    /// ForwardingAgent and the transport, AES, certification and VGM fields keep their defaults.
    /// </summary>
    private Shipment CreateCustomerBase()
    {
        return new Shipment
        {
            ShipmentNumber = $"SHP-{DateTime.Now:yyyyMMdd-HHmm}",
            DocumentDate = DateTime.Today,
            Currency = Currency,
            WeightUnit = WeightUnit,
            MeasurementUnit = MeasurementUnit,
            Terms = Terms,
            Incoterm = Incoterm,
            ReasonForExport = ReasonForExport,
            CustomerAccount = CustomerAccount,
            Exporter = Exporter.Clone(),
            Consignee = Consignee.Clone(),
            IntermediateConsignee = IntermediateConsignee.Clone(),
            Producer = Producer.Clone(),
            Importer = Importer.Clone()
        };
    }

    /// <summary>
    /// Round-trips through JSON so the copy shares no references with the source. Only public
    /// read-write properties are restored. Computed values such as InvoiceTotal are written but
    /// recalculated after reading.
    /// </summary>
    private static T DeepClone<T>(T value) where T : class
    {
        var json = JsonSerializer.Serialize(value);
        // Deserialize returns null only when the JSON text is "null"; that case is turned into an
        // exception.
        return JsonSerializer.Deserialize<T>(json) ?? throw new InvalidOperationException("Unable to duplicate shipment data.");
    }
}
