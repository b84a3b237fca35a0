/*
 * A single-shipment editor window that binds one Shipment to input controls, grids and parties,
 * and moves between string-keyed pages. The constructor runs in a fixed order: it sets up the
 * grids and review list, builds the layout, loads the shipment into the controls, sets dataLoaded,
 * and then starts a 15-second autosave timer. On closing, the controls are read back into the
 * Shipment, which is saved through JsonStore only when it has a shipment number. The toolbar and
 * menu send every action to SaveNow, SaveAndClose, RenderPage or NavigateBy, and navigationOrder
 * defines both the Back/Forward sequence and the set of valid start pages.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Assigned once in the constructor; edits flow back into this same object through ReadShipment
    /// before it is saved on close.
    /// </summary>
    public Shipment Shipment { get; private set; }

    readonly TextBox shipmentNo = Ui.TextBox();
    readonly TextBox invoiceNo = Ui.TextBox();
    readonly TextBox proformaNo = Ui.TextBox();
    readonly TextBox poNo = Ui.TextBox();
    readonly TextBox account = Ui.TextBox();
    readonly TextBox terms = Ui.TextBox();
    readonly TextBox incoterm = Ui.TextBox();
    readonly TextBox currency = Ui.TextBox();
    readonly TextBox reason = Ui.TextBox();
    readonly TextBox destination = Ui.TextBox();
    readonly TextBox originState = Ui.TextBox();
    readonly TextBox portExport = Ui.TextBox();
    readonly TextBox portUnload = Ui.TextBox();
    readonly TextBox carrier = Ui.TextBox();
    readonly TextBox vessel = Ui.TextBox();
    readonly TextBox booking = Ui.TextBox();
    readonly TextBox tracking = Ui.TextBox();
    readonly TextBox freightTerms = Ui.TextBox();
    readonly TextBox mode = Ui.TextBox();
    readonly TextBox weightUnit = Ui.TextBox();
    readonly TextBox measurementUnit = Ui.TextBox();
    /// <summary>
    /// The multiline boxes are built directly rather than through Ui.TextBox, so they get a fixed
    /// size and a vertical scrollbar for longer text.
    /// </summary>
    readonly TextBox notes = new() { Multiline = true, Width = 520, Height = 72, ScrollBars = ScrollBars.Vertical };
    readonly TextBox special = new() { Multiline = true, Width = 520, Height = 72, ScrollBars = ScrollBars.Vertical };
    readonly TextBox itn = Ui.TextBox();
    readonly TextBox eeiStatus = Ui.TextBox();
    readonly TextBox eeiCitation = Ui.TextBox();
    readonly TextBox eccn = Ui.TextBox();
    readonly TextBox license = Ui.TextBox();
    readonly TextBox licenseNumber = Ui.TextBox();
    readonly TextBox exportInfoCode = Ui.TextBox();
    readonly TextBox ultimateConsigneeType = Ui.TextBox();
    readonly TextBox carrierCode = Ui.TextBox();
    readonly TextBox inbondCode = Ui.TextBox();
    readonly TextBox ftz = Ui.TextBox();
    readonly TextBox ein = Ui.TextBox();
    readonly TextBox dcs = new() { Multiline = true, Width = 540, Height = 92, ScrollBars = ScrollBars.Vertical };
    readonly TextBox usmcaRole = Ui.TextBox();
    readonly TextBox usmcaCriterion = Ui.TextBox();
    readonly TextBox certName = Ui.TextBox();
    readonly TextBox certTitle = Ui.TextBox();
    readonly TextBox aesAuthType = Ui.TextBox();
    readonly TextBox aesAuthPrincipalRole = Ui.TextBox();
    readonly TextBox aesAuthSignerName = Ui.TextBox();
    readonly TextBox aesAuthSignerTitle = Ui.TextBox();
    readonly TextBox aesAuthScope = new() { Multiline = true, Width = 540, Height = 92, ScrollBars = ScrollBars.Vertical };
    readonly TextBox vgmSignerName = Ui.TextBox();
    readonly TextBox vgmSignerTitle = Ui.TextBox();
    readonly TextBox vgmNotes = new() { Multiline = true, Width = 540, Height = 92, ScrollBars = ScrollBars.Vertical };
    readonly TextBox ftaAgreement = Ui.TextBox();
    readonly TextBox ftaCertifierRole = Ui.TextBox();
    readonly TextBox ftaCertifierName = Ui.TextBox();
    readonly TextBox ftaCertifierTitle = Ui.TextBox();
    readonly TextBox ftaNotes = new() { Multiline = true, Width = 540, Height = 92, ScrollBars = ScrollBars.Vertical };
    readonly DateTimePicker docDate = new() { Width = 160 };
    readonly DateTimePicker exportDate = new() { Width = 160 };
    readonly DateTimePicker certDate = new() { Width = 160 };
    /// <summary>
    /// ShowCheckBox lets the user leave this date unchecked, which separates "no date" from a real
    /// date value.
    /// </summary>
    readonly DateTimePicker blanketStart = new() { Width = 160, ShowCheckBox = true };
    readonly DateTimePicker blanketEnd = new() { Width = 160, ShowCheckBox = true };
    readonly DateTimePicker aesAuthEffectiveDate = new() { Width = 160 };
    readonly DateTimePicker aesAuthExpirationDate = new() { Width = 160, ShowCheckBox = true };
    readonly DateTimePicker aesAuthSignedDate = new() { Width = 160 };
    readonly DateTimePicker vgmSignedDate = new() { Width = 160 };
    readonly DateTimePicker ftaCertifierDate = new() { Width = 160 };
    readonly DateTimePicker ftaBlanketStart = new() { Width = 160, ShowCheckBox = true };
    readonly DateTimePicker ftaBlanketEnd = new() { Width = 160, ShowCheckBox = true };
    /// <summary>
    /// Whole packages only, from the default minimum of 0 up to 1,000,000.
    /// </summary>
    readonly NumericUpDown packages = new() { Maximum = 1000000, Width = 130 };
    readonly NumericUpDown gross = Ui.Money();
    readonly NumericUpDown net = Ui.Money();
    readonly NumericUpDown measurement = Ui.Money();
    readonly CheckBox routed = new() { Text = "Yes", AutoSize = true };
    readonly CheckBox hazardous = new() { Text = "Yes", AutoSize = true };
    readonly PartyEditorControl exporter = new("Shipper / Exporter / USPPI");
    readonly PartyEditorControl consignee = new("Consignee");
    readonly PartyEditorControl intermediate = new("Intermediate Consignee");
    readonly PartyEditorControl forwarder = new("Freight Forwarder / Forwarding Agent");
    readonly PartyEditorControl producer = new("Producer (origin certification, if needed)");
    readonly PartyEditorControl importer = new("Importer / Foreign Principal Party (if applicable)");
    readonly DataGridView itemsGrid = new();
    readonly DataGridView chargesGrid = new();
    readonly DataGridView vgmGrid = new();
    readonly Label totals = new() { AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold), Padding = new Padding(8, 8, 0, 0) };
    readonly Label autosaveLabel = new() { AutoSize = true, ForeColor = Color.DimGray, Padding = new Padding(10, 9, 0, 0) };
    /// <summary>
    /// 15000 ms means AutoSave runs every 15 seconds while the timer is running.
    /// </summary>
    readonly System.Windows.Forms.Timer autosaveTimer = new() { Interval = 15000 };
    readonly Panel contentHost = new() { Dock = DockStyle.Fill, BackColor = Color.FromArgb(248, 251, 255) };
    readonly Dictionary<string, Button> navButtons = new();
    readonly Dictionary<string, string> navBaseText = new();
    /// <summary>
    /// Back and Forward step through this list, and the constructor accepts an initial page only if
    /// it matches one of these keys, ignoring case.
    /// </summary>
    readonly List<string> navigationOrder = new() { "shipment", "commercial-invoice", "packing-list", "pro-forma-invoice", "certificate-of-origin", "usmca-certification", "shippers-letter", "inland-bill-of-lading", "air-waybill-worksheet", "ocean-bill-of-lading-worksheet", "vgm-declaration", "aes-eei-filing", "aes-authorization", "fta-certification", "shipment-summary", "review" };
    readonly ListView reviewList = new();
    readonly CheckBox includePackageCover = new() { Text = "Include shipment cover / contents page in combined PDF", Checked = true, AutoSize = true, Font = new Font("Segoe UI", 9.25f), ForeColor = Color.FromArgb(55, 72, 90) };
    /// <summary>
    /// A ListView's row height follows the height of its image list's images, so a 1×34 image list
    /// gives 34-pixel rows without visible icons.
    /// </summary>
    readonly ImageList reviewRowImages = new() { ImageSize = new Size(1, 34), ColorDepth = ColorDepth.Depth32Bit };
    /// <summary>
    /// Starts on the shipment setup page until RenderPage is called with another key.
    /// </summary>
    string currentKey = "shipment";
    /// <summary>
    /// Stays false until loading finishes; the closing handler returns early while it is false, so
    /// half-filled controls are never read back over the shipment.
    /// </summary>
    bool dataLoaded;

    public ShipmentEditorForm(Shipment shipment, string? initialPage = null)
    {
        Shipment = shipment;
        Text = "Shipping Documents Pro - " + shipment.DisplayName;
        AutoScaleMode = AutoScaleMode.Font;
        Width = 1500;
        Height = 920;
        MinimumSize = new Size(1120, 720);
        StartPosition = FormStartPosition.CenterScreen;
        Font = new Font("Segoe UI", 9.25f);
        // The order here matters: the grids and review list are configured first, then the layout
        // is built, then the data is loaded, and only then is dataLoaded set.
        ConfigureItemsGrid();
        ConfigureChargesGrid();
        ConfigureVgmGrid();
        ConfigureReviewList();
        BuildUi();
        LoadShipment();
        LoadReviewSelections();
        // Set only after both loads succeed, which arms the save-on-close handler.
        dataLoaded = true;

        // The timer starts after loading, so the first tick, 15 seconds later, sees filled
        // controls.
        autosaveTimer.Tick += (_, _) => AutoSave();
        autosaveTimer.Start();
        FormClosing += (_, _) =>
        {
            if (!dataLoaded) return;
            // Any exception from reading or saving is swallowed, so a failed save never blocks the
            // window from closing.
            try
            {
                ReadShipment();
                // A shipment with a blank or whitespace shipment number is not written; for
                // example, a new shipment that was never numbered is simply discarded.
                if (!string.IsNullOrWhiteSpace(Shipment.ShipmentNumber))
                    JsonStore.SaveShipment(Shipment);
            }
            catch { }
        };
        // The timer is disposed once the form is closed, so no tick can fire against a closed
        // form.
        FormClosed += (_, _) => autosaveTimer.Dispose();
        // A null initialPage becomes "" and matches no key, which falls back to "shipment". A
        // match is case-insensitive, but the caller's own string is passed on; for example,
        // "REVIEW" matches "review" and "REVIEW" is rendered.
        var start = navigationOrder.Any(k => string.Equals(k, initialPage ?? "", StringComparison.OrdinalIgnoreCase)) ? initialPage! : "shipment";
        RenderPage(start);
    }

    void BuildUi()
    {
        MainMenuStrip = BuildMenu();
        FlowLayoutPanel toolbar = new()
        {
            Dock = DockStyle.Top,
            Height = 56,
            Padding = new Padding(12, 9, 10, 7),
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = false,
            BackColor = Color.White
        };
        // Draws a one-pixel separator along the toolbar's bottom edge, at Height - 1.
        toolbar.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(218, 228, 239));
            e.Graphics.DrawLine(pen, 0, toolbar.Height - 1, toolbar.Width, toolbar.Height - 1);
        };
        // The Welcome button does the same thing as the File menu's "Welcome / Recent Shipments"
        // item: save and close.
        var welcomeButton = Ui.Button("Welcome", (_, _) => SaveAndClose(), 96);
        StyleEditorButton(welcomeButton, false);
        toolbar.Controls.Add(welcomeButton);
        var backButton = Ui.Button("Back", (_, _) => NavigateBy(-1), 82);
        StyleEditorButton(backButton, false);
        toolbar.Controls.Add(backButton);
        var forwardButton = Ui.Button("Forward", (_, _) => NavigateBy(1), 88);
        StyleEditorButton(forwardButton, false);
        toolbar.Controls.Add(forwardButton);
        var saveButton = Ui.Button("Save", (_, _) => SaveNow(false), 82);
        StyleEditorButton(saveButton, false);
        toolbar.Controls.Add(saveButton);
        var preFillButton = Ui.Button("Pre-Fill Test Data", (_, _) => PreFillTestData(), 148);
        StyleEditorButton(preFillButton, false);
        toolbar.Controls.Add(preFillButton);
        var previewButton = Ui.Button("Preview", (_, _) => PreviewCurrent(), 92);
        // Preview is the only toolbar button that passes true to StyleEditorButton.
        StyleEditorButton(previewButton, true);
        toolbar.Controls.Add(previewButton);
        var printButton = Ui.Button("Print", (_, _) => PrintCurrent(), 82);
        StyleEditorButton(printButton, false);
        toolbar.Controls.Add(printButton);
        autosaveLabel.Text = "Autosave on";
        toolbar.Controls.Add(autosaveLabel);

        // The sidebar is a fixed 432-pixel column docked to the left.
        Panel sidebarHost = new() { Dock = DockStyle.Left, Width = 432, BackColor = Color.FromArgb(244, 248, 253) };
        sidebarHost.Controls.Add(BuildSidebar());
        Panel contentPanel = new() { Dock = DockStyle.Fill, BackColor = Color.FromArgb(248, 251, 255) };
        contentPanel.Controls.Add(contentHost);
        // Docking is laid out from the last-added control back to the first. Adding the fill panel
        // first and the menu last therefore puts the menu at the very top, the toolbar under it,
        // the sidebar on the left and the content in the remaining space.
        Controls.Add(contentPanel);
        Controls.Add(sidebarHost);
        Controls.Add(toolbar);
        Controls.Add(MainMenuStrip);
    }

    /// <summary>
    /// Builds the File, Forms, Tools and Help menus, and each item calls the same handlers the
    /// toolbar uses.
    /// </summary>
    MenuStrip BuildMenu()
    {
        var menu = new MenuStrip();
        var file = new ToolStripMenuItem("File");
        file.DropDownItems.Add("Welcome / Recent Shipments", null, (_, _) => SaveAndClose());
        file.DropDownItems.Add(new ToolStripSeparator());
        file.DropDownItems.Add("Save", null, (_, _) => SaveNow(false));
        file.DropDownItems.Add("Save and Close", null, (_, _) => SaveAndClose());
        file.DropDownItems.Add(new ToolStripSeparator());
        file.DropDownItems.Add("Close", null, (_, _) => Close());

        var forms = new ToolStripMenuItem("Forms");
        forms.DropDownItems.Add("Shipment Setup", null, (_, _) => RenderPage("shipment"));
        forms.DropDownItems.Add(new ToolStripSeparator());
        // Adds one Forms entry for each catalog document, and each entry opens the page whose key
        // matches that document.
        foreach (var doc in DocumentCatalog.All)
        {
            // Each handler keeps its own reference to the document it was created for.
            var captured = doc;
            forms.DropDownItems.Add(doc.Name, null, (_, _) => RenderPage(captured.Key));
        }
        forms.DropDownItems.Add(new ToolStripSeparator());
        forms.DropDownItems.Add("Review & Print", null, (_, _) => RenderPage("review"));

        var tools = new ToolStripMenuItem("Tools");
        // Both master-data dialogs open modally over this form and are disposed when they return.
        tools.DropDownItems.Add("Saved Customers / Parties", null, (_, _) => { using var form = new MasterDataForm(true); form.ShowDialog(this); });
        tools.DropDownItems.Add("Saved Products", null, (_, _) => { using var form = new MasterDataForm(false); form.ShowDialog(this); });
        tools.DropDownItems.Add(new ToolStripSeparator());
        tools.DropDownItems.Add("Pre-Fill Test Data", null, (_, _) => PreFillTestData());
        tools.DropDownItems.Add(new ToolStripSeparator());
        tools.DropDownItems.Add("Import Items from CSV", null, (_, _) => ImportCsv());
        tools.DropDownItems.Add("Save CSV Template", null, (_, _) => SaveCsvTemplate());

        var help = new ToolStripMenuItem("Help");
        help.DropDownItems.Add("How This Works", null, (_, _) => { using var form = new HowThisWorksForm(); form.ShowDialog(this); });
        help.DropDownItems.Add(new ToolStripSeparator());
        help.DropDownItems.Add("About Shipping Documents Pro", null, (_, _) => ShowAboutUs());
        help.DropDownItems.Add("Register Software", null, (_, _) => ShowRegistration());
        menu.Items.AddRange(new ToolStripItem[] { file, forms, tools, help });
        // Styling is applied after all items are added, so it reaches every menu entry.
        Ui.ApplyAppMenuStyle(menu);
        return menu;
    }
}
