/*
 * Name, address, contact and tax-ID record used for each of the six party roles a Shipment holds.
 */
namespace ShippingDocumentsPro.Models;

public class Party
{
    public string CompanyName { get; set; } = "";
    public string Address1 { get; set; } = "";
    public string Address2 { get; set; } = "";
    public string City { get; set; } = "";
    public string StateProvince { get; set; } = "";
    public string PostalCode { get; set; } = "";
    public string Country { get; set; } = "";
    public string ContactName { get; set; } = "";
    public string Phone { get; set; } = "";
    public string Email { get; set; } = "";
    public string TaxId { get; set; } = "";

    /// <summary>
    /// Falls back to ContactName when CompanyName is empty or whitespace, so a person-only party
    /// still shows a name.
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(CompanyName) ? ContactName : CompanyName;

    /// <summary>
    /// Shallow copy, which still gives an independent copy because every field is an immutable
    /// string.
    /// </summary>
    public Party Clone() => (Party)MemberwiseClone();
}
