/*
 * Builds the welcome window, which lists saved shipments and starts every shipment action, plus
 * two smaller dialogs used from it. MainForm reads shipments from JsonStore into the Recent
 * Shipments list and keeps each Shipment object in its row's Tag. Open, Duplicate and Delete read
 * that Tag back through SelectedShipment. New, sample, opened and duplicated shipments all go
 * through OpenEditor, which saves only when the editor returns OK and then reloads the list from
 * the store. MasterDataForm edits saved parties or products in a bound grid and writes them back
 * on Save. PackageCreatedForm reports an output folder and PDF and can open either through the
 * shell.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class MainForm : Form
{
    /// <summary>
    /// The constructor, RefreshShipments and SelectedShipment all use this list. Single selection
    /// means SelectedShipment's read of item 0 is the only chosen row. HideSelection false keeps
    /// that row highlighted while a dialog has focus.
    /// </summary>
    private readonly ListView recentList = new() { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, BorderStyle = BorderStyle.None, Font = new Font("Segoe UI", 9.75f) };

    /// <summary>
    /// The Welcome screen: shipment actions on top, Recent Shipments below, Tools and Help in the
    /// menu.
    /// </summary>
    public MainForm()
    {
        Text = "Shipping Documents Pro";
        Width = 1100; Height = 720; MinimumSize = new Size(900, 600);
        StartPosition = FormStartPosition.CenterScreen;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5f); BackColor = Color.FromArgb(248, 251, 255);
        // LoadAppIcon returns null when no icon file is found or loading fails. The pattern
        // assigns Icon only when a value came back, so otherwise the default icon stays.
        if (LoadAppIcon() is { } icon) Icon = icon;

        var menu = new MenuStrip();
        var tools = new ToolStripMenuItem("Tools");
        // Each menu handler creates its dialog in a using block, so the dialog is disposed once
        // ShowDialog returns. Passing this makes the welcome window its owner. The flag chooses
        // parties (true) or products (false).
        tools.DropDownItems.Add("Saved Customers / Parties", null, (_, _) => { using var form = new MasterDataForm(true); form.ShowDialog(this); });
        tools.DropDownItems.Add("Saved Products", null, (_, _) => { using var form = new MasterDataForm(false); form.ShowDialog(this); });
        var help = new ToolStripMenuItem("Help");
        help.DropDownItems.Add("How This Works", null, (_, _) => { using var form = new HowThisWorksForm(); form.ShowDialog(this); });
        help.DropDownItems.Add(new ToolStripSeparator());
        help.DropDownItems.Add("About Shipping Documents Pro", null, (_, _) => { using var form = new AboutForm(); form.ShowDialog(this); });
        help.DropDownItems.Add("Register Software", null, (_, _) => { using var form = new RegistrationForm(); form.ShowDialog(this); });
        menu.Items.AddRange(new ToolStripItem[] { tools, help });
        Ui.ApplyAppMenuStyle(menu);
        MainMenuStrip = menu;

        var header = new Panel { Dock = DockStyle.Top, Height = 100, Padding = new Padding(32, 20, 32, 12), BackColor = Color.White };
        header.Controls.Add(new Label { Text = "Welcome to Shipping Documents Pro", Dock = DockStyle.Top, Height = 40, Font = new Font("Segoe UI Semibold", 21f, FontStyle.Bold), ForeColor = Color.FromArgb(18, 61, 98) });
        header.Controls.Add(new Label { Text = "Create or open a shipment file, then prepare every document it needs from one place.", Dock = DockStyle.Bottom, Height = 26, Font = new Font("Segoe UI", 10f), ForeColor = Color.FromArgb(84, 100, 116) });

        var actions = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 74, Padding = new Padding(32, 16, 32, 14), FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.FromArgb(248, 251, 255) };
        // The third argument is the width in pixels, and only New Shipment gets the filled primary
        // style. Sample Shipment bypasses the list and opens a generated shipment, which is stored
        // only if the editor returns OK.
        actions.Controls.Add(ActionButton("New Shipment", (_, _) => NewShipment(), 150, true));
        actions.Controls.Add(ActionButton("Open Shipment", (_, _) => OpenSelected(), 150));
        actions.Controls.Add(ActionButton("Sample Shipment", (_, _) => OpenEditor(TestDataFactory.CreateCompleteSample()), 172));
        actions.Controls.Add(ActionButton("Duplicate", (_, _) => DuplicateSelected(), 120));
        actions.Controls.Add(ActionButton("Delete", (_, _) => DeleteSelected(), 110));

        var listHost = new Panel { Dock = DockStyle.Fill, Padding = new Padding(32, 4, 32, 28), BackColor = Color.FromArgb(248, 251, 255) };
        var listCard = new Panel { Dock = DockStyle.Fill, Padding = new Padding(1), BackColor = Color.White };
        // Draws a one-pixel border, subtracting 1 so the right and bottom edges fall inside the
        // panel. The card's padding of 1 keeps the docked list from covering the border.
        listCard.Paint += (_, e) => { using var pen = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(pen, 0, 0, listCard.Width - 1, listCard.Height - 1); };
        var listTitle = new Label { Text = "Recent Shipments", Dock = DockStyle.Top, Height = 40, Padding = new Padding(14, 10, 0, 0), Font = new Font("Segoe UI Semibold", 12f, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        recentList.Columns.Add("Shipment", 260);
        recentList.Columns.Add("Consignee", 280);
        recentList.Columns.Add("Destination", 180);
        recentList.Columns.Add("Last Changed", 180);
        recentList.DoubleClick += (_, _) => OpenSelected();
        // This uses the same order rule as the form's own controls: the Fill list is added before
        // the Top title, so the title keeps its strip above the list.
        listCard.Controls.Add(recentList); listCard.Controls.Add(listTitle);
        listHost.Controls.Add(listCard);

        // The Fill list goes first so the docked bars and the menu, added after, claim their edges.
        Controls.Add(listHost); Controls.Add(actions); Controls.Add(header); Controls.Add(menu);
        RefreshShipments();
    }

    /// <summary>
    /// Rebuilds the list from scratch in the order LoadShipments returns. Each row keeps its
    /// Shipment in Tag, so later actions work on the object and not on the displayed text. Last
    /// Changed uses the culture's general short date and time format.
    /// </summary>
    private void RefreshShipments()
    {
        recentList.Items.Clear();
        foreach (var shipment in JsonStore.LoadShipments())
            recentList.Items.Add(new ListViewItem(new[] { shipment.DisplayName, shipment.Consignee.DisplayName, shipment.CountryOfDestination, shipment.ModifiedAt.ToString("g") }) { Tag = shipment });
    }

    /// <summary>
    /// Returns the Tag of the single selected row. With nothing selected it shows the prompt itself
    /// and returns null, so callers only test for null.
    /// </summary>
    private Shipment? SelectedShipment()
    {
        if (recentList.SelectedItems.Count > 0 && recentList.SelectedItems[0].Tag is Shipment shipment) return shipment;
        MessageBox.Show("Select a shipment first.", "Shipping Documents Pro");
        return null;
    }

    private void NewShipment()
    {
        var settings = JsonStore.LoadMasterData().Settings;
        // The number comes from the local clock to the minute, so at 14:05 it ends in "-1405". Two
        // shipments started in the same minute get the same number. Currency, weight unit and
        // exporter come from saved settings. The exporter is taken from Clone() and not from the
        // settings instance itself.
        OpenEditor(new Shipment { ShipmentNumber = $"SHP-{DateTime.Now:yyyyMMdd-HHmm}", Currency = settings.DefaultCurrency, WeightUnit = settings.DefaultWeightUnit, Exporter = settings.DefaultExporter.Clone() });
    }

    private void OpenSelected()
    {
        if (SelectedShipment() is { } shipment) OpenEditor(shipment);
    }

    private void DuplicateSelected()
    {
        // Returns quietly on null because SelectedShipment has already told the user.
        if (SelectedShipment() is not { } shipment) return;
        using var form = new DuplicateShipmentForm(shipment.DisplayName);
        if (form.ShowDialog(this) != DialogResult.OK) return;
        // The dialog's SelectedMode picks the clone method. Any mode other than the two named ones
        // falls through to the full CloneAsNew. Cancelling returns before this, and the copy is
        // stored only if the editor then returns OK.
        OpenEditor(form.SelectedMode switch
        {
            DuplicateShipmentMode.CustomerAndItems => shipment.CloneCustomerAndItemsAsNew(),
            DuplicateShipmentMode.CustomerOnly => shipment.CloneCustomerOnlyAsNew(),
            _ => shipment.CloneAsNew()
        });
    }

    private void DeleteSelected()
    {
        if (SelectedShipment() is not { } shipment) return;
        // Any answer but Yes, including closing the box, leaves the shipment in place.
        if (MessageBox.Show($"Delete {shipment.DisplayName}? This cannot be undone.", "Delete Shipment", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
        JsonStore.DeleteShipment(shipment);
        RefreshShipments();
    }

    /// <summary>
    /// The editor hands back the read Shipment on OK, and the window saves it; the list is
    /// refreshed however the editor closed.
    /// </summary>
    private void OpenEditor(Shipment shipment)
    {
        using (var editor = new ShipmentEditorForm(shipment))
        {
            // Shipment is read inside the using block, while the editor still exists. On any
            // result other than OK nothing is written.
            if (editor.ShowDialog(this) == DialogResult.OK) JsonStore.SaveShipment(editor.Shipment);
        }
        // This also runs after Cancel, so the list always shows what the store holds after the
        // editor closes.
        RefreshShipments();
    }

    /// <summary>
    /// Clips the button to a rounded rectangle of the given corner radius, rebuilt on every resize.
    /// </summary>
    private static void ApplyRoundedButton(Button button, int radius)
    {
        void Round()
        {
            // Each corner is a quarter arc in a square of side twice the radius. The arcs run
            // top-left from 180 degrees, top-right from 270, bottom-right from 0 and bottom-left
            // from 90, so the figure goes clockwise and CloseFigure joins the straight edges. With
            // radius 10 on a 150 by 42 button, the squares are 20 pixels and sit at x 0 or 130 and
            // y 0 or 22.
            var diameter = radius * 2;
            using var path = new GraphicsPath();
            path.AddArc(0, 0, diameter, diameter, 180, 90);
            path.AddArc(button.Width - diameter, 0, diameter, diameter, 270, 90);
            path.AddArc(button.Width - diameter, button.Height - diameter, diameter, diameter, 0, 90);
            path.AddArc(0, button.Height - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            // Each call replaces the Region, and painting and clicks outside the path are clipped.
            button.Region = new Region(path);
        }
        Round();
        // Called once for the current size and again on every Resize, because the arcs depend on
        // the button's width and height.
        button.Resize += (_, _) => Round();
    }

    private static Icon? LoadAppIcon()
    {
        try
        {
            // Looks for the icon in an Assets folder beside the executable, under the startup path
            // and under the working directory, and last beside the executable itself.
            var candidates = new[]
            {
                Path.Combine(AppContext.BaseDirectory, "Assets", "app-icon.ico"),
                Path.Combine(Application.StartupPath, "Assets", "app-icon.ico"),
                Path.Combine(Environment.CurrentDirectory, "Assets", "app-icon.ico"),
                Path.Combine(AppContext.BaseDirectory, "app-icon.ico")
            };

            // Where keeps only existing files, and the loop returns on the first one, so at most
            // one load is tried.
            foreach (var path in candidates.Where(File.Exists))
            {
                // If this file exists but fails to load, the exception skips the remaining
                // candidates and the method returns null.
                return new Icon(path);
            }
        }
        catch
        {
            // Window will fall back to the default application icon if the .ico cannot be loaded.
        }

        return null;
    }

    /// <summary>
    /// Starts from Ui.Button and sets height, font, flat colours, cursor and alignment. primary
    /// selects the filled blue set, otherwise the light set, and each set has its own hover and
    /// pressed colours.
    /// </summary>
    internal static Button ActionButton(string text, EventHandler click, int width, bool primary = false)
    {
        var button = Ui.Button(text, click, width);
        button.Height = 42;
        // The right margin of 12 spaces the buttons apart in the left-to-right action panel.
        button.Margin = new Padding(0, 0, 12, 0);
        button.Padding = new Padding(14, 0, 14, 0);
        button.Font = new Font("Segoe UI Semibold", 9.75f, FontStyle.Bold);
        button.FlatStyle = FlatStyle.Flat;
        button.FlatAppearance.BorderSize = 1;
        button.FlatAppearance.MouseDownBackColor = primary ? Color.FromArgb(23, 95, 189) : Color.FromArgb(229, 239, 252);
        button.FlatAppearance.MouseOverBackColor = primary ? Color.FromArgb(50, 126, 228) : Color.FromArgb(240, 247, 255);
        button.Cursor = Cursors.Hand;
        button.TextAlign = ContentAlignment.MiddleCenter;
        // AutoSize off keeps the given width and the 42 height, so the rounded region matches the
        // laid-out size.
        button.AutoSize = false;
        if (primary)
        {
            button.BackColor = Color.FromArgb(42, 114, 229);
            button.ForeColor = Color.White;
            button.FlatAppearance.BorderColor = Color.FromArgb(42, 114, 229);
        }
        else
        {
            button.BackColor = Color.FromArgb(246, 250, 255);
            button.ForeColor = Color.FromArgb(18, 58, 98);
            button.FlatAppearance.BorderColor = Color.FromArgb(180, 205, 232);
        }
        // Rounded only after the final size is set; the Resize hook recomputes it if layout
        // changes the size later.
        ApplyRoundedButton(button, 10);
        return button;
    }
}

/// <summary>
/// Edits saved parties or saved products, chosen by the constructor flag, in one grid whose columns
/// are generated from the bound type's public properties.
/// </summary>
public class MasterDataForm : Form
{
    private readonly bool parties;
    /// <summary>
    /// The loaded MasterData is kept so Save writes back the same object, and its Settings remain
    /// as loaded.
    /// </summary>
    private readonly MasterData data;
    private readonly BindingList<Party> partyList;
    private readonly BindingList<Product> productList;
    private readonly DataGridView grid = new() { Dock = DockStyle.Fill, AutoGenerateColumns = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

    public MasterDataForm(bool partiesMode)
    {
        parties = partiesMode;
        data = JsonStore.LoadMasterData();
        // Both lists are copied into BindingLists even though only one is shown, because Save
        // writes both back. The hidden one returns exactly its loaded contents.
        partyList = new BindingList<Party>(data.Parties.ToList());
        productList = new BindingList<Product>(data.Products.ToList());
        Text = parties ? "Customers / Parties" : "Products";
        Width = 1080; Height = 620; StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Build();
    }

    private void Build()
    {
        var header = new Label { Dock = DockStyle.Top, Height = 38, Padding = new Padding(10), Text = parties ? "Maintain reusable customers, consignees, forwarders and other parties." : "Maintain reusable products, HS codes, origins, units, prices and weights." };
        var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 48, FlowDirection = FlowDirection.RightToLeft };
        bottom.Controls.Add(Ui.Button("Save", (_,_) => Save(), 110));
        // Close does not save, so grid edits made since opening are discarded unless Save is
        // pressed first.
        bottom.Controls.Add(Ui.Button("Close", (_,_) => Close(), 110));
        // Same order rule as the welcome form: the Fill grid is added first, so the Top header and
        // Bottom button bar keep their edges.
        Controls.Add(grid); Controls.Add(header); Controls.Add(bottom);
        grid.DataSource = parties ? partyList : productList;
    }

    private void Save()
    {
        // EndEdit commits a cell still being edited, so its value reaches the BindingList before
        // the copy below.
        grid.EndEdit();
        data.Parties = partyList.ToList();
        data.Products = productList.ToList();
        JsonStore.SaveMasterData(data);
        // Reports OK to the owner before the form closes.
        DialogResult = DialogResult.OK;
        Close();
    }
}


/// <summary>
/// Shows where a PDF output was written and lets the user open the folder or the main PDF through
/// the shell.
/// </summary>
public sealed class PackageCreatedForm : Form
{
    private readonly string folder;
    private readonly string primaryPdf;

    public PackageCreatedForm(string folder, string primaryPdf, int fileCount, bool includedCover)
    {
        this.folder = folder;
        this.primaryPdf = primaryPdf;
        Text = "Shipping Package Created";
        Width = 620; Height = 340; MinimumSize = new Size(620, 340);
        MaximizeBox = false; MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5f); BackColor = Color.White;

        var header = new Panel { Dock = DockStyle.Top, Height = 88, Padding = new Padding(24, 18, 24, 12), BackColor = Color.FromArgb(244, 251, 246) };
        header.Controls.Add(new Label { Text = "PDF package created", Dock = DockStyle.Top, Height = 34, Font = new Font("Segoe UI Semibold", 18f, FontStyle.Bold), ForeColor = Color.FromArgb(39, 98, 58) });
        header.Controls.Add(new Label { Text = $"Created {fileCount} output file(s).", Dock = DockStyle.Bottom, Height = 26, ForeColor = Color.FromArgb(66, 92, 74) });

        // The cover sentence is shown only when primaryPdf ends with the combined-package suffix,
        // compared ignoring case. For example, "X-Shipping-Documents-Package.pdf" with
        // includedCover false gives the "without" sentence. Any other name, or a blank path, shows
        // the generic line and ignores includedCover.
        var coverLine = !string.IsNullOrWhiteSpace(primaryPdf) && primaryPdf.EndsWith("-Shipping-Documents-Package.pdf", StringComparison.OrdinalIgnoreCase)
            ? (includedCover
                ? "The combined PDF includes the shipment cover/contents page."
                : "The combined PDF was created without the shipment cover/contents page.")
            : "The selected document PDF is ready to open.";

        var body = new Label
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(26, 22, 26, 16),
            ForeColor = Color.FromArgb(55, 72, 90),
            Text = "Saved to:" + Environment.NewLine + folder + Environment.NewLine + Environment.NewLine + coverLine
        };

        // With RightToLeft flow the first button added sits at the right, so Close is rightmost
        // and Open PDF is leftmost.
        var actions = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 72, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(20, 14, 20, 10), BackColor = Color.White };
        var close = Ui.Button("Close", (_, _) => Close(), 96);
        Ui.StyleActionButton(close);
        var open = Ui.Button("Open Folder", (_, _) => OpenPath(folder), 120);
        Ui.StyleActionButton(open);
        var pdf = Ui.Button("Open PDF", (_, _) => { if (!string.IsNullOrWhiteSpace(primaryPdf)) OpenPath(primaryPdf); }, 112);
        Ui.StyleActionButton(pdf, true);
        // Enabled only if the file exists when the dialog is built. The click handler still checks
        // for a blank path.
        pdf.Enabled = !string.IsNullOrWhiteSpace(primaryPdf) && File.Exists(primaryPdf);
        actions.Controls.Add(close); actions.Controls.Add(open); actions.Controls.Add(pdf);

        Controls.Add(body); Controls.Add(actions); Controls.Add(header);
    }

    private static void OpenPath(string path)
    {
        // UseShellExecute hands the path to the shell, which opens a folder in the file browser or
        // a PDF in its registered viewer. Any exception shows the path in a message and is not
        // rethrown.
        try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }
        catch { MessageBox.Show("Could not open:\r\n" + path, "Shipping Documents Pro"); }
    }
}
