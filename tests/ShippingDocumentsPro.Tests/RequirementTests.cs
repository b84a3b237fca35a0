/*
 * Tests DocumentRequirements.MissingFields, which returns labels for what a shipment lacks for one
 * document key. An empty Shipment and the complete sample are checked against every catalog
 * document. Then the sample is edited to see which labels the role text and blanket dates bring
 * in.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class RequirementTests
{
    [Fact]
    public void EmptyShipmentMissesFieldsAndTheSampleIsReady()
    {
        var empty = new Shipment();
        var sample = TestDataFactory.CreateCompleteSample();
        foreach (var doc in DocumentCatalog.All)
        {
            Assert.NotEmpty(DocumentRequirements.MissingFields(empty, doc.Key));
            Assert.Empty(DocumentRequirements.MissingFields(sample, doc.Key));
        }
        Assert.Contains("Invoice number", DocumentRequirements.MissingFields(empty, "commercial-invoice"));
        Assert.Contains("At least one packed container", DocumentRequirements.MissingFields(empty, "vgm-declaration"));
        // An unknown document key yields an empty list rather than an error.
        Assert.Empty(DocumentRequirements.MissingFields(empty, "no-such-document"));
    }

    [Fact]
    public void CertifierAndPrincipalFollowTheRoleText()
    {
        var shipment = TestDataFactory.CreateCompleteSample();
        // With the importer blank, any role that draws on the importer leaves the certifier
        // unresolved.
        shipment.Importer = new Party();

        // Producer alone needs no importer details, but a role naming the importer does.
        // Lower-case importer also counts.
        shipment.UsmcaCertifierRole = "Producer";
        Assert.DoesNotContain("Certifier name/address", DocumentRequirements.MissingFields(shipment, "usmca-certification"));
        shipment.UsmcaCertifierRole = "Producer and Importer";
        Assert.Contains("Certifier name/address", DocumentRequirements.MissingFields(shipment, "usmca-certification"));
        shipment.FtaCertifierRole = "importer";
        Assert.Contains("Certifier name/address", DocumentRequirements.MissingFields(shipment, "fta-certification"));
        shipment.AesAuthorizationPrincipalRole = "USPPI";
        Assert.Empty(DocumentRequirements.MissingFields(shipment, "aes-authorization"));
        // With FPPI as principal, the principal party is reported missing in this sample; with
        // USPPI nothing further is needed.
        shipment.AesAuthorizationPrincipalRole = "FPPI";
        Assert.Contains("Principal party name/address", DocumentRequirements.MissingFields(shipment, "aes-authorization"));
    }

    [Fact]
    public void FtaBlanketPeriodIsChecked()
    {
        var shipment = TestDataFactory.CreateCompleteSample();
        var start = new DateTime(2026, 1, 1);
        // Each call overwrites both dates on the shared sample before checking fta-certification.
        List<string> Missing(DateTime? from, DateTime? to)
        {
            shipment.FtaBlanketStart = from;
            shipment.FtaBlanketEnd = to;
            return DocumentRequirements.MissingFields(shipment, "fta-certification");
        }

        Assert.Empty(Missing(null, null));
        Assert.Empty(Missing(start, start.AddDays(365)));
        Assert.Equal(new[] { "Both blanket-period dates or neither" }, Missing(start, null));
        Assert.Equal(new[] { "Valid blanket period dates" }, Missing(start, start.AddDays(-1)));
        // 365 days passes and 366 fails, so the limit is inclusive. An end before the start and a
        // single date each give their own label.
        Assert.Equal(new[] { "Blanket period no longer than 365 days" }, Missing(start, start.AddDays(366)));
    }
}
