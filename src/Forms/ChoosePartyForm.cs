/*
 * Shows a modal picker over the caller's saved parties, filtered live as the user types. The
 * constructor builds the docked layout and calls RefreshList once, so the full list shows first.
 * Each text change rebuilds the ListBox from the untouched source list. Each match is wrapped in a
 * PartyItem, so the list shows a readable line but keeps the Party. Double-click or "Use Selected"
 * goes through AcceptSelection, which stores the party and returns DialogResult.OK. Cancel closes
 * without setting either.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public class ChoosePartyForm : Form
{
    private readonly ListBox list = new();
    private readonly TextBox search = new();
    /// <summary>
    /// Kept by reference and only read. Filtering builds list items and never changes this
    /// collection.
    /// </summary>
    private readonly List<Party> all;
    /// <summary>
    /// Stays null unless AcceptSelection succeeds. Callers should read it only after ShowDialog
    /// returns OK.
    /// </summary>
    public Party? SelectedParty { get; private set; }

    public ChoosePartyForm(List<Party> parties)
    {
        all = parties;
        Text = "Choose Saved Customer / Party";
        Width = 760;
        Height = 560;
        MinimumSize = new Size(620, 460);
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.FromArgb(248, 251, 255);

        var header = new Panel { Dock = DockStyle.Top, Height = 98, BackColor = Color.White, Padding = new Padding(24, 18, 24, 12) };
        // The border is drawn at Width-1 and Height-1 so its right and bottom edges fall inside
        // the panel. The 6-pixel bar marks the left edge.
        header.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, header.Width - 1, header.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, header.Height);
        };
        header.Controls.Add(new Label { Text = "Choose Saved Customer / Party", Dock = DockStyle.Top, Height = 34, Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) });
        header.Controls.Add(new Label { Text = "Search your saved parties and choose the one to load into this shipment.", Dock = DockStyle.Bottom, Height = 26, Font = new Font("Segoe UI", 9.5F), ForeColor = Color.FromArgb(84, 100, 116) });

        var top = new Panel { Dock = DockStyle.Top, Height = 66, BackColor = Color.White, Padding = new Padding(24, 14, 24, 10) };
        search.Dock = DockStyle.Fill;
        search.Font = new Font("Segoe UI", 10.25F);
        search.PlaceholderText = "Search company, contact, city, or country";
        search.TextChanged += (_, _) => RefreshList();
        top.Controls.Add(search);

        var host = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(24, 10, 24, 12) };
        list.Dock = DockStyle.Fill;
        list.Font = new Font("Segoe UI", 10F);
        list.BorderStyle = BorderStyle.FixedSingle;
        list.DoubleClick += (_, _) => AcceptSelection();
        host.Controls.Add(list);

        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 68, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(18, 14, 18, 10), BackColor = Color.White };
        var cancel = Ui.Button("Cancel", (_, _) => Close(), 96);
        Ui.StyleActionButton(cancel);
        var ok = Ui.Button("Use Selected", (_, _) => AcceptSelection(), 120);
        Ui.StyleActionButton(ok, primary: true);
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);

        // Docking runs from the last-added control back to the first. The header takes the top
        // edge, the search panel goes below it, the buttons take the bottom, and the Fill host,
        // added first, takes the rest.
        Controls.Add(host);
        Controls.Add(buttons);
        Controls.Add(top);
        Controls.Add(header);
        RefreshList();
    }

    private void RefreshList()
    {
        // Trimming makes an all-space query count as empty, so the full list shows.
        var q = search.Text.Trim();
        list.Items.Clear();
        // The match is a case-insensitive substring test on any of four fields. For example, "lon"
        // matches a DisplayName "London Freight" or a City "London". Each field is read directly
        // with Contains, so each must be non-null.
        foreach (var p in all.Where(p => string.IsNullOrWhiteSpace(q) ||
                                         p.DisplayName.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.City.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.Country.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.ContactName.Contains(q, StringComparison.OrdinalIgnoreCase)))
            list.Items.Add(new PartyItem(p));
        // Preselecting the first match lets the OK button use the top result without a click. When
        // nothing matches, nothing is selected and AcceptSelection shows its prompt.
        if (list.Items.Count > 0) list.SelectedIndex = 0;
    }
    private sealed class PartyItem
    {
        public Party Party { get; }

        public PartyItem(Party party)
        {
            Party = party;
        }

        public override string ToString()
        {
            // Blank parts are dropped before joining. City "Austin", an empty state and Country
            // "US" give "Austin, US". If all three are blank, only DisplayName is shown.
            var place = string.Join(", ", new[] { Party.City, Party.StateProvince, Party.Country }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.IsNullOrWhiteSpace(place) ? Party.DisplayName : $"{Party.DisplayName}   —   {place}";
        }
    }

    private void AcceptSelection()
    {
        // This catches both an empty list and no selection.
        if (list.SelectedItem is not PartyItem item)
        {
            MessageBox.Show("Select a saved party first.", "Shipping Documents Pro", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        SelectedParty = item.Party;
        // This is the value ShowDialog returns to the caller, and it is what distinguishes a real
        // choice from Cancel or closing the window.
        DialogResult = DialogResult.OK;
        Close();
    }
}
