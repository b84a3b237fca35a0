/*
 * Builds the page layouts of the shipment editor: a status header card for one document, a
 * labelled field grid, the summary page and the review-and-print page, plus a per-document filter
 * for the item grid's columns. Content pages start as a top-down flow panel from NewPageFlow and
 * are filled with cards. WrapPage then puts that panel inside a scrolling panel whose Resize
 * re-runs ResizeFlow. ResizeFlow stretches only children tagged "page-width" to the page's content
 * width, so a card that should span the page must carry that tag. Status wording comes from the
 * missing-field list together with DocumentStarted.
 */
using System.Diagnostics;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Builds a 132-pixel card with the document name, a coloured status chip and a hint line. The
    /// missing list must be non-null, because its Count decides the state.
    /// </summary>
    private Panel DocumentFormHeader(DocumentDefinition doc, List<string> missing)
    {
        var panel = new Panel { Height = 132, Tag = "page-width", BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle, Padding = new Padding(22) };
        var title = new Label { Text = doc.Name.ToUpperInvariant(), AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Location = new Point(20, 12), Width = 800, Height = 42, Font = new Font("Segoe UI Semibold", 19, FontStyle.Bold), ForeColor = Color.FromArgb(15, 46, 75) };
        // An empty missing list means "Ready" whether or not the document was started. Otherwise
        // DocumentStarted chooses between "In Progress" and "Not Started". The chip colours and
        // hint text below compare against these exact strings.
        var state = missing.Count == 0 ? "Ready" : DocumentStarted(doc.Key) ? "In Progress" : "Not Started";
        var status = new Label { Text = state.ToUpperInvariant(), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right, Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold), Padding = new Padding(12, 6, 12, 6), BackColor = state == "Ready" ? Color.FromArgb(235, 248, 239) : state == "In Progress" ? Color.FromArgb(255, 247, 230) : Color.FromArgb(239, 244, 249), ForeColor = state == "Ready" ? Color.FromArgb(39, 98, 58) : state == "In Progress" ? Color.FromArgb(125, 88, 22) : Color.FromArgb(88, 102, 118) };
        // Lists at most six missing fields. With 8 missing, the first six are joined and an
        // ellipsis follows. With exactly 6 missing, no ellipsis is shown.
        var hint = new Label { Text = state == "Ready" ? "All required information for this document is present." : state == "In Progress" ? "Still needed: " + string.Join(", ", missing.Take(6)) + (missing.Count > 6 ? "…" : "") : "Required before final output: " + string.Join(", ", missing.Take(6)) + (missing.Count > 6 ? "…" : ""), AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Location = new Point(22, 60), Width = 800, Height = 46, Font = new Font("Segoe UI", 9.25f), ForeColor = Color.FromArgb(82, 96, 110) };
        // Draws a one-pixel border and a 6-pixel blue stripe down the left edge. The other cards
        // in this file repeat the same painting.
        panel.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, panel.Width - 1, panel.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, panel.Height);
        };
        panel.Controls.Add(title);
        panel.Controls.Add(status);
        panel.Controls.Add(hint);
        // The Resize handler is attached after SizeFlowControl runs, so it reacts only to later
        // size changes.
        SizeFlowControl(panel);
        // Title and hint never shrink below 400 pixels. For a client width of 900, the title gets
        // 860 and the hint 856. The status chip is right-aligned 18 pixels from the edge, but
        // never left of x = 20.
        panel.Resize += (_, __) => { title.Width = Math.Max(400, panel.ClientSize.Width - 40); hint.Width = Math.Max(400, panel.ClientSize.Width - 44); status.Left = Math.Max(20, panel.ClientSize.Width - status.Width - 18); status.Top = 12; };
        return panel;
    }

    /// <summary>
    /// Places each label/control pair in its own bordered cell inside a wrapping flow panel, on a
    /// page-width card. The card's height is estimated from the column count, not measured after
    /// wrapping.
    /// </summary>
    private Control FormFieldsGrid(string title, int columns, params (string Label, Control Control)[] fields)
    {
        // Clamps the column count to 1–3, so 5 becomes 3 and 0 becomes 1.
        columns = Math.Max(1, Math.Min(3, columns));
        var outer = new Panel { Tag = "page-width", BackColor = Color.White, Padding = new Padding(18) };
        outer.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, outer.Width - 1, outer.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, outer.Height);
        };
        SizeFlowControl(outer);
        var heading = new Label { Text = title, Dock = DockStyle.Top, Height = 28, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        // Cell width is fixed once here from the card's current width, with a floor of 760, so
        // cells do not resize with the card later. With 760 (integer division): 3 columns give
        // 740/3 = 246, 2 give 372, 1 gives 748.
        var availableWidth = Math.Max(760, outer.Width - 44);
        var cellWidth = columns == 3 ? (availableWidth - 20) / 3 : columns == 2 ? (availableWidth - 16) / 2 : availableWidth - 12;
        var grid = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = true, AutoScroll = false, BackColor = Color.White, Padding = new Padding(0, 12, 0, 0) };

        foreach (var field in fields)
        {
            // A multiline text box gets a taller cell: at least 112 pixels, or its own height plus
            // 38. Every other cell is 66 pixels tall.
            var cell = new Panel { Width = cellWidth, Height = field.Control is TextBox t && t.Multiline ? Math.Max(112, field.Control.Height + 38) : 66, Margin = new Padding(0, 0, 10, 10), Padding = new Padding(10, 8, 10, 8), BackColor = Color.FromArgb(249, 252, 255) };
            cell.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(221, 231, 240)); e.Graphics.DrawRectangle(pen, 0, 0, cell.Width - 1, cell.Height - 1); };
            var label = new Label { Text = field.Label.ToUpperInvariant(), Dock = DockStyle.Top, Height = 19, Font = new Font("Segoe UI Semibold", 8, FontStyle.Bold), ForeColor = Color.FromArgb(72, 88, 104) };
            // The caller's control is re-docked, restyled and added to this cell, which takes it
            // out of any previous parent.
            field.Control.Dock = DockStyle.Fill;
            field.Control.Margin = new Padding(0);
            Ui.StyleInput(field.Control);
            // The Fill control is added before the top-docked label. WinForms docks in reverse
            // order of addition, so the label claims the top strip first and the control fills the
            // rest.
            cell.Controls.Add(field.Control);
            cell.Controls.Add(label);
            grid.Controls.Add(cell);
        }

        // Rows are the field count divided by columns, rounded up: 7 fields in 3 columns give 3
        // rows. Each multiline field adds 58. So 3 rows with one multiline field gives 28 + 40 +
        // 228 + 58 = 354.
        var rows = (int)Math.Ceiling(fields.Length / (double)columns);
        var largeRows = fields.Count(f => f.Control is TextBox t && t.Multiline);
        outer.Height = 28 + 40 + rows * 76 + (largeRows * 58);
        outer.Controls.Add(grid);
        outer.Controls.Add(heading);
        return outer;
    }

    /// <summary>
    /// Shows only the item-grid columns that belong to the given document key; any unlisted key
    /// shows every column. Names are matched case-insensitively, and listed names with no matching
    /// column are ignored.
    /// </summary>
    private void ConfigureItemColumnsForDocument(string key)
    {
        var selected = key switch
        {
            "commercial-invoice" => new[] { "ProductCode", "Description", "HSCode", "CountryOfOrigin", "Quantity", "Unit", "UnitPrice" },
            "pro-forma-invoice" => new[] { "ProductCode", "Description", "HSCode", "CountryOfOrigin", "Quantity", "Unit", "UnitPrice" },
            "packing-list" => new[] { "Description", "Quantity", "Unit", "PackageCount", "PackageType", "GrossWeight", "NetWeight", "MarksNumbers" },
            "certificate-of-origin" => new[] { "ProductCode", "Description", "HSCode", "CountryOfOrigin", "Quantity", "Unit" },
            "usmca-certification" => new[] { "ProductCode", "Description", "HSCode", "CountryOfOrigin", "OriginCriterion", "Quantity", "Unit" },
            "fta-certification" => new[] { "FtaQualified", "ProductCode", "Description", "HSCode", "CountryOfOrigin", "OriginCriterion", "Quantity", "Unit" },
            "shippers-letter" => new[] { "Description", "ScheduleB", "CountryOfOrigin", "Quantity", "Unit", "UnitPrice", "GrossWeight" },
            "inland-bill-of-lading" => new[] { "Description", "PackageCount", "PackageType", "Quantity", "Unit", "GrossWeight", "MarksNumbers" },
            "air-waybill-worksheet" => new[] { "Description", "PackageCount", "PackageType", "Quantity", "Unit", "GrossWeight", "MarksNumbers" },
            "ocean-bill-of-lading-worksheet" => new[] { "Description", "HSCode", "PackageCount", "PackageType", "GrossWeight", "MarksNumbers" },
            "aes-eei-filing" => new[] { "Description", "ScheduleB", "CountryOfOrigin", "Quantity", "Unit", "UnitPrice", "GrossWeight" },
            _ => itemsGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray()
        };
        var set = new HashSet<string>(selected, StringComparer.OrdinalIgnoreCase);
        foreach (DataGridViewColumn column in itemsGrid.Columns)
        {
            column.Visible = set.Contains(column.Name);
        }
        itemsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        // Description gets a fill weight of 220, against the default of 100, so it takes the
        // widest share of the filled width.
        if (itemsGrid.Columns.Contains("Description")) itemsGrid.Columns["Description"].FillWeight = 220;
    }

    /// <summary>
    /// First throws if the catalog has no "shipment-summary" entry. The page stacks the document
    /// header, the shared-information summary, a snapshot box and the action panel, then wraps them
    /// in a scrolling panel.
    /// </summary>
    private Control BuildSummaryPage()
    {
        var doc = DocumentCatalog.All.First(d => d.Key == "shipment-summary");
        var missing = DocumentRequirements.MissingFields(Shipment, doc.Key);
        var page = NewPageFlow();
        page.Controls.Add(DocumentHeader(doc, missing));
        page.Controls.Add(SharedInfoSummary());
        var box = new Panel { Height = 270, BackColor = Color.White, Padding = new Padding(20, 18, 20, 18) };
        box.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, box.Width - 1, box.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, box.Height);
        };
        var title = new Label { Text = "Shipment Snapshot", Dock = DockStyle.Top, Height = 30, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        // The snapshot text is computed once, when the page is built, so it changes only when the
        // page is rebuilt.
        var text = new Label { Dock = DockStyle.Fill, Padding = new Padding(0, 8, 0, 0), Font = new Font("Segoe UI", 10), ForeColor = Color.FromArgb(42, 62, 83), Text = BuildSummaryText() };
        box.Controls.Add(text);
        box.Controls.Add(title);
        // The title is added after the text so that, docking in reverse order, it takes the top 30
        // pixels.
        SizeFlowControl(box);
        page.Controls.Add(box);
        page.Controls.Add(FormActionPanel(doc));
        return WrapPage(page);
    }

    /// <summary>
    /// Refreshes the review list before it is placed in the card. The status counts are read once,
    /// so the chips show the numbers as they were when the page was built.
    /// </summary>
    private Control BuildReviewPage()
    {
        RefreshReviewList();
        var root = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(248, 251, 255), Padding = new Padding(30, 24, 30, 26) };
        var header = new Panel { Dock = DockStyle.Top, Height = 132, BackColor = Color.White, Padding = new Padding(22, 16, 22, 12) };
        header.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, header.Width - 1, header.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, header.Height);
            using var top = new SolidBrush(Color.FromArgb(248, 251, 255));
            e.Graphics.FillRectangle(top, 1, 1, header.Width - 2, 40);
        };
        Label StatusChip(string text, Color back, Color fore) => new() { Text = text, AutoSize = true, BackColor = back, ForeColor = fore, Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold), Padding = new Padding(12, 6, 12, 6), Margin = new Padding(0, 0, 10, 0) };
        // The doubled ampersand shows a literal "&", because a Label treats a single one as a
        // mnemonic prefix by default.
        var h1 = new Label { Text = "Review && Print", AutoSize = true, Location = new Point(20, 14), Font = new Font("Segoe UI Semibold", 21, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        var h2 = new Label { Text = "Choose the documents for this shipment. Ready forms can be previewed, printed, or included in the PDF package. In Progress forms should be completed before final output.", AutoSize = false, Location = new Point(22, 58), Width = 1040, Height = 50, Font = new Font("Segoe UI", 10), ForeColor = Color.FromArgb(88, 102, 118) };
        header.Controls.Add(h1); header.Controls.Add(h2);

        var badges = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 56, Padding = new Padding(4, 10, 0, 8), FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.Transparent };
        var counts = GetDocumentStatusCounts();
        badges.Controls.Add(StatusChip($"Ready  {counts.Ready}", Color.FromArgb(235, 248, 239), Color.FromArgb(39, 98, 58)));
        badges.Controls.Add(StatusChip($"In Progress  {counts.InProgress}", Color.FromArgb(255, 247, 230), Color.FromArgb(125, 88, 22)));
        badges.Controls.Add(StatusChip($"Not Started  {counts.NotStarted}", Color.FromArgb(239, 244, 249), Color.FromArgb(78, 96, 113)));

        var listCard = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(1) };
        listCard.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, listCard.Width - 1, listCard.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, listCard.Height);
        };
        // reviewList and includePackageCover are form fields reused on each build; adding them
        // here moves them into the new containers.
        listCard.Controls.Add(reviewList);

        var actionZone = new TableLayoutPanel { Dock = DockStyle.Top, Height = 62, ColumnCount = 2, Padding = new Padding(8, 8, 8, 6), BackColor = Color.White };
        actionZone.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 62));
        actionZone.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38));
        actionZone.Controls.Add(new Label { Text = "1  Select documents    →    2  Preview / fix missing information    →    3  Print or create PDF", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI Semibold", 9.5f, FontStyle.Bold), ForeColor = Color.FromArgb(32, 68, 104) }, 0, 0);
        var packageWrap = new Panel { Dock = DockStyle.Fill, Padding = new Padding(4, 8, 0, 0), BackColor = Color.White };
        includePackageCover.Dock = DockStyle.Top;
        packageWrap.Controls.Add(includePackageCover);
        actionZone.Controls.Add(packageWrap, 1, 0);

        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 72, Padding = new Padding(0, 12, 0, 8), FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.White };
        // Only "Create PDF Package" gets the emphasised style (true); every other button uses the
        // plain style.
        var selectAll = Ui.Button("Select All", (_, __) => SetReviewChecks(true), 90); StyleEditorButton(selectAll, false); buttons.Controls.Add(selectAll);
        var clearAll = Ui.Button("Clear All", (_, __) => SetReviewChecks(false), 90); StyleEditorButton(clearAll, false); buttons.Controls.Add(clearAll);
        var fixMissing = Ui.Button("Fix Missing", (_, __) => FixMissingSelected(), 112); StyleEditorButton(fixMissing, false); buttons.Controls.Add(fixMissing);
        var openForm = Ui.Button("Open Form", (_, __) => GoToReviewSelected(), 104); StyleEditorButton(openForm, false); buttons.Controls.Add(openForm);
        var preview = Ui.Button("Preview Selected", (_, __) => PreviewReviewSelected(), 132); StyleEditorButton(preview, false); buttons.Controls.Add(preview);
        var printSelected = Ui.Button("Print Selected", (_, __) => PrintReviewSelected(), 116); StyleEditorButton(printSelected, false); buttons.Controls.Add(printSelected);
        var createPdf = Ui.Button("Create PDF Package", (_, __) => GenerateSelected(), 158); StyleEditorButton(createPdf, true); buttons.Controls.Add(createPdf);
        var done = Ui.Button("Save & Close", (_, __) => SaveAndClose(), 108); StyleEditorButton(done, false); buttons.Controls.Add(done);

        var note = new Label { Text = "Conditional documents: Some shipments may also require third-party or government-issued documents such as dangerous-goods declarations, ATA Carnets, phytosanitary/health certificates, inspections, insurance certificates, export licenses, or destination-specific customs documents. Verify the requirements for the shipment before finalizing the package.", Dock = DockStyle.Bottom, Height = 92, Padding = new Padding(14, 12, 14, 12), BackColor = Color.FromArgb(255, 249, 231), ForeColor = Color.FromArgb(105, 79, 16), Font = new Font("Segoe UI", 9.25f), AutoEllipsis = false };
        buttons.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(224, 232, 240)); e.Graphics.DrawLine(pen, 0, 0, buttons.Width, 0); };
        // Docking works in reverse order of addition. Header is docked first as the topmost strip,
        // then the badges, then the action zone below it. Buttons take the very bottom, with the
        // note above them. listCard, added first, fills whatever space is left.
        root.Controls.Add(listCard);
        root.Controls.Add(note);
        root.Controls.Add(buttons);
        root.Controls.Add(actionZone);
        root.Controls.Add(badges);
        root.Controls.Add(header);
        return root;
    }

    /// <summary>
    /// The panel grows and shrinks to fit its stacked cards, so the outer scroll panel provides
    /// vertical scrolling. Horizontal padding totals 68 pixels.
    /// </summary>
    private FlowLayoutPanel NewPageFlow() => new()
    {
        FlowDirection = FlowDirection.TopDown,
        WrapContents = false,
        AutoSize = true,
        AutoSizeMode = AutoSizeMode.GrowAndShrink,
        Padding = new Padding(34, 24, 34, 46),
        BackColor = Color.White
    };

    /// <summary>
    /// The first sizing uses contentHost's width, because the new scroll panel has not been laid
    /// out yet. Later resizes use the scroll panel's own client width.
    /// </summary>
    private Control WrapPage(FlowLayoutPanel flow)
    {
        var scroll = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = flow.BackColor };
        scroll.Controls.Add(flow);
        scroll.Resize += (_, __) => ResizeFlow(flow, scroll.ClientSize.Width);
        ResizeFlow(flow, contentHost.ClientSize.Width);
        return scroll;
    }

    /// <summary>
    /// Content width is the available width minus 76, with a floor of 760; the flow panel is 56
    /// wider. For 1200 available, cards are 1124 and the flow is 1180. For 700, cards are 760 and
    /// the flow is 816, wider than the view, so the scroll panel scrolls horizontally. Untagged
    /// children keep their own width.
    /// </summary>
    private void ResizeFlow(FlowLayoutPanel flow, int availableWidth)
    {
        var width = Math.Max(760, availableWidth - 76);
        flow.Width = width + 56;
        foreach (Control child in flow.Controls)
        {
            if (child.Tag is string tag && tag == "page-width") child.Width = width;
        }
    }
}
