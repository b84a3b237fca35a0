/*
 * Tests drive real WinForms forms against a scratch data folder and check what JsonStore holds
 * afterwards or what the controls show. Most tests start from TestData.FreshDataFolder so earlier
 * saves cannot leak in. Controls are found by walking the control tree with All rather than by
 * field access. Json compares shipments without their modification time.
 */
using System.Text.Json;
using ShippingDocumentsPro.Forms;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class EditorTests
{
    /// <summary>
    /// Yields every descendant depth-first, each parent before its children; the root itself is not
    /// included.
    /// </summary>
    private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    private static string Json(Shipment shipment)
    {
        // A serialize round trip makes a copy, so clearing ModifiedAt never touches the caller's
        // shipment.
        var copy = JsonSerializer.Deserialize<Shipment>(JsonSerializer.Serialize(shipment))!;
        // Cleared so two shipments compare equal when only their modification time differs.
        copy.ModifiedAt = default;
        return JsonSerializer.Serialize(copy);
    }

    [Fact]
    public void MainWindowListsSavedShipmentsNewestFirst()
    {
        TestData.FreshDataFolder();
        JsonStore.SaveShipment(new Shipment { ShipmentNumber = "FIRST" });
        // Keeps the two saves apart in time so the newest-first order has one right answer.
        Thread.Sleep(20);
        JsonStore.SaveShipment(new Shipment { ShipmentNumber = "SECOND", Consignee = new Party { CompanyName = "Buyer Ltd" } });

        using var form = new MainForm();
        var list = All(form).OfType<ListView>().Single();

        Assert.Equal(new[] { "SECOND", "FIRST" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        // Column 1 of the list shows the consignee's company name.
        Assert.Equal("Buyer Ltd", list.Items[0].SubItems[1].Text);
    }

    [Fact]
    public void EditorSavesTheShipmentAsItWasOnClose()
    {
        TestData.FreshDataFolder();
        var sample = TestDataFactory.CreateCompleteSample();
        var expected = Json(sample);

        // The editor is opened on the VGM page and closed without edits; the stored shipment must
        // match the sample exactly.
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

        // AutoSave reads a shipment with a blank number but never writes it, so nothing is stored.
        Assert.Empty(JsonStore.LoadShipments());
    }

    [Fact]
    public void DuplicateFormReportsTheOneChosenMode()
    {
        using var form = new DuplicateShipmentForm("S-1");
        var radios = All(form).OfType<RadioButton>().ToList();

        // Radio index 1 maps to CustomerAndItems and index 2 to CustomerOnly; the final check
        // proves only one stays checked.
        radios[1].Checked = true;
        Assert.Equal(DuplicateShipmentMode.CustomerAndItems, form.SelectedMode);
        radios[2].Checked = true;
        Assert.Equal(DuplicateShipmentMode.CustomerOnly, form.SelectedMode);
        Assert.Single(radios, r => r.Checked);
    }

    [Fact]
    public void TypingASavedCodeOrCompanyFillsTheRowAndTheParty()
    {
        TestData.FreshDataFolder();
        var data = new MasterData();
        data.Products.Add(new Product { ProductCode = "P-1", Description = "Saved pump", HSCode = "8413.91", UnitPrice = 12.5m });
        data.Parties.Add(new Party { CompanyName = "Saved Buyer", City = "Lyon" });
        JsonStore.SaveMasterData(data);

        using (var editor = new ShipmentEditorForm(new Shipment { ShipmentNumber = "S-1" }))
        {
            editor.Show();
            var grid = All(editor).OfType<DataGridView>().First(g => g.Columns.Contains("ProductCode"));
            grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells["ProductCode"];
            grid.BeginEdit(true);
            // Lowercase "p-1" still matches "P-1" because the product lookup ignores case.
            grid.EditingControl.Text = "p-1";
            grid.EndEdit();
            // Pumps messages so the BeginInvoke-posted TryFillSavedProduct runs; the blank
            // quantity then becomes 1.
            Application.DoEvents();
            // The last party editor's first TextBox is taken as the consignee company box, which
            // the City assertion relies on.
            var company = All(editor).OfType<PartyEditorControl>().Last().Controls.Cast<Control>().SelectMany(All).OfType<TextBox>().First();
            company.Text = "saved buyer";
            company.Focus();
            SendKeys.SendWait("{ENTER}");
            Application.DoEvents();
            editor.Close();
        }

        var saved = Assert.Single(JsonStore.LoadShipments());
        var item = Assert.Single(saved.Items);
        Assert.Equal(("P-1", "Saved pump", 12.5m, 1m), (item.ProductCode, item.Description, item.UnitPrice, item.Quantity));
        Assert.Equal("Lyon", saved.Consignee.City);
    }

    [Fact]
    public void HelpShowsEveryCardWholeAndAboutShowsTheEvaluationState()
    {
        TestData.FreshDataFolder();
        // Uses one output so the About text is expected to show four uses remaining.
        RegistrationStore.TryUseOutput(out _);

        using var help = new HowThisWorksForm();
        help.Show();
        using var about = new AboutForm();

        // Every help label must be tall enough for its wrapped text at its current width.
        Assert.All(All(All(help).OfType<FlowLayoutPanel>().Single()).OfType<Label>(),
            l => Assert.True(l.GetPreferredSize(new Size(l.Width, 0)).Height <= l.Height, l.Text));
        Assert.Contains(All(about).OfType<Label>(), l => l.Text.Contains("Evaluation — 4 print/PDF uses remaining"));
    }
}
