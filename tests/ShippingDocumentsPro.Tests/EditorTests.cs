using System.Text.Json;
using ShippingDocumentsPro.Forms;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class EditorTests
{
    private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    private static string Json(Shipment shipment)
    {
        var copy = JsonSerializer.Deserialize<Shipment>(JsonSerializer.Serialize(shipment))!;
        copy.ModifiedAt = default;
        return JsonSerializer.Serialize(copy);
    }

    [Fact]
    public void MainWindowListsSavedShipmentsNewestFirst()
    {
        TestData.FreshDataFolder();
        JsonStore.SaveShipment(new Shipment { ShipmentNumber = "FIRST" });
        Thread.Sleep(20);
        JsonStore.SaveShipment(new Shipment { ShipmentNumber = "SECOND", Consignee = new Party { CompanyName = "Buyer Ltd" } });

        using var form = new MainForm();
        var list = All(form).OfType<ListView>().Single();

        Assert.Equal(new[] { "SECOND", "FIRST" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        Assert.Equal("Buyer Ltd", list.Items[0].SubItems[1].Text);
    }

    [Fact]
    public void EditorSavesTheShipmentAsItWasOnClose()
    {
        TestData.FreshDataFolder();
        var sample = TestDataFactory.CreateCompleteSample();
        var expected = Json(sample);

        using (var editor = new ShipmentEditorForm(sample, "vgm-declaration"))
        {
            editor.Show();
            editor.Close();
        }

        Assert.Equal(expected, Json(Assert.Single(JsonStore.LoadShipments())));
    }

    [Fact]
    public void EditorDoesNotSaveAShipmentWithoutANumber()
    {
        TestData.FreshDataFolder();
        using (var editor = new ShipmentEditorForm(new Shipment()))
        {
            editor.Show();
            editor.Close();
        }

        Assert.Empty(JsonStore.LoadShipments());
    }
}
