/*
 * Tests Shipment totals and clone modes, then the JSON store and CSV item import. Store tests
 * first point the data folder at a new temporary folder, so saves, loads and deletes see only the
 * files the test wrote.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class ShipmentAndStoreTests
{
    [Fact]
    public void TotalsRoundEachLineAndSubtractNegativeCharges()
    {
        var shipment = new Shipment();
        // Line totals are 3 × 0.335 = 1.005 and 1 × 0.015 = 0.015. The expected 1.02 equals each
        // rounded to cents (1.00 + 0.02).
        shipment.Items.Add(new ShipmentItem { Quantity = 3, UnitPrice = 0.335m });
        shipment.Items.Add(new ShipmentItem { Quantity = 1, UnitPrice = 0.015m });
        shipment.Charges.Add(new Charge { Amount = 10m });
        shipment.Charges.Add(new Charge { Amount = -2.5m });

        Assert.Equal(1.02m, shipment.MerchandiseTotal);
        // Charges add with their sign, 10 + (-2.5) = 7.5, and the invoice total is 1.02 + 7.5 =
        // 8.52.
        Assert.Equal(7.5m, shipment.ChargesTotal);
        Assert.Equal(8.52m, shipment.InvoiceTotal);
    }

    [Fact]
    public void CloneModesCopyResetAndStayIndependent()
    {
        var original = TestDataFactory.CreateCompleteSample();
        original.ShipmentNumber = "ORIGINAL";

        // A full clone gets a new Id and an SHP- number. It keeps the ITN, charges, VGM
        // containers, selected documents and forwarding agent.
        var entire = original.CloneAsNew();
        Assert.NotEqual(original.Id, entire.Id);
        Assert.StartsWith("SHP-", entire.ShipmentNumber);
        Assert.Equal(original.ITN, entire.ITN);
        Assert.Equal(original.Charges.Count, entire.Charges.Count);
        Assert.Equal(original.VgmContainers.Count, entire.VgmContainers.Count);
        Assert.Equal(original.SelectedDocumentKeys, entire.SelectedDocumentKeys);
        Assert.Equal(original.ForwardingAgent.CompanyName, entire.ForwardingAgent.CompanyName);

        // This mode keeps items and parties but clears charges, ITN and forwarding agent. Edits to
        // its item and consignee must not reach the original, so they are separate copies.
        var customerAndItems = original.CloneCustomerAndItemsAsNew();
        Assert.Equal(original.Items.Count, customerAndItems.Items.Count);
        Assert.Empty(customerAndItems.Charges);
        Assert.Equal("", customerAndItems.ITN);
        Assert.Equal("", customerAndItems.ForwardingAgent.CompanyName);
        Assert.Equal(original.Consignee.CompanyName, customerAndItems.Consignee.CompanyName);
        customerAndItems.Items[0].Description = "changed";
        customerAndItems.Consignee.CompanyName = "changed";
        Assert.NotEqual("changed", original.Items[0].Description);
        Assert.NotEqual("changed", original.Consignee.CompanyName);

        // Customer-only drops the items yet keeps the parties and terms.
        var customerOnly = original.CloneCustomerOnlyAsNew();
        Assert.Empty(customerOnly.Items);
        Assert.Equal(original.Exporter.CompanyName, customerOnly.Exporter.CompanyName);
        Assert.Equal(original.Terms, customerOnly.Terms);
    }

    [Fact]
    public void JsonStoreListsNewestFirstSkipsBadFilesAndDeletes()
    {
        TestData.FreshDataFolder();
        var older = new Shipment { ShipmentNumber = "OLDER" };
        JsonStore.SaveShipment(older);
        // The pause gives the two saves distinguishable times, so the newest-first order is
        // deterministic.
        Thread.Sleep(20);
        var newer = new Shipment { ShipmentNumber = "NEWER" };
        newer.Items.Add(new ShipmentItem { Description = "Widget", Quantity = 2, UnitPrice = 1.5m });
        JsonStore.SaveShipment(newer);
        // A file that is not valid JSON must be skipped rather than fail the whole load.
        File.WriteAllText(Path.Combine(AppPaths.ShipmentsFolder, "broken.json"), "{ not json");

        var listed = JsonStore.LoadShipments();
        Assert.Equal(new[] { "NEWER", "OLDER" }, listed.Select(s => s.ShipmentNumber));
        // The loaded total comes from the saved item: 2 × 1.5 = 3.
        Assert.Equal(3m, listed[0].InvoiceTotal);

        JsonStore.DeleteShipment(older);
        Assert.Equal("NEWER", Assert.Single(JsonStore.LoadShipments()).ShipmentNumber);
    }

    [Fact]
    public void MasterDataRoundTrips()
    {
        TestData.FreshDataFolder();
        // With no master data file, the load returns empty lists rather than null.
        Assert.Empty(JsonStore.LoadMasterData().Parties);
        var data = new MasterData();
        data.Parties.Add(new Party { CompanyName = "Acme", City = "Lyon" });
        data.Products.Add(new Product { ProductCode = "P-1", UnitPrice = 9.99m });
        data.Settings.DefaultCurrency = "EUR";
        JsonStore.SaveMasterData(data);

        var loaded = JsonStore.LoadMasterData();
        Assert.Equal("Lyon", Assert.Single(loaded.Parties).City);
        Assert.Equal(9.99m, Assert.Single(loaded.Products).UnitPrice);
        Assert.Equal("EUR", loaded.Settings.DefaultCurrency);
    }

    [Fact]
    public void CsvImportReadsQuotedFieldsByHeaderName()
    {
        var file = Path.GetTempFileName();
        // Columns are matched by header name, not position. Row one has a quoted description
        // containing a comma and doubled quotes, plus a non-numeric price. The blank line is
        // skipped, and the last row is short with a non-numeric quantity.
        File.WriteAllText(file,
            "Description,Quantity,ProductCode,UnitPrice\r\n" +
            "\"Bolt, steel \"\"M8\"\"\",5,B-8,abc\r\n" +
            "\r\n" +
            "Nut,x,N-1\r\n");

        var items = CsvUtil.ImportItems(file);

        Assert.Equal(2, items.Count);
        Assert.Equal("Bolt, steel \"M8\"", items[0].Description);
        Assert.Equal("B-8", items[0].ProductCode);
        Assert.Equal(5m, items[0].Quantity);
        // Unparseable or absent numbers become 0. With no Unit column, the unit defaults to EA.
        Assert.Equal(0m, items[0].UnitPrice);
        Assert.Equal("EA", items[0].Unit);
        Assert.Equal(0m, items[1].Quantity);
        Assert.Equal(0m, items[1].UnitPrice);
    }

    [Fact]
    public void CsvTemplateImportsBack()
    {
        var file = Path.GetTempFileName();
        // The template holds one example row that must import back with its values intact.
        CsvUtil.WriteItemsTemplate(file);

        var item = Assert.Single(CsvUtil.ImportItems(file));

        Assert.Equal("ABC-100", item.ProductCode);
        Assert.Equal(10m, item.Quantity);
        Assert.Equal(25m, item.UnitPrice);
        Assert.Equal(1, item.PackageCount);
        Assert.Equal("A", item.OriginCriterion);
    }
}
