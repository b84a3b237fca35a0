/*
 * Provides a card for editing one party's address, contact and tax details in eleven text boxes.
 * SetParty copies a Party into the boxes and GetParty builds a new Party from them, so a host
 * reads and writes through those two methods. Saved parties are reloaded from JsonStore master
 * data on each use: at construction for autocomplete, on Load Saved for the chooser dialog, and on
 * Company validation or Enter for an exact-match fill. Save Party appends the current fields to
 * the saved list.
 */
using System.Drawing.Drawing2D;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public class PartyEditorControl : UserControl
{
    /// <summary>
    /// Every box is created 250 wide, but FieldCell docks it to fill its cell, so the cell width
    /// decides the visible width.
    /// </summary>
    private readonly TextBox company = Ui.TextBox("", 250);
    private readonly TextBox address1 = Ui.TextBox("", 250);
    private readonly TextBox address2 = Ui.TextBox("", 250);
    private readonly TextBox city = Ui.TextBox("", 250);
    private readonly TextBox state = Ui.TextBox("", 250);
    private readonly TextBox postal = Ui.TextBox("", 250);
    private readonly TextBox country = Ui.TextBox("", 250);
    private readonly TextBox contact = Ui.TextBox("", 250);
    private readonly TextBox phone = Ui.TextBox("", 250);
    private readonly TextBox email = Ui.TextBox("", 250);
    private readonly TextBox tax = Ui.TextBox("", 250);

    public PartyEditorControl(string title)
    {
        Dock = DockStyle.Fill;
        BackColor = Color.Transparent;
        Padding = new Padding(0);

        var card = new Panel { Dock = DockStyle.Fill, Padding = new Padding(20, 18, 20, 18), BackColor = Color.White };
        // Paints a border and a 6-pixel accent strip down the left edge. The card's left padding
        // of 20 keeps the content clear of the strip.
        card.Paint += (_, e) =>
        {
            using var border = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(border, 0, 0, card.Width - 1, card.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height);
        };

        var heading = new Label { Text = title, Dock = DockStyle.Top, Height = 34, Font = new Font("Segoe UI Semibold", 15f, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        var subheading = new Label { Text = "Use a saved party or enter the mailing, contact, and tax details directly below.", Dock = DockStyle.Top, Height = 26, Font = new Font("Segoe UI", 9.5f), ForeColor = Color.FromArgb(84, 100, 116), Margin = new Padding(0, 0, 0, 8) };

        var actions = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 44, FlowDirection = FlowDirection.LeftToRight, WrapContents = false, Padding = new Padding(0, 0, 0, 8), BackColor = Color.White };
        var loadButton = Ui.Button("Load Saved", (_, _) => LoadSaved(), 108);
        ApplyButtonStyle(loadButton);
        actions.Controls.Add(loadButton);
        var saveButton = Ui.Button("Save Party", (_, _) => SaveCurrent(), 108);
        ApplyButtonStyle(saveButton);
        actions.Controls.Add(saveButton);

        // Cells wrap left to right, so how many fit on a row depends on the card width. AutoScroll
        // is off, so no scroll bars appear and the card must be tall enough for every cell.
        var grid = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = true, AutoScroll = false, Padding = new Padding(0, 6, 0, 0), BackColor = Color.White };
        grid.Controls.Add(FieldCell("Company", company, 430));
        grid.Controls.Add(FieldCell("Contact", contact, 430));
        grid.Controls.Add(FieldCell("Address 1", address1, 430));
        grid.Controls.Add(FieldCell("Address 2", address2, 430));
        grid.Controls.Add(FieldCell("City", city, 260));
        grid.Controls.Add(FieldCell("State / Province", state, 190));
        grid.Controls.Add(FieldCell("Postal Code", postal, 170));
        grid.Controls.Add(FieldCell("Country", country, 230));
        grid.Controls.Add(FieldCell("Phone", phone, 260));
        grid.Controls.Add(FieldCell("Email", email, 350));
        grid.Controls.Add(FieldCell("Tax ID", tax, 240));

        // Added in reverse of visual order: the Fill grid first and the heading last. This puts
        // the heading at the very top, then the subheading, then the actions, with the grid taking
        // the rest.
        card.Controls.Add(grid);
        card.Controls.Add(actions);
        card.Controls.Add(subheading);
        card.Controls.Add(heading);
        Controls.Add(card);

        // Suggestions are built once here, so parties saved later do not appear in this control's
        // lists.
        ConfigureSavedPartyAutocomplete();
    }

    private void ConfigureSavedPartyAutocomplete()
    {
        var masterData = JsonStore.LoadMasterData();
        var source = new AutoCompleteStringCollection();
        // Gathers company, contact and email values from every saved party, drops blank ones and
        // drops case-insensitive repeats, so "abc" and "ABC" give a single suggestion.
        source.AddRange(masterData.Parties
            .SelectMany(p => new[] { p.CompanyName, p.ContactName, p.Email })
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray());

        // All three boxes share one collection, so any value can be offered in any of them, such
        // as an email address while typing in Company.
        foreach (var field in new[] { company, contact, email })
        {
            field.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            field.AutoCompleteSource = AutoCompleteSource.CustomSource;
            field.AutoCompleteCustomSource = source;
        }

        // Use the Company field itself as a customer picker: typing an exact saved company
        // or contact name fills every editable customer field immediately.
        company.Validated += (_, _) => TryLoadExactSavedParty(company.Text);
        // Enter runs the same lookup without waiting for focus to leave. SuppressKeyPress keeps
        // the key press from going any further.
        company.KeyDown += (_, e) =>
        {
            if (e.KeyCode != Keys.Return) return;
            TryLoadExactSavedParty(company.Text);
            e.SuppressKeyPress = true;
        };
    }

    private void TryLoadExactSavedParty(string value)
    {
        // Trimmed text is matched, ignoring case, against company, contact and email. The first
        // saved party matching any of the three wins. With no match the boxes keep what was typed.
        var query = value.Trim();
        if (string.IsNullOrWhiteSpace(query)) return;

        // Reloaded on every lookup, so a party saved moments earlier can already match.
        var masterData = JsonStore.LoadMasterData();
        var match = masterData.Parties.FirstOrDefault(p =>
            string.Equals(p.CompanyName, query, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(p.ContactName, query, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(p.Email, query, StringComparison.OrdinalIgnoreCase));
        // SetParty overwrites every box, so a match on contact or email also replaces the typed
        // Company text with the stored company name.
        if (match != null) SetParty(match);
    }

    /// <summary>
    /// Wraps an input in a bordered cell of the given width and a fixed height of 66. The label is
    /// added after the control, so the Top label takes its strip and the Fill input gets the rest.
    /// </summary>
    private static Panel FieldCell(string labelText, Control control, int width)
    {
        var panel = new Panel { Width = width, Height = 66, Margin = new Padding(0, 0, 10, 10), Padding = new Padding(10, 8, 10, 8), BackColor = Color.FromArgb(249, 252, 255) };
        panel.Paint += (_, e) =>
        {
            using var border = new Pen(Color.FromArgb(221, 231, 240));
            e.Graphics.DrawRectangle(border, 0, 0, panel.Width - 1, panel.Height - 1);
        };
        var label = new Label { Text = labelText.ToUpperInvariant(), AutoSize = false, Height = 18, Dock = DockStyle.Top, Font = new Font("Segoe UI Semibold", 8f, FontStyle.Bold), ForeColor = Color.FromArgb(72, 87, 103) };
        control.Dock = DockStyle.Fill;
        control.Margin = new Padding(0);
        Ui.StyleInput(control);
        panel.Controls.Add(control);
        panel.Controls.Add(label);
        return panel;
    }

    private void LoadSaved()
    {
        var masterData = JsonStore.LoadMasterData();
        // With no saved parties the chooser is never opened.
        if (masterData.Parties.Count == 0)
        {
            MessageBox.Show("No saved parties yet. Use Customers / Parties or Save Party here.");
            return;
        }
        using var dialog = new ChoosePartyForm(masterData.Parties);
        // The fields change only when the dialog returns OK and a party was actually selected.
        if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedParty != null) SetParty(dialog.SelectedParty);
    }

    private void SaveCurrent()
    {
        var party = GetParty();
        // A blank DisplayName stops the save with a prompt and leaves the store untouched.
        if (string.IsNullOrWhiteSpace(party.DisplayName)) { MessageBox.Show("Enter a company or contact name first."); return; }
        var masterData = JsonStore.LoadMasterData();
        // Appended with no check against existing entries, so saving the same details twice stores
        // two parties.
        masterData.Parties.Add(party);
        JsonStore.SaveMasterData(masterData);
        MessageBox.Show("Party saved.");
    }

    public void SetParty(Party p)
    {
        // Replaces all eleven boxes, so no value from a previously shown party survives.
        company.Text = p.CompanyName; address1.Text = p.Address1; address2.Text = p.Address2;
        city.Text = p.City; state.Text = p.StateProvince; postal.Text = p.PostalCode; country.Text = p.Country;
        contact.Text = p.ContactName; phone.Text = p.Phone; email.Text = p.Email; tax.Text = p.TaxId;
    }

    /// <summary>
    /// Builds a fresh Party from the boxes' current, untrimmed text on every call. Nothing links it
    /// to a party loaded earlier.
    /// </summary>
    public Party GetParty() => new()
    {
        CompanyName = company.Text, Address1 = address1.Text, Address2 = address2.Text, City = city.Text,
        StateProvince = state.Text, PostalCode = postal.Text, Country = country.Text, ContactName = contact.Text,
        Phone = phone.Text, Email = email.Text, TaxId = tax.Text
    };

    private static void ApplyButtonStyle(Button button, bool primary = false) => Ui.StyleActionButton(button, primary);
}
