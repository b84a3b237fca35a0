/*
 * ShipmentItem is one invoice line with product, tariff, quantity, price, weight, packing and FTA
 * details. VgmContainer is one entry in a shipment's verified gross mass list.
 */
namespace ShippingDocumentsPro.Models;

public class ShipmentItem
{
    public string ProductCode { get; set; } = "";
    public string Description { get; set; } = "";
    public string HSCode { get; set; } = "";
    public string ScheduleB { get; set; } = "";
    public string CountryOfOrigin { get; set; } = "";
    public decimal Quantity { get; set; }
    public string Unit { get; set; } = "EA";
    public decimal UnitPrice { get; set; }
    public decimal GrossWeight { get; set; }
    public decimal NetWeight { get; set; }
    public int PackageCount { get; set; }
    public string PackageType { get; set; } = "Carton";
    public string MarksNumbers { get; set; } = "";
    public bool FtaQualified { get; set; } = false;
    public string OriginCriterion { get; set; } = "";

    /// <summary>
    /// Rounds to two places with Math.Round's default to-even rule. For example, 2 × 1.0025 = 2.005
    /// rounds to 2.00, not 2.01.
    /// </summary>
    public decimal LineTotal => Math.Round(Quantity * UnitPrice, 2);
}

public class VgmContainer
{
    public string ContainerNumber { get; set; } = "";
    public string SealNumber { get; set; } = "";
    public string WeightUnit { get; set; } = "KG";
    public decimal VerifiedGrossMass { get; set; }
    public decimal TareMass { get; set; }
    public string VerificationMethod { get; set; } = "Method 1";
    public string Notes { get; set; } = "";
}
