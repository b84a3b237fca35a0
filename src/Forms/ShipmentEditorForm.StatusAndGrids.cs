/*
 * Works out how ready each shipping document is, keeps the review list up to date, and sets up the
 * items, charges and VGM grids of the shipment editor. DocumentStatus sorts each catalog document
 * into Ready, In Progress or Not Started. It does this from DocumentRequirements.MissingFields
 * plus the DocumentStarted check, and both RefreshReviewList and GetDocumentStatusCounts use that
 * result. AutoSave reads the form back into Shipment, saves it through JsonStore and then
 * refreshes the sidebar and review list. FixMissingSelected and ConfirmIncompleteDocuments use the
 * same missing-field lists to send the user to RenderPage for an incomplete document.
 */
using System.Diagnostics;
using System.Drawing.Drawing2D;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Tells a document whose required fields are still missing apart from one nobody has begun: it
    /// returns true once any field tied to that document has a value. Unknown keys fall to the
    /// default arm and return false.
    /// </summary>
    private bool DocumentStarted(string key)
    {
        // A party counts as begun when its company name, contact name or first address line is not
        // blank; its other fields are ignored here.
        bool PartyStarted(Party p) => !string.IsNullOrWhiteSpace(p.CompanyName) || !string.IsNullOrWhiteSpace(p.ContactName) || !string.IsNullOrWhiteSpace(p.Address1);
        // The string switch is case-sensitive, so keys must match DocumentCatalog keys exactly.
        // Example: a mode of "air" still equals "Air" under OrdinalIgnoreCase, so the air waybill
        // worksheet counts as started by the mode alone.
        return key switch
        {
            "commercial-invoice" => !string.IsNullOrWhiteSpace(Shipment.InvoiceNumber) || Shipment.Items.Count > 0 || PartyStarted(Shipment.Consignee),
            "packing-list" => Shipment.TotalPackages > 0 || Shipment.GrossWeight > 0 || Shipment.Items.Count > 0,
            "pro-forma-invoice" => !string.IsNullOrWhiteSpace(Shipment.ProFormaNumber),
            "certificate-of-origin" => !string.IsNullOrWhiteSpace(Shipment.CertifierName) || Shipment.Items.Any(i => !string.IsNullOrWhiteSpace(i.CountryOfOrigin)),
            "usmca-certification" => !string.IsNullOrWhiteSpace(Shipment.CertifierName) || !string.IsNullOrWhiteSpace(Shipment.UsmcaOriginCriterion) || PartyStarted(Shipment.Producer) || PartyStarted(Shipment.Importer),
            "shippers-letter" => !string.IsNullOrWhiteSpace(Shipment.USPPIEIN) || !string.IsNullOrWhiteSpace(Shipment.ITN) || PartyStarted(Shipment.ForwardingAgent),
            "inland-bill-of-lading" => !string.IsNullOrWhiteSpace(Shipment.CarrierName) || !string.IsNullOrWhiteSpace(Shipment.TrackingNumber),
            "air-waybill-worksheet" => string.Equals(Shipment.ModeOfTransport, "Air", StringComparison.OrdinalIgnoreCase) || !string.IsNullOrWhiteSpace(Shipment.VesselFlight),
            "ocean-bill-of-lading-worksheet" => string.Equals(Shipment.ModeOfTransport, "Ocean", StringComparison.OrdinalIgnoreCase) || !string.IsNullOrWhiteSpace(Shipment.BookingNumber),
            "aes-eei-filing" => !string.IsNullOrWhiteSpace(Shipment.USPPIEIN) || !string.IsNullOrWhiteSpace(Shipment.ITN) || !string.IsNullOrWhiteSpace(Shipment.EEIStatus) || !string.IsNullOrWhiteSpace(Shipment.EEICitation) || !string.IsNullOrWhiteSpace(Shipment.ExportInformationCode),
            "aes-authorization" => !string.IsNullOrWhiteSpace(Shipment.AesAuthorizationSignerName) || PartyStarted(Shipment.ForwardingAgent),
            "vgm-declaration" => Shipment.VgmContainers.Count > 0 || !string.IsNullOrWhiteSpace(Shipment.VgmAuthorizedPerson),
            "fta-certification" => !string.IsNullOrWhiteSpace(Shipment.FtaAgreementName) || Shipment.Items.Any(i => i.FtaQualified),
            "shipment-summary" => Shipment.Items.Count > 0 || PartyStarted(Shipment.Exporter) || PartyStarted(Shipment.Consignee),
            _ => false
        };
    }

    /// <summary>
    /// Saves the current form state and refreshes the status displays after a successful save.
    /// </summary>
    private void AutoSave()
    {
        // Does nothing until data has been loaded, so the defaults present during initial
        // population are never saved, and does nothing once the form is disposed.
        if (!dataLoaded || IsDisposed) return;
        // Any exception from reading, saving or refreshing is swallowed and only changes the label
        // text. Shipment may already hold the values ReadShipment copied in.
        try
        {
            // Control values must be copied into Shipment first, so that the saved file and the
            // recomputed statuses match what is on screen.
            ReadShipment();
            // A shipment without a number is not written, and the label, sidebar and review list
            // are left unchanged.
            if (string.IsNullOrWhiteSpace(Shipment.ShipmentNumber)) return;
            JsonStore.SaveShipment(Shipment);
            // Shows the local time in 12-hour form, for example "Autosaved 3:07 PM".
            autosaveLabel.Text = $"Autosaved {DateTime.Now:h:mm tt}";
            UpdateSidebar();
            RefreshReviewList();
        }
        catch { autosaveLabel.Text = "Autosave retrying…"; }
    }

    private void ConfigureItemsGrid()
    {
        itemsGrid.Dock = DockStyle.Fill; itemsGrid.AllowUserToAddRows = true;
        // Totals are recomputed on every cell change and row removal, including the cell writes
        // made by TryFillSavedProduct.
        itemsGrid.CellValueChanged += (_, _) => UpdateTotals();
        itemsGrid.RowsRemoved += (_, _) => UpdateTotals();
        itemsGrid.EditingControlShowing += ItemsGrid_EditingControlShowing;
        // Filling from a saved product happens only after the edit is committed, so partial typing
        // never triggers a lookup; it is posted so a row typed into the new row is committed first.
        itemsGrid.CellEndEdit += (_, e) => itemsGrid.BeginInvoke(new Action(() => TryFillSavedProduct(e.RowIndex, e.ColumnIndex)));
        Ui.StyleDataGrid(itemsGrid);
        // The checkbox column is added first, so it is column 0. The Name values below are the
        // keys other code uses to look up cells, and the headers are only display text.
        itemsGrid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "FtaQualified", HeaderText = "FTA Qualifies", Width = 85 });
        foreach (var (name, header) in new[] { ("ProductCode", "Product Code"), ("Description", "Description"), ("HSCode", "HS Code"), ("ScheduleB", "Schedule B / HTS"), ("CountryOfOrigin", "Origin"), ("Quantity", "Qty"), ("Unit", "Unit"), ("UnitPrice", "Unit Price"), ("GrossWeight", "Gross Wt"), ("NetWeight", "Net Wt"), ("PackageCount", "Pkgs"), ("PackageType", "Package Type"), ("MarksNumbers", "Marks / Numbers"), ("OriginCriterion", "Origin Criterion") }) itemsGrid.Columns.Add(name, header);
        itemsGrid.Columns["Description"]!.Width = 250;
        itemsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
    }

    /// <summary>
    /// The grid reuses one TextBox editing control across cells, so autocomplete is switched off
    /// first for every cell. Without this reset, product suggestions would carry over into
    /// unrelated columns.
    /// </summary>
    private void ItemsGrid_EditingControlShowing(object? sender, DataGridViewEditingControlShowingEventArgs e)
    {
        if (e.Control is not TextBox textBox || itemsGrid.CurrentCell is null) return;
        textBox.AutoCompleteMode = AutoCompleteMode.None;
        textBox.AutoCompleteSource = AutoCompleteSource.None;
        textBox.AutoCompleteCustomSource = new AutoCompleteStringCollection();
        var columnName = itemsGrid.Columns[itemsGrid.CurrentCell.ColumnIndex].Name;
        // Only the product code and description columns get suggestions.
        if (columnName != "ProductCode" && columnName != "Description") return;
        // Master data is reloaded each time an editor opens, so newly saved products appear
        // without reopening the form.
        var data = JsonStore.LoadMasterData();
        IEnumerable<string> values = columnName == "ProductCode" ? data.Products.Select(p => p.ProductCode) : data.Products.Select(p => p.Description);
        var source = new AutoCompleteStringCollection();
        // Blank values are dropped and duplicates that differ only in case are collapsed, with the
        // first spelling kept.
        source.AddRange(values.Where(v => !string.IsNullOrWhiteSpace(v)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray());
        textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
        textBox.AutoCompleteCustomSource = source;
    }

    /// <summary>
    /// Runs after an edit is committed, through the posted call set up in ConfigureItemsGrid, and
    /// fills the row from the first saved product whose code or description matches the entered
    /// text.
    /// </summary>
    private void TryFillSavedProduct(int rowIndex, int columnIndex)
    {
        // By the time the posted call runs, the row may have been removed, so the indices are
        // checked against the current grid.
        if (rowIndex < 0 || rowIndex >= itemsGrid.Rows.Count || columnIndex < 0) return;
        // The placeholder new row is skipped because it holds no committed data.
        var row = itemsGrid.Rows[rowIndex]; if (row.IsNewRow) return;
        var columnName = itemsGrid.Columns[columnIndex].Name;
        if (columnName != "ProductCode" && columnName != "Description") return;
        var entered = Convert.ToString(row.Cells[columnIndex].Value)?.Trim();
        if (string.IsNullOrWhiteSpace(entered)) return;
        // Matching ignores case and checks either field. Typing "widget-a" in either column
        // matches a product coded "WIDGET-A", and the first matching product wins.
        var match = JsonStore.LoadMasterData().Products.FirstOrDefault(p => string.Equals(p.ProductCode, entered, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Description, entered, StringComparison.OrdinalIgnoreCase));
        if (match is null) return;
        // Overwrites these eight cells even if the user typed values into them. Schedule B,
        // package, marks, origin criterion and FTA cells keep their values.
        row.Cells["ProductCode"].Value = match.ProductCode; row.Cells["Description"].Value = match.Description; row.Cells["HSCode"].Value = match.HSCode; row.Cells["CountryOfOrigin"].Value = match.CountryOfOrigin; row.Cells["Unit"].Value = match.Unit; row.Cells["UnitPrice"].Value = match.UnitPrice; row.Cells["GrossWeight"].Value = match.GrossWeight; row.Cells["NetWeight"].Value = match.NetWeight;
        // Quantity becomes 1 only when it is blank, unparsable, zero or negative, so "3" is kept
        // and "abc" or "0" becomes 1. Parsing uses the current culture.
        if (!decimal.TryParse(Convert.ToString(row.Cells["Quantity"].Value), out var quantity) || quantity <= 0) row.Cells["Quantity"].Value = 1;
        // Recomputed once more after all the writes, so the totals reflect the fully filled row.
        UpdateTotals();
    }

    /// <summary>
    /// Charges grid has two columns, description and amount. Totals track both edits and row
    /// removals, as in the items grid.
    /// </summary>
    private void ConfigureChargesGrid()
    {
        chargesGrid.Dock = DockStyle.Fill; chargesGrid.AllowUserToAddRows = true;
        Ui.StyleDataGrid(chargesGrid); chargesGrid.Columns.Add("Description", "Charge Description"); chargesGrid.Columns.Add("Amount", "Amount"); chargesGrid.Columns[0].Width = 320;
        chargesGrid.CellValueChanged += (_, _) => UpdateTotals(); chargesGrid.RowsRemoved += (_, _) => UpdateTotals();
    }

    private void ConfigureVgmGrid()
    {
        vgmGrid.Dock = DockStyle.Fill; vgmGrid.AllowUserToAddRows = true;
        Ui.StyleDataGrid(vgmGrid); vgmGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        vgmGrid.Columns.Add("ContainerNumber", "Container Number");
        vgmGrid.Columns.Add("SealNumber", "Seal Number");
        vgmGrid.Columns.Add("VerifiedGrossMass", "Verified Gross Mass");
        // These combo cells accept only the listed strings. Any other value put in them causes
        // DataGridView to raise its DataError event.
        vgmGrid.Columns.Add(new DataGridViewComboBoxColumn { Name = "WeightUnit", HeaderText = "Unit", DataSource = new[] { "KG", "LB" }, FlatStyle = FlatStyle.Flat });
        vgmGrid.Columns.Add(new DataGridViewComboBoxColumn { Name = "VerificationMethod", HeaderText = "Method 1 / 2", DataSource = new[] { "Method 1", "Method 2" }, FlatStyle = FlatStyle.Flat });
        vgmGrid.Columns.Add("TareMass", "Tare Mass");
        vgmGrid.Columns.Add("Notes", "Notes");
        vgmGrid.Columns["ContainerNumber"]!.FillWeight = 120;
        vgmGrid.Columns["Notes"]!.FillWeight = 180;
        // Fires when the user starts a new row, so each new container row begins with KG and
        // Method 1.
        vgmGrid.DefaultValuesNeeded += (_, e) => {
            e.Row.Cells["WeightUnit"].Value = "KG";
            e.Row.Cells["VerificationMethod"].Value = "Method 1";
        };
    }

    /// <summary>
    /// Wraps vgmGrid in a white card with a title and an explanatory note.
    /// </summary>
    private Control VgmSection()
    {
        var card = new Panel { Height = 306, Tag = "page-width", Padding = new Padding(18), BackColor = Color.White };
        // Draws a one-pixel border and a six-pixel accent stripe on the left. The minus one keeps
        // the right and bottom edges inside the panel.
        card.Paint += (_, e) =>
        {
            using var border = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(border, 0, 0, card.Width - 1, card.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, card.Height);
        };
        var title = new Label { Text = "Packed Containers / Verified Gross Mass", Dock = DockStyle.Top, Height = 28, Font = new Font("Segoe UI Semibold", 14, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) };
        var note = new Label { Text = "Enter one row per packed container. Method 1 = weigh the packed container. Method 2 = weigh cargo/packages/securing material and add container tare mass using an approved certified method.", Dock = DockStyle.Top, Height = 40, ForeColor = Color.FromArgb(84, 100, 116), Font = new Font("Segoe UI", 8.8f) };
        // Docked controls added later are laid out first, so the title sits at the very top, the
        // note sits below it, and the grid fills the remaining space.
        card.Controls.Add(vgmGrid); card.Controls.Add(note); card.Controls.Add(title);
        SizeFlowControl(card);
        return card;
    }

    private void ConfigureReviewList()
    {
        reviewList.Dock = DockStyle.Fill;
        reviewList.View = View.Details;
        reviewList.FullRowSelect = true;
        reviewList.GridLines = false;
        reviewList.HideSelection = false;
        reviewList.CheckBoxes = true;
        reviewList.MultiSelect = false;
        reviewList.BorderStyle = BorderStyle.None;
        reviewList.BackColor = Color.White;
        reviewList.ForeColor = Color.FromArgb(45, 60, 74);
        reviewList.Font = new Font("Segoe UI", 9.5F);
        reviewList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        reviewList.SmallImageList = reviewRowImages;
        // A single blank image is added only once, so the ImageIndex 0 given to every item in
        // LoadReviewSelections always refers to an existing image.
        if (reviewRowImages.Images.Count == 0) reviewRowImages.Images.Add(new Bitmap(1, 34));
        reviewList.Columns.Add("Document", 390);
        reviewList.Columns.Add("Status", 145);
        reviewList.Columns.Add("Missing / Notes", 575);
        // Double-clicking a row previews the selected document.
        reviewList.DoubleClick += (_, _) => PreviewReviewSelected();
    }

    /// <summary>
    /// Rebuilds the list in catalog order and checks the documents saved in SelectedDocumentKeys,
    /// comparing keys case-insensitively.
    /// </summary>
    private void LoadReviewSelections()
    {
        reviewList.Items.Clear();
        var selected = new HashSet<string>(Shipment.SelectedDocumentKeys ?? [], StringComparer.OrdinalIgnoreCase);
        // If no selection was saved (null or empty), the commercial invoice, packing list and
        // shipment summary are checked by default.
        if (selected.Count == 0) { selected.Add("commercial-invoice"); selected.Add("packing-list"); selected.Add("shipment-summary"); }
        // Two empty subitems are created as placeholders for the Status and Missing / Notes
        // columns, and RefreshReviewList fills them in.
        foreach (var doc in DocumentCatalog.All) reviewList.Items.Add(new ListViewItem(doc.Name) { Tag = doc, Checked = selected.Contains(doc.Key), ImageIndex = 0 }).SubItems.AddRange(["", ""]);
        RefreshReviewList();
    }

    /// <summary>
    /// A document is Ready exactly when no required field is missing, whatever DocumentStarted
    /// says. Only when fields are missing does DocumentStarted choose between the two other states.
    /// </summary>
    private string DocumentStatus(string key)
    {
        var missing = DocumentRequirements.MissingFields(Shipment, key);
        if (missing.Count == 0) return "Ready";
        return DocumentStarted(key) ? "In Progress" : "Not Started";
    }

    /// <summary>
    /// Counts cover every document in the catalog, not just the checked ones, and any status other
    /// than Ready or In Progress counts as not started.
    /// </summary>
    private (int Ready, int InProgress, int NotStarted) GetDocumentStatusCounts()
    {
        var ready = 0; var progress = 0; var notStarted = 0;
        foreach (var doc in DocumentCatalog.All)
        {
            switch (DocumentStatus(doc.Key))
            {
                case "Ready": ready++; break;
                case "In Progress": progress++; break;
                default: notStarted++; break;
            }
        }
        return (ready, progress, notStarted);
    }

    private void RefreshReviewList()
    {
        // Builds the list on first use, so callers such as AutoSave can refresh before the list
        // has ever been loaded.
        if (reviewList.Items.Count == 0) LoadReviewSelections();
        foreach (ListViewItem item in reviewList.Items)
        {
            if (item.Tag is not DocumentDefinition def) continue;
            // Lists at most six field names. Eight missing fields, for example, show six names
            // followed by "…".
            var missing = DocumentRequirements.MissingFields(Shipment, def.Key);
            var status = DocumentStatus(def.Key);
            item.SubItems[1].Text = status;
            item.SubItems[2].Text = status switch
            {
                "Ready" => DocumentRequirements.UsageNote(def.Key),
                "In Progress" => $"Still needed: {string.Join(", ", missing.Take(6))}{(missing.Count > 6 ? "…" : "")}",
                _ => $"Required: {string.Join(", ", missing.Take(6))}{(missing.Count > 6 ? "…" : "")}"
            };
            // Row colours follow the status: green for Ready, amber for In Progress, plain for Not
            // Started.
            if (status == "Ready")
            {
                item.BackColor = Color.FromArgb(244, 251, 246); item.ForeColor = Color.FromArgb(42, 92, 57);
                item.SubItems[1].ForeColor = Color.FromArgb(39, 98, 58);
            }
            else if (status == "In Progress")
            {
                item.BackColor = Color.FromArgb(255, 250, 239); item.ForeColor = Color.FromArgb(96, 73, 31);
                item.SubItems[1].ForeColor = Color.FromArgb(125, 88, 22);
            }
            else
            {
                item.BackColor = Color.White; item.ForeColor = Color.FromArgb(57, 70, 83);
                item.SubItems[1].ForeColor = Color.FromArgb(88, 102, 118);
            }
        }
    }

    /// <summary>
    /// Checks or unchecks every document in the list.
    /// </summary>
    private void SetReviewChecks(bool value) { foreach (ListViewItem item in reviewList.Items) item.Checked = value; }

    /// <summary>
    /// Chooses a document that still needs information and opens its form after listing what is
    /// missing.
    /// </summary>
    private void FixMissingSelected()
    {
        // Reads the form first so the missing-field lists include edits that have not been saved
        // yet.
        ReadShipment();
        ListViewItem? selected = null;
        // The highlighted row is used only if it still has missing fields. Otherwise the first
        // checked document with missing fields is taken.
        if (reviewList.SelectedItems.Count > 0 && reviewList.SelectedItems[0].Tag is DocumentDefinition def && DocumentRequirements.MissingFields(Shipment, def.Key).Count > 0)
            selected = reviewList.SelectedItems[0];
        selected ??= reviewList.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Checked && i.Tag is DocumentDefinition d && DocumentRequirements.MissingFields(Shipment, d.Key).Count > 0);
        if (selected?.Tag is not DocumentDefinition target)
        {
            MessageBox.Show("Select a document that needs information first.", "Fix Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        var missing = DocumentRequirements.MissingFields(Shipment, target.Key);
        if (missing.Count == 0)
        {
            MessageBox.Show($"{target.Name} is ready. No required information is missing.", "Fix Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        MessageBox.Show($"{target.Name} still needs:{Environment.NewLine}{Environment.NewLine}• {string.Join(Environment.NewLine + "• ", missing)}{Environment.NewLine}{Environment.NewLine}The form will open so you can complete these fields.", "Fix Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        // Opens the document's form page so the listed fields can be completed.
        RenderPage(target.Key);
    }

    /// <summary>
    /// Returns true when the caller should go ahead with the action, either because every document
    /// is complete or because the user chose a draft. Unlike FixMissingSelected, it does not call
    /// ReadShipment first.
    /// </summary>
    private bool ConfirmIncompleteDocuments(IReadOnlyList<DocumentDefinition> documents, string actionName)
    {
        var incomplete = documents.Select(d => new { Doc = d, Missing = DocumentRequirements.MissingFields(Shipment, d.Key) }).Where(x => x.Missing.Count > 0).ToList();
        if (incomplete.Count == 0) return true;
        // Shows at most five documents with up to four field names each. With seven incomplete
        // documents, five lines appear, followed by "and 2 more document(s)".
        var preview = string.Join(Environment.NewLine, incomplete.Take(5).Select(x => $"• {x.Doc.Name}: {string.Join(", ", x.Missing.Take(4))}{(x.Missing.Count > 4 ? "…" : "")}"));
        if (incomplete.Count > 5) preview += $"{Environment.NewLine}• and {incomplete.Count - 5} more document(s)";
        var result = MessageBox.Show($"Some selected documents are not ready for final output:{Environment.NewLine}{Environment.NewLine}{preview}{Environment.NewLine}{Environment.NewLine}Yes = open the first incomplete form{Environment.NewLine}No = continue and create a draft {actionName}{Environment.NewLine}Cancel = return to Review & Print", "Missing Required Information", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
        // Yes opens the first incomplete form and returns false so the caller stops. No returns
        // true for a draft, and Cancel or closing the dialog returns false.
        if (result == DialogResult.Yes) { RenderPage(incomplete[0].Doc.Key); return false; }
        return result == DialogResult.No;
    }
}
