/*
 * Catalog entry with code, description, tariff code, origin, unit price, unit and gross and net
 * weights; Unit defaults to "EA".
 */
namespace ShippingDocumentsPro.Models;

public class Product
{
    public string ProductCode { get; set; } = "";
    public string Description { get; set; } = "";
    public string HSCode { get; set; } = "";
    public string CountryOfOrigin { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public string Unit { get; set; } = "EA";
    public decimal GrossWeight { get; set; }
    public decimal NetWeight { get; set; }
}
