/*
 * Runs the editor's preview, print and PDF package commands, and copies a shipment model into the
 * form's controls. Each output command first calls ReadShipment to pull control values into
 * Shipment. It then takes its target document from the review list, using the first selected row
 * or else the first checked row, or from currentKey looked up in DocumentCatalog.All. Printing and
 * package generation go through UseEvaluationOutput before producing output. LoadShipment works in
 * the opposite direction, filling every control from Shipment and then recomputing totals.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Builds the preview's navigation set from the checked rows, with the target moved to the
    /// front if it is not among them; with A and B checked and unchecked C selected, the set
    /// becomes C, A, B.
    /// </summary>
    private void PreviewReviewSelected()
    {
        ReadShipment();
        var selected = reviewList.SelectedItems.Count > 0 ? reviewList.SelectedItems[0] : reviewList.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Checked);
        if (selected?.Tag is not DocumentDefinition doc) { MessageBox.Show("Select a document first."); return; }
        
        var docs = reviewList.Items.Cast<ListViewItem>().Where(i => i.Checked && i.Tag is DocumentDefinition).Select(i => (DocumentDefinition)i.Tag!).ToList();
        if (docs.Count == 0) docs.Add(doc); // fallback to at least the selected one
        // Needed when the target is selected but unchecked; PreviewDocument needs the target key
        // inside the list it receives.
        if (!docs.Any(d => d.Key == doc.Key)) docs.Insert(0, doc);
        
        PreviewDocument(doc, docs);
    }

    /// <summary>
    /// Only switches the visible page to the document's key, so it skips ReadShipment.
    /// </summary>
    private void GoToReviewSelected()
    {
        var selected = reviewList.SelectedItems.Count > 0 ? reviewList.SelectedItems[0] : reviewList.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Checked);
        if (selected?.Tag is DocumentDefinition doc) RenderPage(doc.Key);
        else MessageBox.Show("Select a document first.");
    }

    private void PrintReviewSelected()
    {
        ReadShipment();
        var selected = reviewList.SelectedItems.Count > 0 ? reviewList.SelectedItems[0] : reviewList.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Checked);
        if (selected?.Tag is not DocumentDefinition doc) { MessageBox.Show("Select a document first."); return; }
        // If ConfirmIncompleteDocuments returns false, nothing prints and no evaluation use is
        // spent, because UseEvaluationOutput only runs inside PrintDocument.
        if (!ConfirmIncompleteDocuments(new[] { doc }, "printout")) return;

        PrintDocument(doc);
    }

    private void PreviewCurrent()
    {
        // "review" is the key of the review page, which has no catalog entry, so the review list
        // decides which document is meant.
        if (currentKey == "review") { PreviewReviewSelected(); return; }
        var doc = DocumentCatalog.All.FirstOrDefault(d => d.Key == currentKey);
        if (doc == null) { MessageBox.Show("Choose a form from the left side first."); return; }
        PreviewDocument(doc);
    }

    private void PrintCurrent()
    {
        if (currentKey == "review") { PrintReviewSelected(); return; }
        var doc = DocumentCatalog.All.FirstOrDefault(d => d.Key == currentKey);
        if (doc == null) { MessageBox.Show("Choose a form from the left side first."); return; }
        PrintDocument(doc);
    }

    /// <summary>
    /// Writes a temp HTML preview for every document in the navigation set, defaulting to the whole
    /// catalog, so the preview dialog can page between them. UseEvaluationOutput is handed over as
    /// a method group rather than called, so opening a preview spends no evaluation use.
    /// </summary>
    private void PreviewDocument(DocumentDefinition doc, IReadOnlyList<DocumentDefinition>? navigationDocuments = null)
    {
        ReadShipment();

        var docs = (navigationDocuments ?? DocumentCatalog.All).ToList();
        // Guarantees the target is in the list, so the First call below cannot throw.
        if (!docs.Any(d => d.Key == doc.Key)) docs.Insert(0, doc);

        var items = docs.Select(d => new PreviewDocumentItem(
            d.Key,
            d.Name,
            DocumentService.WriteTempPreview(Shipment, d),
            DocumentStatus(d.Key))).ToList();

        var current = items.First(i => i.Key == doc.Key);
        using var preview = new PreviewForm(current.HtmlPath, current.Name, false, UseEvaluationOutput, items, current.Key, Shipment.ShipmentNumber, Shipment.DocumentDate, Shipment);
        preview.ShowDialog(this);
        // Runs after the modal dialog closes; the dialog was given the live Shipment object.
        UpdateSidebar();
    }

    private void PrintDocument(DocumentDefinition doc)
    {
        ReadShipment();
        // Spends an evaluation use before the dialog opens. It passes true where PreviewDocument
        // passes false, and no callback or item list, so only this one document is shown.
        if (!UseEvaluationOutput()) return;
        using var preview = new PreviewForm(DocumentService.WriteTempPreview(Shipment, doc), doc.Name, true, null, null, doc.Key, Shipment.ShipmentNumber, Shipment.DocumentDate, Shipment);
        preview.ShowDialog(this);
        UpdateSidebar();
    }

    private void GenerateSelected()
    {
        ReadShipment();
        // Only checked rows count here; a selected but unchecked row is ignored.
        var docs = reviewList.Items.Cast<ListViewItem>().Where(i => i.Checked && i.Tag is DocumentDefinition).Select(i => (DocumentDefinition)i.Tag!).ToList();
        if (docs.Count == 0) { MessageBox.Show("Check at least one document first."); return; }
        if (!ConfirmIncompleteDocuments(docs, "PDF package")) return;
        // The chosen keys and the modified time are saved before the folder dialog opens, so they
        // are kept even if the user cancels.
        Shipment.SelectedDocumentKeys = docs.Select(d => d.Key).ToList();
        Shipment.ModifiedAt = DateTime.Now;
        JsonStore.SaveShipment(Shipment);

        var master = JsonStore.LoadMasterData();
        using var dialog = new FolderBrowserDialog { Description = "Choose a folder for the shipping document package" };
        // A remembered folder is used as the start path only if it still exists on disk.
        if (!string.IsNullOrWhiteSpace(master.Settings.DefaultOutputFolder) && Directory.Exists(master.Settings.DefaultOutputFolder))
            dialog.SelectedPath = master.Settings.DefaultOutputFolder;
        if (dialog.ShowDialog(this) != DialogResult.OK) return;
        // Checked after the folder is chosen, so cancelling the folder dialog spends no evaluation
        // use.
        if (!UseEvaluationOutput()) return;

        // The folder is remembered only once output is allowed.
        master.Settings.DefaultOutputFolder = dialog.SelectedPath;
        JsonStore.SaveMasterData(master);

        // Keys must be unique ignoring case, or ToDictionary throws.
        var statuses = docs.ToDictionary(d => d.Key, d => DocumentStatus(d.Key), StringComparer.OrdinalIgnoreCase);
        var files = DocumentService.Generate(Shipment, docs, dialog.SelectedPath, true, statuses, includePackageCover.Checked);
        // Prefers the combined package PDF by its suffix, and otherwise takes the first PDF. pdf
        // is null if no PDF was produced.
        var pdf = files.FirstOrDefault(f => f.EndsWith("-Shipping-Documents-Package.pdf", StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault(f => f.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase));
        // The last argument is true for a single document or when the cover option is checked.
        using var created = new PackageCreatedForm(dialog.SelectedPath, pdf, files.Count, docs.Count <= 1 || includePackageCover.Checked);
        created.ShowDialog(this);
    }

    /// <summary>
    /// Returns true without spending anything for a registered installation. Otherwise TryUseOutput
    /// must succeed. On failure the user may open registration, and the method still returns false,
    /// so the caller stops.
    /// </summary>
    private bool UseEvaluationOutput()
    {
        if (RegistrationStore.Load().IsRegistered) return true;
        if (!RegistrationStore.TryUseOutput(out var remaining))
        {
            var result = MessageBox.Show(
                "The 5-use evaluation period for printing/PDF output has ended.\r\n\r\n" +
                "Previewing forms is still available. Register this installation to enable unlimited printing and PDF output.",
                "Registration Required", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (result == DialogResult.OK)
                ShowRegistration();
            return false;
        }
        // The label is updated only when remaining is zero or more. For example, 1 gives "1 output
        // use left" and 3 gives "3 output uses left".
        if (remaining >= 0) autosaveLabel.Text = $"Evaluation: {remaining} output use{(remaining == 1 ? "" : "s")} left";
        return true;
    }

    private void LoadShipment()
    {
        var s = Shipment;
        shipmentNo.Text = s.ShipmentNumber;
        docDate.Value = s.DocumentDate;
        invoiceNo.Text = s.InvoiceNumber;
        proformaNo.Text = s.ProFormaNumber;
        poNo.Text = s.PurchaseOrderNumber;
        account.Text = s.CustomerAccount;
        terms.Text = s.Terms;
        incoterm.Text = s.Incoterm;
        currency.Text = s.Currency;
        reason.Text = s.ReasonForExport;
        destination.Text = s.CountryOfDestination;
        originState.Text = s.StateOfOrigin;
        portExport.Text = s.PortOfExport;
        portUnload.Text = s.PortOfUnloading;
        carrier.Text = s.CarrierName;
        vessel.Text = s.VesselFlight;
        booking.Text = s.BookingNumber;
        tracking.Text = s.TrackingNumber;
        freightTerms.Text = s.FreightTerms;
        mode.Text = s.ModeOfTransport;
        // NumericUpDown.Value throws when the value is outside Minimum..Maximum, so stored numbers
        // are clamped first.
        packages.Value = Clamp(packages, s.TotalPackages);
        gross.Value = Clamp(gross, s.GrossWeight);
        net.Value = Clamp(net, s.NetWeight);
        weightUnit.Text = s.WeightUnit;
        measurement.Value = Clamp(measurement, s.Measurement);
        measurementUnit.Text = s.MeasurementUnit;
        notes.Text = s.Notes;
        special.Text = s.SpecialInstructions;
        exporter.SetParty(s.Exporter); consignee.SetParty(s.Consignee); intermediate.SetParty(s.IntermediateConsignee); forwarder.SetParty(s.ForwardingAgent); producer.SetParty(s.Producer); importer.SetParty(s.Importer);
        // Clearing before adding stops repeated loads from duplicating rows.
        itemsGrid.Rows.Clear();
        // The argument order must match the grid's column order, since Rows.Add fills cells by
        // position.
        foreach (var it in s.Items) itemsGrid.Rows.Add(it.FtaQualified, it.ProductCode, it.Description, it.HSCode, it.ScheduleB, it.CountryOfOrigin, it.Quantity, it.Unit, it.UnitPrice, it.GrossWeight, it.NetWeight, it.PackageCount, it.PackageType, it.MarksNumbers, it.OriginCriterion);
        chargesGrid.Rows.Clear();
        foreach (var c in s.Charges) chargesGrid.Rows.Add(c.Description, c.Amount);
        vgmGrid.Rows.Clear();
        foreach (var v in s.VgmContainers) vgmGrid.Rows.Add(v.ContainerNumber, v.SealNumber, v.VerifiedGrossMass, v.WeightUnit, v.VerificationMethod, v.TareMass, v.Notes);
        // An unset date (default, DateTime.MinValue) is below DateTimePicker.MinDate and would
        // throw, so today is used instead.
        exportDate.Value = s.ExportDate == default ? DateTime.Today : s.ExportDate;
        itn.Text = s.ITN;
        eeiStatus.Text = s.EEIStatus;
        eeiCitation.Text = s.EEICitation;
        eccn.Text = s.ECCN;
        license.Text = s.ExportLicenseType;
        licenseNumber.Text = s.ExportLicenseNumber;
        exportInfoCode.Text = s.ExportInformationCode;
        ultimateConsigneeType.Text = s.UltimateConsigneeType;
        carrierCode.Text = s.CarrierCode;
        inbondCode.Text = s.InbondCode;
        ftz.Text = s.ForeignTradeZone;
        ein.Text = s.USPPIEIN;
        routed.Checked = s.RoutedExportTransaction;
        hazardous.Checked = s.HazardousMaterials;
        dcs.Text = s.DestinationControlStatement;
        usmcaRole.Text = s.UsmcaCertifierRole;
        usmcaCriterion.Text = s.UsmcaOriginCriterion;
        // The picker's check box mirrors whether the date exists. Value is assigned only when
        // there is a date, so an absent date keeps whatever the picker already shows.
        blanketStart.Checked = s.UsmcaBlanketStart.HasValue; if (s.UsmcaBlanketStart.HasValue) blanketStart.Value = s.UsmcaBlanketStart.Value;
        blanketEnd.Checked = s.UsmcaBlanketEnd.HasValue; if (s.UsmcaBlanketEnd.HasValue) blanketEnd.Value = s.UsmcaBlanketEnd.Value;
        certName.Text = s.CertifierName;
        certTitle.Text = s.CertifierTitle;
        certDate.Value = s.CertifierDate;
        aesAuthType.Text = s.AesAuthorizationType;
        aesAuthPrincipalRole.Text = s.AesAuthorizationPrincipalRole;
        aesAuthEffectiveDate.Value = s.AesAuthorizationEffectiveDate == default ? DateTime.Today : s.AesAuthorizationEffectiveDate;
        aesAuthExpirationDate.Checked = s.AesAuthorizationExpirationDate.HasValue; if (s.AesAuthorizationExpirationDate.HasValue) aesAuthExpirationDate.Value = s.AesAuthorizationExpirationDate.Value;
        aesAuthSignerName.Text = s.AesAuthorizationSignerName;
        aesAuthSignerTitle.Text = s.AesAuthorizationSignerTitle;
        aesAuthSignedDate.Value = s.AesAuthorizationSignedDate == default ? DateTime.Today : s.AesAuthorizationSignedDate;
        aesAuthScope.Text = s.AesAuthorizationScopeNotes;
        vgmSignerName.Text = s.VgmAuthorizedPerson;
        vgmSignerTitle.Text = s.VgmAuthorizedTitle;
        vgmSignedDate.Value = s.VgmSignedDate == default ? DateTime.Today : s.VgmSignedDate;
        vgmNotes.Text = s.VgmNotes;
        ftaAgreement.Text = s.FtaAgreementName;
        ftaCertifierRole.Text = s.FtaCertifierRole;
        ftaBlanketStart.Checked = s.FtaBlanketStart.HasValue; if (s.FtaBlanketStart.HasValue) ftaBlanketStart.Value = s.FtaBlanketStart.Value;
        ftaBlanketEnd.Checked = s.FtaBlanketEnd.HasValue; if (s.FtaBlanketEnd.HasValue) ftaBlanketEnd.Value = s.FtaBlanketEnd.Value;
        ftaCertifierName.Text = s.FtaCertifierName;
        ftaCertifierTitle.Text = s.FtaCertifierTitle;
        ftaCertifierDate.Value = s.FtaCertifierDate == default ? DateTime.Today : s.FtaCertifierDate;
        ftaNotes.Text = s.FtaCertificationNotes;
        // Called last so totals reflect the rows just loaded into the grids.
        UpdateTotals();
    }

    /// <summary>
    /// Pins value inside the control's range. With Minimum 0 and Maximum 9999, 12000 becomes 9999
    /// and -5 becomes 0.
    /// </summary>
    private static decimal Clamp(NumericUpDown control, decimal value) => Math.Max(control.Minimum, Math.Min(control.Maximum, value));
}
