/*
 * Plain data holders: MasterData groups reusable parties and products with one AppSettings record
 * of company, currency, weight-unit, output-folder and default-exporter values.
 */
namespace ShippingDocumentsPro.Models;

public class AppSettings
{
    public string CompanyName { get; set; } = "";
    public string LogoPath { get; set; } = "";
    public string DefaultCurrency { get; set; } = "USD";
    public string DefaultWeightUnit { get; set; } = "LB";
    public string DefaultOutputFolder { get; set; } = "";
    /// <summary>
    /// Starts as an empty Party rather than null, so members can be read without a null check.
    /// </summary>
    public Party DefaultExporter { get; set; } = new();
}

public class MasterData
{
    public List<Party> Parties { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public AppSettings Settings { get; set; } = new();
}
