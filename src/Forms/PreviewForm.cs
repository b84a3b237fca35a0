using System.Diagnostics;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

/// <summary>
/// Shows one or more shipping documents stored as HTML files in an embedded browser, with controls
/// to step between them, print them and export the current document or the whole set to PDF.
/// </summary>
public class PreviewForm : Form
{
    /// <summary>
    /// Script errors raised by the rendered HTML are suppressed, so a faulty page does not open
    /// error dialogs over the preview.
    /// </summary>
    private readonly WebBrowser browser = new() { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
    /// <summary>
    /// htmlPath and documentName always describe the document now shown; ShowDocument overwrites
    /// both on every switch.
    /// </summary>
    private string htmlPath;
    private string documentName;
    private readonly bool printImmediately;
    /// <summary>
    /// Optional gate checked by RunOutput before every print, export or open action; when null,
    /// output is always allowed.
    /// </summary>
    private readonly Func<bool>? authorizeOutput;
    /// <summary>
    /// Stops the automatic print from running more than once per loaded document; ShowDocument
    /// clears it so a newly chosen document can print again.
    /// </summary>
    private bool printTriggered;
    private readonly List<PreviewDocumentItem> documents;
    private readonly string shipmentNumber;
    private readonly DateTime packageDate;
    private readonly Models.Shipment? packageShipment;
    private int currentIndex;
    /// <summary>
    /// Set while code changes the selector's index itself, so the SelectedIndexChanged handler does
    /// not reload the document.
    /// </summary>
    private bool changingSelection;
    private readonly Label documentTitle = new();
    private readonly Label documentMeta = new();
    private readonly Label statusChip = new();
    private readonly ComboBox documentSelector = new();
    private readonly Button previousButton = new();
    private readonly Button nextButton = new();
    /// <summary>
    /// Without navigationDocuments, the form builds a one-item list from path and name, keyed by
    /// currentKey or by the file name without its extension.
    /// </summary>
    public PreviewForm(string path, string name, bool printImmediately = false, Func<bool>? authorizeOutput = null, IReadOnlyList<PreviewDocumentItem>? navigationDocuments = null, string? currentKey = null, string? shipmentNumber = null, DateTime? packageDate = null, Models.Shipment? packageShipment = null)
    {
        htmlPath = path;
        documentName = name;
        this.printImmediately = printImmediately;
        this.authorizeOutput = authorizeOutput;
        // This placeholder can end up in PDF file names and is passed to the PDF layout as the
        // shipment number.
        this.shipmentNumber = string.IsNullOrWhiteSpace(shipmentNumber) ? "(not assigned)" : shipmentNumber!;
        this.packageDate = packageDate ?? DateTime.Today;
        this.packageShipment = packageShipment;
        // && binds tighter than ||, so an item matches on its key when currentKey is given, or on
        // its HtmlPath equal to path. FindIndex returns -1 when nothing matches, and Math.Max
        // turns that into 0. With three items and a currentKey that matches the second,
        // currentIndex is 1, and the path and name are replaced by that item's values. An empty
        // list leaves the arguments in place.
        documents = navigationDocuments?.ToList() ?? [new(currentKey ?? Path.GetFileNameWithoutExtension(path), name, path, "Preview")]; currentIndex = Math.Max(0, documents.FindIndex(d => !string.IsNullOrWhiteSpace(currentKey) && string.Equals(d.Key, currentKey, StringComparison.OrdinalIgnoreCase) || string.Equals(d.HtmlPath, path, StringComparison.OrdinalIgnoreCase))); if (currentIndex >= documents.Count) currentIndex = 0; if (documents.Count > 0) { htmlPath = documents[currentIndex].HtmlPath; documentName = documents[currentIndex].Name; }
        Text = (printImmediately ? "Print - " : "Preview - ") + documentName; Width = 1180; Height = 880; MinimumSize = new Size(900, 650); StartPosition = FormStartPosition.CenterParent; AutoScaleMode = AutoScaleMode.Dpi; Font = new Font("Segoe UI", 9.25f); BackColor = Color.FromArgb(248, 251, 255);
        BuildUi();
        PopulateDocumentSelector(); UpdateDocumentUi();
        // BeginInvoke queues Print to run after this handler returns, so printing starts once the
        // page has finished loading.
        browser.DocumentCompleted += (_, _) => { if (this.printImmediately && !printTriggered) { printTriggered = true; BeginInvoke(new Action(() => browser.Print())); } };
        // The first navigation happens only after the completion handler is attached, so the
        // immediate-print path cannot miss the first load.
        NavigateCurrent();
    }

    /// <summary>
    /// Builds four stacked regions: a header with title and status chip, a navigation bar, the
    /// browser card and an output button bar.
    /// </summary>
    private void BuildUi()
    {
        var header = new Panel { Dock = DockStyle.Top, Height = 118, BackColor = Color.White, Padding = new Padding(28, 18, 28, 14) };
        // Draws a one-pixel border plus a 6-pixel blue stripe down the left edge of the header.
        header.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(border, 0, 0, header.Width - 1, header.Height - 1); using var accent = new SolidBrush(Color.FromArgb(42, 114, 229)); e.Graphics.FillRectangle(accent, 0, 0, 6, header.Height); };
        var eyebrow = new Label { Text = "SHIPPING DOCUMENT PREVIEW", AutoSize = true, Location = new Point(24, 14), Font = new Font("Segoe UI Semibold", 8.5f, FontStyle.Bold), ForeColor = Color.FromArgb(42, 114, 229) };
        documentTitle.AutoSize = true; documentTitle.Location = new Point(28, 40); documentTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Bold); documentTitle.ForeColor = Color.FromArgb(20, 54, 84);
        documentMeta.AutoSize = true; documentMeta.Location = new Point(30, 82); documentMeta.Font = new Font("Segoe UI", 9.5f); documentMeta.ForeColor = Color.FromArgb(82, 100, 116);
        statusChip.AutoSize = true; statusChip.Anchor = AnchorStyles.Top | AnchorStyles.Right; statusChip.Font = new Font("Segoe UI Semibold", 9f, FontStyle.Bold); statusChip.Padding = new Padding(14, 7, 14, 7); statusChip.TextAlign = ContentAlignment.MiddleCenter;
        header.Controls.Add(eyebrow); header.Controls.Add(documentTitle); header.Controls.Add(documentMeta); header.Controls.Add(statusChip);
        // The chip is placed by hand rather than by layout, so it must be moved again whenever the
        // header width changes.
        header.Resize += (_, _) => PositionStatusChip(header);

        var navigationBar = new Panel { Dock = DockStyle.Top, Height = 70, BackColor = Color.White, Padding = new Padding(28, 14, 28, 12) };
        navigationBar.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(224, 231, 238)); e.Graphics.DrawLine(border, 0, navigationBar.Height - 1, navigationBar.Width, navigationBar.Height - 1); };
        // WrapContents is false, so the navigation controls stay on one row even when the window
        // is narrow.
        var navigationFlow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.Transparent, Padding = Padding.Empty };
        ConfigureButton(previousButton, "←  Previous", (_, _) => MoveDocument(-1), 112);
        ConfigureButton(nextButton, "Next  →", (_, _) => MoveDocument(1), 100);
        var documentLabel = new Label { Text = "Document", AutoSize = true, Font = new Font("Segoe UI Semibold", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(76, 92, 108), Margin = new Padding(8, 9, 8, 0) };
        documentSelector.Width = 360; documentSelector.Height = 36; documentSelector.DropDownStyle = ComboBoxStyle.DropDownList; documentSelector.Font = new Font("Segoe UI", 10f); documentSelector.Margin = new Padding(0, 3, 12, 0);
        // A user's choice in the selector goes through ShowDocument. Changes made by code are
        // skipped while changingSelection is set.
        documentSelector.SelectedIndexChanged += (_, _) => { if (!changingSelection && documentSelector.SelectedIndex >= 0) ShowDocument(documentSelector.SelectedIndex); };
        navigationFlow.Controls.Add(previousButton); navigationFlow.Controls.Add(nextButton); navigationFlow.Controls.Add(documentLabel); navigationFlow.Controls.Add(documentSelector);
        navigationBar.Controls.Add(navigationFlow);

        var viewerHost = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(28, 22, 28, 22) };
        var viewerCard = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(1) };
        viewerCard.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(214, 226, 238)); e.Graphics.DrawRectangle(border, 0, 0, viewerCard.Width - 1, viewerCard.Height - 1); };
        var viewerHeader = new Panel { Dock = DockStyle.Top, Height = 38, BackColor = Color.FromArgb(248, 251, 255), Padding = new Padding(14, 9, 14, 0) };
        viewerHeader.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(224, 232, 240)); e.Graphics.DrawLine(border, 0, viewerHeader.Height - 1, viewerHeader.Width, viewerHeader.Height - 1); };
        viewerHeader.Controls.Add(new Label { Text = "Rendered document", Dock = DockStyle.Left, AutoSize = true, Font = new Font("Segoe UI Semibold", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(45, 70, 96) });
        viewerHeader.Controls.Add(new Label { Text = "Preview reflects the document that will print or save to PDF.", Dock = DockStyle.Right, AutoSize = true, Font = new Font("Segoe UI", 8.75f), ForeColor = Color.FromArgb(100, 114, 128) });
        // The browser is added first and the header second. WinForms docks the later-added control
        // first, so the header takes the top strip and the browser fills the rest.
        viewerCard.Controls.Add(browser); viewerCard.Controls.Add(viewerHeader);
        viewerHost.Controls.Add(viewerCard);

        var outputBar = new Panel { Dock = DockStyle.Bottom, Height = 82, BackColor = Color.White, Padding = new Padding(28, 18, 28, 14) };
        outputBar.Paint += (_, e) => { using var border = new Pen(Color.FromArgb(224, 231, 238)); e.Graphics.DrawLine(border, 0, 0, outputBar.Width, 0); };
        var outputFlow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.Transparent, Padding = Padding.Empty };
        var preview = NewActionButton("Print Preview", (_, _) => RunOutput(() => browser.ShowPrintPreviewDialog()), 116);
        var print = NewActionButton("Print", (_, _) => RunOutput(() => browser.Print()), 88, true);
        var pdf = NewActionButton("Save PDF", (_, _) => RunOutput(SavePdf), 100);
        // Only shown for several documents; SavePackagePdf also falls back to a single-document
        // export when there is one.
        var packagePdf = NewActionButton("Save Package PDF", (_, _) => RunOutput(SavePackagePdf), 142); packagePdf.Visible = documents.Count > 1;
        var edge = NewActionButton("Open in Edge", (_, _) => RunOutput(OpenInEdge), 116);
        var close = NewActionButton("Close", (_, _) => Close(), 88);
        outputFlow.Controls.Add(preview); outputFlow.Controls.Add(print); outputFlow.Controls.Add(pdf); outputFlow.Controls.Add(packagePdf); outputFlow.Controls.Add(edge); outputFlow.Controls.Add(close);
        outputBar.Controls.Add(outputFlow);

        // The fill panel is added first and the header last. The header docks to the top first,
        // then the navigation bar below it and the output bar at the bottom, and the viewer takes
        // the space left.
        Controls.Add(viewerHost);
        Controls.Add(outputBar);
        Controls.Add(navigationBar);
        Controls.Add(header);
    }
    private static void ConfigureButton(Button button, string text, EventHandler click, int width)
    {
        // The white back color is assigned after the shared styling call, so it is the value left
        // on the navigation buttons.
        button.Text = text; button.Width = width; button.Height = 40; Ui.StyleActionButton(button, false); button.BackColor = Color.White; button.Margin = new Padding(0, 2, 10, 0); button.Click += click;
    }
    private static Button NewActionButton(string text, EventHandler click, int width, bool primary = false)
    {
        var button = Ui.Button(text, click, width);
        button.Height = 38;
        Ui.StyleActionButton(button, primary);
        return button;
    }

    private void PopulateDocumentSelector()
    {
        // The flag keeps the SelectedIndex assignment below from raising a document reload through
        // the selector handler.
        changingSelection = true;
        documentSelector.Items.Clear();
        foreach (var document in documents)
            documentSelector.Items.Add(document.Name);
        // -1 clears the selection when there are no documents.
        documentSelector.SelectedIndex = documents.Count == 0 ? -1 : currentIndex;
        changingSelection = false;
    }

    private void MoveDocument(int delta)
    {
        if (documents.Count <= 1)
            return;

        // The target index is clamped to the list. At index 2 of 3, delta +1 gives Min(2, 3) = 2,
        // which equals the current index, so nothing reloads.
        var next = Math.Max(0, Math.Min(documents.Count - 1, currentIndex + delta));
        if (next == currentIndex)
            return;

        ShowDocument(next);
    }

    /// <summary>
    /// Switches to a document in a fixed order: state first, then selector, labels and chip, then
    /// browser navigation. The labels read currentIndex, so it must be updated before
    /// UpdateDocumentUi runs.
    /// </summary>
    private void ShowDocument(int index)
    {
        if (index < 0 || index >= documents.Count)
            return;

        currentIndex = index;
        var document = documents[currentIndex];
        htmlPath = document.HtmlPath;
        documentName = document.Name;
        printTriggered = false;

        changingSelection = true;
        documentSelector.SelectedIndex = currentIndex;
        changingSelection = false;

        UpdateDocumentUi();
        NavigateCurrent();
    }

    /// <summary>
    /// Refreshes the title, the progress text, the status chip, the navigation button states and
    /// the window caption from the current document. An empty list falls back to documentName and
    /// the status "Preview".
    /// </summary>
    private void UpdateDocumentUi()
    {
        var document = documents.Count > 0 ? documents[currentIndex] : null;
        documentTitle.Text = document?.Name ?? documentName;
        // The counter is 1-based for display: currentIndex 1 of 3 documents reads "Document 2 of
        // 3".
        documentMeta.Text = documents.Count > 1
            ? $"Document {currentIndex + 1} of {documents.Count}  •  Review the document below, then print or save a PDF when ready."
            : "Review the document below, then print or save a PDF when ready.";

        var status = document?.Status ?? "Preview";
        statusChip.Text = status;
        switch (status)
        {
            case "Ready":
                statusChip.BackColor = Color.FromArgb(235, 248, 239);
                statusChip.ForeColor = Color.FromArgb(39, 98, 58);
                break;
            case "In Progress":
                statusChip.BackColor = Color.FromArgb(255, 247, 230);
                statusChip.ForeColor = Color.FromArgb(125, 88, 22);
                break;
            case "Not Started":
                statusChip.BackColor = Color.FromArgb(239, 244, 249);
                statusChip.ForeColor = Color.FromArgb(78, 96, 113);
                break;
            // Statuses not listed above share the neutral colors used for "Not Started".
            default:
                statusChip.BackColor = Color.FromArgb(239, 244, 249);
                statusChip.ForeColor = Color.FromArgb(78, 96, 113);
                break;
        }

        // Previous is disabled on the first item and Next on the last, so MoveDocument's clamping
        // is rarely reached from the buttons.
        previousButton.Enabled = documents.Count > 1 && currentIndex > 0;
        nextButton.Enabled = documents.Count > 1 && currentIndex < documents.Count - 1;
        documentSelector.Enabled = documents.Count > 1;
        Text = (printImmediately ? "Print - " : "Preview - ") + documentTitle.Text;

        // The chip's parent is the header once BuildUi has run. The null check in
        // PositionStatusChip covers a chip that has no panel parent.
        PositionStatusChip(statusChip.Parent as Panel);
    }

    private void PositionStatusChip(Panel? header)
    {
        if (header is null)
            return;

        // Right-aligns the chip 32 pixels from the edge and keeps it at least 24 pixels from the
        // left. For example, a 1100-pixel client width and a 90-pixel chip give a Left of 978.
        statusChip.Left = Math.Max(24, header.ClientSize.Width - statusChip.PreferredWidth - 32);
        statusChip.Top = 26;
    }

    private void NavigateCurrent()
    {
        // Missing or blank paths are ignored and the previous page stays visible. new Uri needs an
        // absolute path here and throws on a relative one.
        if (!string.IsNullOrWhiteSpace(htmlPath) && File.Exists(htmlPath)) browser.Navigate(new Uri(htmlPath));
    }
    private void RunOutput(Action action) { if (authorizeOutput == null || authorizeOutput()) action(); }
    /// <summary>
    /// Shell execution opens the HTML file with whatever application the system associates with its
    /// type.
    /// </summary>
    private void OpenInEdge() => Process.Start(new ProcessStartInfo(htmlPath) { UseShellExecute = true });
    /// <summary>
    /// Exports only the current document: it rewraps that document's HTML through the layout
    /// service, writes the result to a temporary file and converts that file to the chosen PDF
    /// path.
    /// </summary>
    private void SavePdf()
    {
        using SaveFileDialog dialog = new()
        {
            Filter = "PDF (*.pdf)|*.pdf",
            FileName = MakeSafeFileName(shipmentNumber + "-" + documentName) + ".pdf"
        };

        // Cancelling the dialog returns before any folder or temporary file is created.
        if (dialog.ShowDialog(this) != DialogResult.OK)
            return;

        AppPaths.EnsureFolders();

        var document = documents.Count > 0
            ? documents[currentIndex]
            : new PreviewDocumentItem("document", documentName, htmlPath, "");

        var sourceHtml = File.ReadAllText(document.HtmlPath);
        var navigationItems = documents
            .Select(d => (d.Key, d.Name))
            .ToList();

        // The full key/name list and the current index are passed along with the document, so the
        // layout receives the position of this document within the set.
        var pdfHtml = PdfLayoutService.BuildSingleDocumentHtml(
            sourceHtml,
            shipmentNumber,
            document.Name,
            currentIndex,
            navigationItems);

        // The GUID keeps temporary file names unique, so repeated or parallel exports do not
        // overwrite each other.
        var tempHtmlPath = Path.Combine(
            AppPaths.TempFolder,
            $"pdf-{document.Key}-{Guid.NewGuid():N}.html");

        File.WriteAllText(tempHtmlPath, pdfHtml);

        try
        {
            if (PdfExporter.TryConvertHtmlToPdf(tempHtmlPath, dialog.FileName, out var exportMessage))
            {
                MessageBox.Show(
                    "PDF created with consistent headers, spacing, and page numbering.",
                    "Shipping Documents Pro",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(exportMessage, "PDF Export");
            }
        }
        finally
        {
            // Failures when deleting the temporary file are swallowed, so cleanup cannot hide the
            // export result already shown.
            try
            {
                if (File.Exists(tempHtmlPath))
                    File.Delete(tempHtmlPath);
            }
            catch
            {
            }
        }
    }
    /// <summary>
    /// Exports every document as one PDF built from the combined HTML that the layout service
    /// produces for the whole set.
    /// </summary>
    private void SavePackagePdf()
    {
        // With one document or none, this behaves exactly like Save PDF, including that method's
        // own file name.
        if (documents.Count <= 1) { SavePdf(); return; }
        using SaveFileDialog dialog = new() { Filter = "PDF (*.pdf)|*.pdf", FileName = MakeSafeFileName(shipmentNumber + "-Shipping-Documents-Package") + ".pdf" };
        if (dialog.ShowDialog(this) != DialogResult.OK) return;
        AppPaths.EnsureFolders();
        // The HTML of every document is read before layout, so each HtmlPath must point to an
        // existing file.
        var documentsForPdf = documents
            .Select(d => new PdfLayoutDocument(d.Key, d.Name, File.ReadAllText(d.HtmlPath), d.Status))
            .ToList();
        // A full shipment object selects the shipment-based overload; otherwise only the number
        // and package date are passed.
        var html = packageShipment is null
            ? PdfLayoutService.BuildPackageHtml(shipmentNumber, packageDate, documentsForPdf)
            : PdfLayoutService.BuildPackageHtml(packageShipment, documentsForPdf);
        var tempHtmlPath = Path.Combine(AppPaths.TempFolder, $"pdf-package-{Guid.NewGuid():N}.html");
        File.WriteAllText(tempHtmlPath, html);
        try
        {
            if (PdfExporter.TryConvertHtmlToPdf(tempHtmlPath, dialog.FileName, out var message))
                MessageBox.Show("Package PDF created with a polished shipment cover, document readiness summary, professional contents layout, clickable navigation, consistent headers, and page numbering.", "Shipping Documents Pro", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else MessageBox.Show(message, "PDF Export");
        }
        finally
        {
            try { if (File.Exists(tempHtmlPath)) File.Delete(tempHtmlPath); }
            catch { }
        }
    }
    /// <summary>
    /// Replaces each character that is invalid in file names, and each space, with a hyphen. For
    /// example, "SH 01/Invoice" becomes "SH-01-Invoice".
    /// </summary>
    private static string MakeSafeFileName(string value)
    {
        foreach (var c in Path.GetInvalidFileNameChars()) value = value.Replace(c, '-');
        return value.Replace(' ', '-');
    }
}
