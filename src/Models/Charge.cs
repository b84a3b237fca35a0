/*
 * A described amount; Shipment.ChargesTotal sums Amount into the invoice total.
 */
namespace ShippingDocumentsPro.Models;

public class Charge
{
    public string Description { get; set; } = "";
    public decimal Amount { get; set; }
}
