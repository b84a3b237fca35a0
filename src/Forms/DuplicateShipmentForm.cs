/*
 * Asks how much of an existing shipment to copy into a new one and exposes the answer as a
 * DuplicateShipmentMode. Three radio buttons each sit in their own card, built by AddChoice, which
 * also keeps them mutually exclusive. SelectedMode is worked out from the radios whenever it is
 * read. Only the "Create Shipment" button sets DialogResult.OK.
 */
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public sealed class DuplicateShipmentForm : Form
{
    /// <summary>
    /// Starting checked gives SelectedMode a defined answer even if the user clicks nothing.
    /// </summary>
    private readonly RadioButton entire = new() { Text = "Duplicate entire shipment", AutoSize = true, Checked = true };
    private readonly RadioButton customerItems = new() { Text = "Copy customer and items only", AutoSize = true };
    private readonly RadioButton customerOnly = new() { Text = "Create new shipment from this customer", AutoSize = true };

    /// <summary>
    /// Checked in priority order: entire, then customerItems, and CustomerOnly whenever neither of
    /// the first two is checked.
    /// </summary>
    public DuplicateShipmentMode SelectedMode => entire.Checked ? DuplicateShipmentMode.EntireShipment : customerItems.Checked ? DuplicateShipmentMode.CustomerAndItems : DuplicateShipmentMode.CustomerOnly;

    public DuplicateShipmentForm(string shipmentName)
    {
        Text = "Duplicate Shipment";
        Width = 620;
        Height = 410;
        MinimumSize = new Size(620, 410);
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.White;

        var header = new Panel { Dock = DockStyle.Top, Height = 92, Padding = new Padding(24, 18, 24, 12), BackColor = Color.FromArgb(248, 251, 255) };
        header.Controls.Add(new Label { Text = "Create a repeat shipment", Dock = DockStyle.Top, Height = 34, Font = new Font("Segoe UI Semibold", 18, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) });
        // The shipment name is inserted as given into the subtitle.
        header.Controls.Add(new Label { Text = $"Choose what to carry forward from {shipmentName}.", Dock = DockStyle.Bottom, Height = 28, ForeColor = Color.FromArgb(84, 100, 116) });

        var host = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(30, 24, 30, 10), BackColor = Color.White };
        AddChoice(host, entire, "Copies shipment details, parties, items, charges, transportation details, and selected documents.");
        AddChoice(host, customerItems, "Copies the exporter, customer, common terms, and product lines. Shipment-specific numbers and transportation details start blank.");
        AddChoice(host, customerOnly, "Copies the exporter and customer only so you can build a completely new shipment for the same customer.");

        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 70, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(20, 14, 20, 10), BackColor = Color.White };
        var cancel = Ui.Button("Cancel", (_, _) => Close(), 100);
        Ui.StyleActionButton(cancel);
        // Cancel and the window's close box leave the result as Cancel, so the caller duplicates
        // only on OK.
        var ok = Ui.Button("Create Shipment", (_, _) => { DialogResult = DialogResult.OK; Close(); }, 144);
        Ui.StyleActionButton(ok, primary: true);
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);
        // The Fill host is added first, so the later docked panels claim the top and bottom edges
        // and the cards get the middle.
        Controls.Add(host);
        Controls.Add(buttons);
        Controls.Add(header);
    }

    /// <summary>
    /// Each radio sits in its own card panel, so WinForms does not group them automatically; checking
    /// one unchecks the radios in the other cards, so they act as one group.
    /// </summary>
    private static void AddChoice(FlowLayoutPanel host, RadioButton radio, string description)
    {
        // A 540-pixel card fits the form's 620-pixel minimum width after the host's 30-pixel left
        // and right padding.
        var card = new Panel { Width = 540, Height = 74, Margin = new Padding(0, 0, 0, 12), BackColor = Color.FromArgb(249, 252, 255) };
        radio.Location = new Point(14, 10);
        radio.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
        var label = new Label { Text = description, Location = new Point(34, 34), Width = 490, Height = 34, ForeColor = Color.FromArgb(84, 100, 116) };
        // The handler scans every card in the host for RadioButtons other than this one and clears
        // them. Clearing fires their CheckedChanged with Checked false, so the handler does
        // nothing further and does not recurse.
        radio.CheckedChanged += (_, _) => { if (radio.Checked) foreach (var other in host.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<RadioButton>()).Where(r => r != radio)) other.Checked = false; };
        card.Controls.Add(radio);
        card.Controls.Add(label);
        host.Controls.Add(card);
    }
}
