/*
 * Builds the cards that make up each page of the shipment editor, and restyles the sidebar buttons
 * to show each document's progress. Most builders make a white panel tagged "page-width", paint a
 * light border and a 6-pixel blue stripe on its left edge, and dock child labels or grids inside
 * it. Every builder ends with SizeFlowControl, which sets the width from contentHost and a
 * 14-pixel bottom gap. ItemsSection, ChargesSection and PartySection add existing form controls
 * (itemsGrid, totals, chargesGrid, a PartyEditorControl) instead of new ones. WinForms moves a
 * control to its new parent when it is added, so each of these can sit on only one card at a time.
 */
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
  private Panel PageHeader(string title, string description)
  {
    var p = new Panel { Height = 138, Tag = "page-width", BackColor = Color.White, Padding = new Padding(22, 18, 22, 16) };
    p.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, p.Width - 1, p.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, p.Height); };
    p.Controls.Add(new Label { Text = title, AutoSize = true, Location = new Point(22, 16), Font = new Font("Segoe UI Semibold", 21, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) });
    // Fixed height with AutoSize off: a description longer than about three lines at this font is
    // cut off, not grown.
    var descriptionLabel = new Label { Text = description, AutoSize = false, Location = new Point(24, 58), Width = 980, Height = 58, Font = new Font("Segoe UI", 10.25f), ForeColor = Color.FromArgb(84, 100, 116) };
    p.Controls.Add(descriptionLabel);
    // The description keeps its fixed width but never runs past a narrower card, now or after a resize.
    p.Resize += (_, _) => descriptionLabel.Width = Math.Min(980, p.Width - 46);
    // Setting Width here raises Resize, so the handler above runs at once. With a 900-pixel host
    // the card is 824 wide and the label min(980, 778) = 778.
    SizeFlowControl(p);
    return p;
  }

  private Panel DocumentHeader(DocumentDefinition doc, List<string> missing)
  {
    var p = new Panel { Height = 152, Tag = "page-width", BackColor = Color.White, Padding = new Padding(22, 16, 22, 14) };
    p.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, p.Width - 1, p.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, p.Height); };
    // Three states in priority order: Ready when nothing is missing, In Progress when
    // DocumentStarted says so, otherwise Not Started. Only the first four missing names are
    // listed. With six missing fields A to F the badge reads "In Progress — still needs 6: A, B,
    // C, D…".
    var status = missing.Count == 0 ? "Ready" : DocumentStarted(doc.Key) ? $"In Progress — still needs {missing.Count}: {string.Join(", ", missing.Take(4))}{(missing.Count > 4 ? "…" : "")}" : "Not Started — enter the required information below.";
    // The badge colours follow the same three-way choice as the status text, so each state keeps
    // one colour pair.
    var badgeBack = missing.Count == 0 ? Color.FromArgb(235, 248, 239) : DocumentStarted(doc.Key) ? Color.FromArgb(255, 247, 230) : Color.FromArgb(239, 244, 249);
    var badgeFore = missing.Count == 0 ? Color.FromArgb(39, 98, 58) : DocumentStarted(doc.Key) ? Color.FromArgb(125, 88, 22) : Color.FromArgb(88, 102, 118);
    p.Controls.Add(new Label { Text = doc.Name, AutoSize = true, Location = new Point(22, 14), Font = new Font("Segoe UI Semibold", 20, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) });
    // AutoSize plus padding makes the label a coloured pill that fits the status text.
    p.Controls.Add(new Label { Text = status, AutoSize = true, Location = new Point(24, 54), Padding = new Padding(12, 6, 12, 6), BackColor = badgeBack, ForeColor = badgeFore, Font = new Font("Segoe UI Semibold", 9.25f, FontStyle.Bold) });
    // The document description and its usage note are joined with two spaces and share one
    // 40-pixel-high label.
    var descriptionLabel = new Label { Text = doc.Description + "  " + DocumentRequirements.UsageNote(doc.Key), AutoSize = false, Location = new Point(24, 92), Width = 960, Height = 40, Font = new Font("Segoe UI", 9.75f), ForeColor = Color.FromArgb(84, 100, 116) };
    p.Controls.Add(descriptionLabel);
    p.Resize += (_, _) => descriptionLabel.Width = Math.Min(960, p.Width - 46);
    SizeFlowControl(p);
    return p;
  }

  /// <summary>
  /// Values are read once when the card is built and baked into label text. Later edits to parties,
  /// grid rows or currency show only when the card is built again.
  /// </summary>
  private Control SharedInfoSummary()
  {
    var card = new Panel { Height = 170, Tag = "page-width", BackColor = Color.White, Padding = new Padding(20, 18, 20, 18) };
    card.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, card.Width - 1, card.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height); };
    var title = new Label { Text = "Shipment Setup Snapshot", AutoSize = true, Location = new Point(20, 16), Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
    var subtitle = new Label { Text = "A quick summary of the shipment-level information that flows to the documents below.", AutoSize = false, Location = new Point(20, 44), Width = 740, Height = 22, Font = new Font("Segoe UI", 9.5f), ForeColor = Color.FromArgb(84, 100, 116) };
    // A name that is empty or whitespace shows as "(not entered)" rather than a blank after
    // "Consignee:".
    var consigneeText = string.IsNullOrWhiteSpace(this.consignee.GetParty().DisplayName) ? "(not entered)" : this.consignee.GetParty().DisplayName;
    var shipperText = string.IsNullOrWhiteSpace(this.exporter.GetParty().DisplayName) ? "(not entered)" : this.exporter.GetParty().DisplayName;
    // The product count skips the grid's new-row placeholder, so an empty grid reports 0. The
    // invoice value is CurrentGridTotal to two decimals, after the currency text.
    var lines = new Label
    {
      Text = $"Shipper: {shipperText}\r\nConsignee: {consigneeText}\r\nDestination: {destination.Text}     Products: {itemsGrid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow)}     Invoice value: {currency.Text} {CurrentGridTotal():N2}",
      AutoSize = false,
      Location = new Point(20, 76),
      Width = 860,
      Height = 46,
      Font = new Font("Segoe UI", 10f),
      ForeColor = Color.FromArgb(42, 62, 83)
    };
    // Clicking switches to the "shipment" page through RenderPage; nothing on this card is edited
    // in place.
    var edit = Ui.Button("Edit Shipment Setup", (_,_) => RenderPage("shipment"), 170);
    Ui.StyleActionButton(edit, true);
    edit.Location = new Point(20, 124);
    card.Controls.Add(title);
    card.Controls.Add(subtitle);
    card.Controls.Add(lines);
    card.Controls.Add(edit);
    // Only the summary lines follow the card's width, with 20 pixels of padding on each side. The
    // subtitle keeps its 740-pixel width.
    card.Resize += (_, _) => lines.Width = Math.Min(860, card.Width - 40);
    SizeFlowControl(card);
    return card;
  }

  /// <summary>
  /// Height is 84 plus 54 per field, plus extra space for multiline text boxes. Three fields, one
  /// of them a multiline box 100 high: extra = max(50, 75) = 75, so height = 84 + 162 + 75 = 321. A
  /// 60-high multiline box still adds the 50-pixel minimum.
  /// </summary>
  private Control FieldsGroup(string title, params (string Label, Control Input)[] fields)
  {
    int rowHeight = 54;
    var multilineExtra = fields.Sum(f => f.Input is TextBox t && t.Multiline ? Math.Max(50, t.Height - 25) : 0);
    var card = new Panel { Height = 84 + fields.Length * rowHeight + multilineExtra, Tag = "page-width", Padding = new Padding(18), BackColor = Color.White };
    card.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, card.Width - 1, card.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height); };
    var heading = new Label { Text = title, Dock = DockStyle.Top, Height = 30, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
    var body = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(0, 12, 0, 0) };
    body.AutoScroll = false;
    body.BackColor = Color.White;
    body.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 236));
    body.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
    var row = 0;
    foreach (var field in fields)
    {
      field.Input.Margin = new Padding(0);
      var label = new Label { Text = field.Label, Width = 220, TextAlign = ContentAlignment.MiddleLeft, Margin = new Padding(3, 12, 12, 3), Font = new Font("Segoe UI Semibold", 9.25f, FontStyle.Bold), ForeColor = Color.FromArgb(41, 67, 93) };
      // Each input sits in a tinted shell: 38 high for single-line inputs, max(90, height + 20)
      // for multiline boxes. A 100-high box gets a 120-high shell.
      var shell = new Panel { Height = field.Input is TextBox t && t.Multiline ? Math.Max(90, t.Height + 20) : 38, Dock = DockStyle.Top, Margin = new Padding(0, 6, 0, 6), Padding = new Padding(10, 8, 10, 6), BackColor = Color.FromArgb(249, 252, 255) };
      shell.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(221, 231, 240)); e.Graphics.DrawRectangle(border, 0, 0, shell.Width - 1, shell.Height - 1); };
      // Fill makes the input take the shell's area inside its 10/8/10/6 padding.
      field.Input.Dock = DockStyle.Fill;
      Ui.StyleInput(field.Input);
      if (field.Input is TextBox single && !single.Multiline) single.Width = 340;
      shell.Controls.Add(field.Input);
      // One AutoSize row per field lets each row take its shell's height plus margins, so
      // multiline rows grow.
      body.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      body.Controls.Add(label, 0, row);
      body.Controls.Add(shell, 1, row);
      row++;
    }
    // The Fill body goes in before the heading because WinForms docks the last-added control
    // first. The heading takes the top 30 pixels and the body fills the rest; in the other order
    // the body would cover the heading.
    card.Controls.Add(body);
    card.Controls.Add(heading);
    SizeFlowControl(card);
    return card;
  }

  /// <summary>
  /// Dock is cleared so the explicit width from SizeFlowControl and the fixed 470 height take
  /// effect rather than the parent's docking.
  /// </summary>
  private Control PartySection(PartyEditorControl control)
  {
    control.Dock = DockStyle.None;
    control.Height = 470;
    control.Tag = "page-width";
    SizeFlowControl(control);
    return control;
  }

  private Control ItemsSection(string title = "Products / Items")
  {
    var card = new Panel { Height = 390, Tag = "page-width", Padding = new Padding(18), BackColor = Color.White };
    card.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, card.Width - 1, card.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height); };
    var heading = new Label { Text = title, Dock = DockStyle.Top, Height = 28, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
    var note = new Label { Text = "Add products, import a CSV template, or use saved products to build the shipment detail lines.", Dock = DockStyle.Top, Height = 22, Font = new Font("Segoe UI", 9.25f), ForeColor = Color.FromArgb(84, 100, 116) };
    var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 48, FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(0, 8, 0, 6), BackColor = Color.White };
    var saved = Ui.Button("Add Saved Product", (_, _) => AddSavedProduct(), 130);
    StyleEditorButton(saved, true);
    buttons.Controls.Add(saved);
    var import = Ui.Button("Import CSV", (_, _) => ImportCsv(), 98);
    StyleEditorButton(import);
    buttons.Controls.Add(import);
    var template = Ui.Button("CSV Template", (_, _) => SaveCsvTemplate(), 104);
    StyleEditorButton(template);
    buttons.Controls.Add(template);
    // Moves the shared totals control into a 40-pixel strip docked at the card's bottom.
    var status = new Panel { Dock = DockStyle.Bottom, Height = 40, BackColor = Color.White };
    status.Controls.Add(totals);
    // Same add order rule: heading, note and buttons, added last, stack down from the top in that
    // order and status takes the bottom. The grid, added first, keeps whatever Dock it already
    // has.
    card.Controls.Add(itemsGrid);
    card.Controls.Add(status);
    card.Controls.Add(buttons);
    card.Controls.Add(note);
    card.Controls.Add(heading);
    SizeFlowControl(card);
    return card;
  }

  private Control ChargesSection()
  {
    var card = new Panel { Height = 240, Tag = "page-width", Padding = new Padding(18), BackColor = Color.White };
    card.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, card.Width - 1, card.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height); };
    var heading = new Label { Text = "Additional Charges", Dock = DockStyle.Top, Height = 28, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
    var note = new Label { Text = "Enter freight, insurance, handling, or other charges that should print with the form.", Dock = DockStyle.Top, Height = 22, Font = new Font("Segoe UI", 9.25f), ForeColor = Color.FromArgb(84, 100, 116) };
    // The grid fills what is left below the heading and note, which are added after it so they
    // claim the top first.
    chargesGrid.Dock = DockStyle.Fill;
    card.Controls.Add(chargesGrid);
    card.Controls.Add(note);
    card.Controls.Add(heading);
    SizeFlowControl(card);
    return card;
  }

  private Panel FormActionPanel(DocumentDefinition doc)
  {
    var p = new Panel { Height = 76, Tag = "page-width" };
    var row = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(0, 10, 0, 10) };
    // The handlers capture doc, so these buttons always act on the document this panel was built
    // for.
    var preview = Ui.Button("Preview", (_, _) => PreviewDocument(doc, null), 92); StyleEditorButton(preview, true); row.Controls.Add(preview);
    var print = Ui.Button("Print", (_, _) => PrintDocument(doc), 82); StyleEditorButton(print); row.Controls.Add(print);
    var save = Ui.Button("Save", (_, _) => SaveNow(false), 82); StyleEditorButton(save); row.Controls.Add(save);
    p.Controls.Add(row);
    SizeFlowControl(p);
    return p;
  }

  private void SizeFlowControl(Control control)
  {
    // Width is the host's client width minus 76, but never under 760. A 1200-wide host gives 1124;
    // a 700-wide host still gives 760, wider than the host. Width is set only once, at build time.
    control.Width = Math.Max(760, contentHost.ClientSize.Width - 76);
    control.Margin = new Padding(0, 0, 0, 14);
  }

  /// <summary>
  /// Plain CRLF-separated text. Unlike SharedInfoSummary, blank party names print as nothing. The
  /// date uses the culture's short format, packages no decimals, and weight and total two.
  /// </summary>
  private string BuildSummaryText()
  {
    var shipper = exporter.GetParty().DisplayName;
    var receiver = consignee.GetParty().DisplayName;
    return $"Shipment: {shipmentNo.Text}\r\nDate: {docDate.Value:d}\r\nShipper: {shipper}\r\nConsignee: {receiver}\r\nDestination: {destination.Text}\r\nProducts: {itemsGrid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow)}\r\nPackages: {packages.Value:N0}     Gross weight: {gross.Value:N2} {weightUnit.Text}\r\nInvoice total: {currency.Text} {CurrentGridTotal():N2}";
  }

  private void NavigateBy(int delta)
  {
    // A key not in navigationOrder gives -1; treating it as index 0 makes NavigateBy(+1) land on
    // the second page.
    var index = navigationOrder.IndexOf(currentKey);
    if (index < 0) index = 0;
    // Clamps rather than wraps: with 5 pages at index 4, NavigateBy(+1) stays on page 4, and at
    // index 0, NavigateBy(-1) stays on page 0. An empty navigationOrder would make the clamp -1
    // and throw.
    var next = Math.Max(0, Math.Min(navigationOrder.Count - 1, index + delta));
    // RenderPage gets the page key at the clamped position, not the index.
    RenderPage(navigationOrder[next]);
  }

  private static void StyleEditorButton(Button button, bool primary = false) => Ui.StyleActionButton(button, primary);

  /// <summary>
  /// Looks only at direct child buttons of container; buttons inside nested panels are not
  /// restyled.
  /// </summary>
  private void StyleActionButtons(Control container)
  {
    foreach (var b in container.Controls.OfType<Button>())
    {
      // Substring checks, so "Preview Invoice" and "Create PDF Now" are primary too. "Welcome"
      // must match exactly.
      var primaryText = b.Text.Contains("Preview") || b.Text.Contains("Create PDF") || b.Text.Contains("Add Saved Product") || b.Text == "Welcome";
      StyleEditorButton(b, primaryText);
    }
  }

  // The sidebar's two fonts are made once and shared by every button, so a refresh makes no new fonts.
  private static readonly Font NavCurrentFont = new("Segoe UI Semibold", 8.95f, FontStyle.Bold), NavFont = new("Segoe UI", 8.95f, FontStyle.Regular);

  /// <summary>
  /// Recomputes every sidebar button from the current shipment. navBaseText must hold an entry for
  /// every key in navButtons, or the lookup throws.
  /// </summary>
  private void UpdateSidebar()
  {
    foreach (var kvp in navButtons)
    {
      var key = kvp.Key;
      var button = kvp.Value;
      var baseText = navBaseText[key];
      // Keys not in DocumentCatalog are plain pages: their missing list stays empty and active
      // stays false. They get either the current-page style or the white default.
      var isDocument = DocumentCatalog.All.Any(d => d.Key == key);
      var missing = isDocument ? DocumentRequirements.MissingFields(Shipment, key) : new List<string>();
      var active = isDocument && DocumentStarted(key);
      var isCurrent = key == currentKey;
      // Document buttons get a second line from DocumentStatus; other pages show only their base
      // text.
      button.Text = isDocument ? $"{baseText}\r\n{DocumentStatus(key)}" : baseText;
      // Long status lines are cut with an ellipsis instead of overflowing the button.
      button.AutoEllipsis = true;
      // The current page's style wins over completion: a finished document that is open shows
      // blue, not green.
      if (isCurrent)
      {
        button.BackColor = Color.FromArgb(232, 242, 255);
        button.ForeColor = Color.FromArgb(20, 54, 84);
        button.FlatAppearance.BorderColor = Color.FromArgb(110, 171, 244);
        button.Font = NavCurrentFont;
      }
      else if (isDocument && missing.Count == 0)
      {
        button.BackColor = Color.FromArgb(236, 248, 239);
        button.ForeColor = Color.FromArgb(39, 98, 58);
        button.FlatAppearance.BorderColor = Color.FromArgb(198, 223, 204);
        button.Font = NavFont;
      }
      else if (isDocument && active)
      {
        button.BackColor = Color.FromArgb(255, 247, 230);
        button.ForeColor = Color.FromArgb(125, 88, 22);
        button.FlatAppearance.BorderColor = Color.FromArgb(234, 214, 171);
        button.Font = NavFont;
      }
      else
      {
        button.BackColor = Color.White;
        button.ForeColor = Color.FromArgb(34, 72, 106);
        button.FlatAppearance.BorderColor = Color.FromArgb(221, 231, 240);
        button.Font = NavFont;
      }
    }
  }
}
