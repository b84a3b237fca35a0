/*
 * Copies the editor's controls and grids into the shared Shipment object, computes live totals
 * straight from the grid cells, and runs the form's commands for saving, test data, product and
 * CSV item entry, and dialogs. ReadShipment moves data from the form into the model; SaveNow and
 * SaveAndClose both call it before checking that a shipment number is present. PreFillTestData
 * moves data the other way: it fills Shipment, reloads the controls from it, then saves. Rows
 * added by AddSavedProduct and ImportCsv must follow the item grid's column order, because
 * ReadShipment and the totals read those cells by column name.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    /// <summary>
    /// Overwrites every Shipment field from the controls. The Items, Charges and VgmContainers
    /// lists are cleared and rebuilt, so rows deleted in a grid also disappear from the model.
    /// </summary>
    private void ReadShipment()
    {
        Shipment.ShipmentNumber = shipmentNo.Text.Trim();
        Shipment.DocumentDate = docDate.Value.Date;
        Shipment.InvoiceNumber = invoiceNo.Text.Trim();
        Shipment.ProFormaNumber = proformaNo.Text.Trim();
        Shipment.PurchaseOrderNumber = poNo.Text.Trim();
        Shipment.CustomerAccount = account.Text.Trim();
        // A blank currency box falls back to "USD". Other input is trimmed but not re-cased, so "
        // eur " is stored as "eur".
        Shipment.Terms = terms.Text.Trim(); Shipment.Incoterm = incoterm.Text.Trim(); Shipment.Currency = string.IsNullOrWhiteSpace(currency.Text) ? "USD" : currency.Text.Trim();
        Shipment.ReasonForExport = reason.Text.Trim(); Shipment.CountryOfDestination = destination.Text.Trim(); Shipment.StateOfOrigin = originState.Text.Trim();
        Shipment.PortOfExport = portExport.Text.Trim(); Shipment.PortOfUnloading = portUnload.Text.Trim();
        Shipment.CarrierName = carrier.Text.Trim(); Shipment.VesselFlight = vessel.Text.Trim(); Shipment.BookingNumber = booking.Text.Trim(); Shipment.TrackingNumber = tracking.Text.Trim();
        Shipment.FreightTerms = freightTerms.Text.Trim(); Shipment.ModeOfTransport = mode.Text.Trim(); Shipment.TotalPackages = (int)packages.Value;
        Shipment.GrossWeight = gross.Value; Shipment.NetWeight = net.Value; Shipment.WeightUnit = weightUnit.Text.Trim(); Shipment.Measurement = measurement.Value;
        Shipment.MeasurementUnit = measurementUnit.Text.Trim(); Shipment.Notes = notes.Text; Shipment.SpecialInstructions = special.Text;
        Shipment.Exporter = exporter.GetParty(); Shipment.Consignee = consignee.GetParty(); Shipment.IntermediateConsignee = intermediate.GetParty();
        Shipment.ForwardingAgent = forwarder.GetParty(); Shipment.Producer = producer.GetParty(); Shipment.Importer = importer.GetParty();
        Shipment.Items.Clear();
        foreach (DataGridViewRow row in itemsGrid.Rows)
        {
            if (row.IsNewRow) continue;
            string F(string n) => Convert.ToString(row.Cells[n].Value)?.Trim() ?? "";
            decimal D(string n) => decimal.TryParse(F(n), out var v) ? v : 0;
            int I(string n) => int.TryParse(F(n), out var v) ? v : 0;
            bool B(string n) => Convert.ToBoolean(row.Cells[n].Value ?? false);
            // A row is dropped only when both Description and ProductCode are blank; any numbers
            // typed in such a row are discarded.
            if (string.IsNullOrWhiteSpace(F("Description")) && string.IsNullOrWhiteSpace(F("ProductCode"))) continue;
            Shipment.Items.Add(new ShipmentItem { ProductCode=F("ProductCode"),Description=F("Description"),HSCode=F("HSCode"),ScheduleB=F("ScheduleB"),CountryOfOrigin=F("CountryOfOrigin"),Quantity=D("Quantity"),Unit=F("Unit"),UnitPrice=D("UnitPrice"),GrossWeight=D("GrossWeight"),NetWeight=D("NetWeight"),PackageCount=I("PackageCount"),PackageType=F("PackageType"),MarksNumbers=F("MarksNumbers"),OriginCriterion=F("OriginCriterion"),FtaQualified=B("FtaQualified")});
        }
        Shipment.Charges.Clear();
        foreach (DataGridViewRow row in chargesGrid.Rows)
        {
            if (row.IsNewRow)
                continue;

            // The charges grid is read by position: column 0 holds the description and column 1
            // the amount. A failed parse leaves amount at 0.
            var description = Convert.ToString(row.Cells[0].Value)?.Trim() ?? "";
            decimal.TryParse(Convert.ToString(row.Cells[1].Value), out var amount);
            // A row is kept if either value is present. For example, "Freight" with a blank amount
            // becomes a charge of 0, and a blank description with 25 becomes a charge of 25.
            if (string.IsNullOrWhiteSpace(description) && amount == 0)
                continue;

            Shipment.Charges.Add(new Charge
            {
                Description = description,
                Amount = amount
            });
        }
        Shipment.VgmContainers.Clear();
        foreach (DataGridViewRow row in vgmGrid.Rows)
        {
            if (row.IsNewRow) continue;
            string F(string n) => Convert.ToString(row.Cells[n].Value)?.Trim() ?? "";
            decimal D(string n) => decimal.TryParse(F(n), out var value) ? value : 0;
            // A VGM row is skipped only when it has no container number and a mass of 0. Blank
            // WeightUnit and VerificationMethod cells are stored as "KG" and "Method 1".
            if (string.IsNullOrWhiteSpace(F("ContainerNumber")) && D("VerifiedGrossMass") == 0) continue;
            Shipment.VgmContainers.Add(new VgmContainer
            {
                ContainerNumber = F("ContainerNumber"),
                SealNumber = F("SealNumber"),
                VerifiedGrossMass = D("VerifiedGrossMass"),
                WeightUnit = string.IsNullOrWhiteSpace(F("WeightUnit")) ? "KG" : F("WeightUnit"),
                VerificationMethod = string.IsNullOrWhiteSpace(F("VerificationMethod")) ? "Method 1" : F("VerificationMethod"),
                TareMass = D("TareMass"),
                Notes = F("Notes")
            });
        }
        // Every date is taken with .Date, which drops the time of day from the picker value.
        Shipment.ExportDate = exportDate.Value.Date; Shipment.ITN = itn.Text.Trim(); Shipment.EEIStatus = eeiStatus.Text.Trim(); Shipment.EEICitation = eeiCitation.Text.Trim(); Shipment.ECCN = eccn.Text.Trim();
        Shipment.ExportLicenseType = license.Text.Trim(); Shipment.ExportLicenseNumber = licenseNumber.Text.Trim(); Shipment.ExportInformationCode = exportInfoCode.Text.Trim(); Shipment.UltimateConsigneeType = ultimateConsigneeType.Text.Trim(); Shipment.CarrierCode = carrierCode.Text.Trim(); Shipment.InbondCode = inbondCode.Text.Trim(); Shipment.ForeignTradeZone = ftz.Text.Trim(); Shipment.USPPIEIN = ein.Text.Trim(); Shipment.RoutedExportTransaction = routed.Checked; Shipment.HazardousMaterials = hazardous.Checked; Shipment.DestinationControlStatement = dcs.Text;
        // The blanket dates become null when their picker's check box is cleared. The same pattern
        // is used for the AES expiration date and the FTA blanket dates below.
        Shipment.UsmcaCertifierRole = usmcaRole.Text.Trim(); Shipment.UsmcaOriginCriterion = usmcaCriterion.Text.Trim(); Shipment.UsmcaBlanketStart = blanketStart.Checked ? blanketStart.Value.Date : null; Shipment.UsmcaBlanketEnd = blanketEnd.Checked ? blanketEnd.Value.Date : null;
        Shipment.CertifierName = certName.Text.Trim(); Shipment.CertifierTitle = certTitle.Text.Trim(); Shipment.CertifierDate = certDate.Value.Date;
        Shipment.AesAuthorizationType = aesAuthType.Text.Trim();
        Shipment.AesAuthorizationPrincipalRole = aesAuthPrincipalRole.Text.Trim();
        Shipment.AesAuthorizationEffectiveDate = aesAuthEffectiveDate.Value.Date;
        Shipment.AesAuthorizationExpirationDate = aesAuthExpirationDate.Checked ? aesAuthExpirationDate.Value.Date : null;
        Shipment.AesAuthorizationSignerName = aesAuthSignerName.Text.Trim();
        Shipment.AesAuthorizationSignerTitle = aesAuthSignerTitle.Text.Trim();
        Shipment.AesAuthorizationSignedDate = aesAuthSignedDate.Value.Date;
        Shipment.AesAuthorizationScopeNotes = aesAuthScope.Text;
        Shipment.VgmAuthorizedPerson = vgmSignerName.Text.Trim();
        Shipment.VgmAuthorizedTitle = vgmSignerTitle.Text.Trim();
        Shipment.VgmSignedDate = vgmSignedDate.Value.Date;
        Shipment.VgmNotes = vgmNotes.Text;
        Shipment.FtaAgreementName = ftaAgreement.Text.Trim();
        Shipment.FtaCertifierRole = ftaCertifierRole.Text.Trim();
        Shipment.FtaBlanketStart = ftaBlanketStart.Checked ? ftaBlanketStart.Value.Date : null;
        Shipment.FtaBlanketEnd = ftaBlanketEnd.Checked ? ftaBlanketEnd.Value.Date : null;
        Shipment.FtaCertifierName = ftaCertifierName.Text.Trim();
        Shipment.FtaCertifierTitle = ftaCertifierTitle.Text.Trim();
        Shipment.FtaCertifierDate = ftaCertifierDate.Value.Date;
        Shipment.FtaCertificationNotes = ftaNotes.Text;
        // The selection is replaced only when the review list has items, so an empty list leaves
        // the previously stored keys as they are. Checked items whose Tag is not a
        // DocumentDefinition are ignored.
        if (reviewList.Items.Count > 0)
        {
            Shipment.SelectedDocumentKeys = reviewList.Items.Cast<ListViewItem>()
                .Where(i => i.Checked && i.Tag is DocumentDefinition)
                .Select(i => ((DocumentDefinition)i.Tag).Key)
                .ToList();
        }
        // This is the local time of the read, set even when the caller later aborts the save.
        Shipment.ModifiedAt = DateTime.Now;
    }

    /// <summary>
    /// Reads the grids directly rather than Shipment, so the label shows unsaved edits.
    /// CurrentGridTotal walks both grids a second time.
    /// </summary>
    private void UpdateTotals()
    {
        totals.Text = $"Merchandise {CurrentMerchandiseTotal():N2}   + Charges {CurrentChargesTotal():N2}   = Total {CurrentGridTotal():N2}";
    }
    /// <summary>
    /// Sums quantity × unit price for each row, with unparseable cells counted as 0. For example,
    /// quantity 3 at 12.50 adds 37.50. This includes rows that ReadShipment would skip for having
    /// no description or product code.
    /// </summary>
    private decimal CurrentMerchandiseTotal()
    {
        decimal merchandiseTotal = 0;
        foreach (DataGridViewRow row in itemsGrid.Rows)
        {
            if (row.IsNewRow) continue;
            decimal.TryParse(Convert.ToString(row.Cells["Quantity"].Value), out var qty);
            decimal.TryParse(Convert.ToString(row.Cells["UnitPrice"].Value), out var price);
            merchandiseTotal += qty * price;
        }
        return merchandiseTotal;
    }

    /// <summary>
    /// Uses column index 1 for the amount, the same column that ReadShipment reads.
    /// </summary>
    private decimal CurrentChargesTotal()
    {
        decimal chargesTotal = 0;
        foreach (DataGridViewRow row in chargesGrid.Rows)
        {
            if (row.IsNewRow) continue;
            decimal.TryParse(Convert.ToString(row.Cells[1].Value), out var amount);
            chargesTotal += amount;
        }
        return chargesTotal;
    }

    private decimal CurrentGridTotal() => CurrentMerchandiseTotal() + CurrentChargesTotal();

    private void PreFillTestData()
    {
        var result = MessageBox.Show(
            "Pre-Fill Test Data will replace the information in this shipment with complete SAMPLE / TEST values so you can preview and print every document." +
            "\r\n\r\nContinue?",
            "Pre-Fill Test Data",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning);
        if (result != DialogResult.Yes) return;

        // The flag is cleared while the controls are refilled. The finally block restores it even
        // if Populate or a load call throws.
        dataLoaded = false;
        try
        {
            TestDataFactory.Populate(Shipment);
            LoadShipment();
            LoadReviewSelections();
        }
        finally
        {
            dataLoaded = true;
        }

        // Persist immediately so the pre-filled data survives.
        JsonStore.SaveShipment(Shipment);

        autosaveLabel.Text = "Test data loaded";
        // The window title is rebuilt from the new DisplayName, because the test data replaces the
        // shipment's identity fields.
        Text = "Shipping Documents Pro - " + Shipment.DisplayName;
        RenderPage("review");
        MessageBox.Show(
            "Sample data has been loaded for all forms and every document is selected." +
            "\r\n\r\nYou are now on Review & Print so you can preview or test printing the complete package." +
            "\r\n\r\nAll sample values are marked or named as TEST data and should not be used for a real shipment.",
            "Test Data Ready",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
    }

    private void ShowAboutUs()
    {
        // The using declaration disposes the dialog once the modal ShowDialog returns.
        using var about = new AboutForm();
        about.ShowDialog(this);
    }

    private void ShowRegistration()
    {
        using var registration = new RegistrationForm();
        registration.ShowDialog(this);
    }

    private void SaveNow(bool showMessage)
    {
        // ReadShipment changes Shipment before validation, so a failed save still leaves the model
        // holding the form's values.
        ReadShipment();
        if (string.IsNullOrWhiteSpace(Shipment.ShipmentNumber))
        {
            MessageBox.Show("Please enter a shipment number."); RenderPage("shipment"); return;
        }
        JsonStore.SaveShipment(Shipment); autosaveLabel.Text = $"Saved {DateTime.Now:h:mm tt}";
        // Only the message box depends on showMessage. UpdateSidebar and RefreshReviewList run
        // after every successful save.
        if (showMessage) MessageBox.Show("Shipment saved."); UpdateSidebar(); RefreshReviewList();
    }

    /// <summary>
    /// Writes nothing to JsonStore itself. It validates the shipment number, sets DialogResult.OK
    /// and closes; a missing number keeps the form open on the shipment page.
    /// </summary>
    private void SaveAndClose()
    {
        ReadShipment();
        if (string.IsNullOrWhiteSpace(Shipment.ShipmentNumber))
        {
            MessageBox.Show("Please enter a shipment number.");
            RenderPage("shipment");
            return;
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    private void AddSavedProduct()
    {
        // Master data is loaded fresh on each call. An empty product list ends the command with a
        // hint instead of opening the chooser.
        var master = JsonStore.LoadMasterData();
        if (master.Products.Count == 0) { MessageBox.Show("No saved products yet. Use Edit > Products to add them."); return; }
        using var chooser = new ChooseProductForm(master.Products);
        // The property pattern admits only a non-null SelectedProduct from an OK result. The new
        // row gets quantity 1, package count 0, type "Carton", a blank ScheduleB and an unchecked
        // FTA box.
        if (chooser.ShowDialog(this) == DialogResult.OK && chooser.SelectedProduct is { } p)
        {
            // Column order: FTA, ProductCode, Description, HSCode, ScheduleB, CountryOfOrigin, Quantity, Unit, UnitPrice, GrossWeight, NetWeight, PackageCount, PackageType, MarksNumbers, OriginCriterion
            itemsGrid.Rows.Add(false, p.ProductCode, p.Description, p.HSCode, "", p.CountryOfOrigin, 1, p.Unit, p.UnitPrice, p.GrossWeight, p.NetWeight,
                0, "Carton", "", "");
            UpdateTotals();
        }
    }

    private void ImportCsv()
    {
        using var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" };
        if (dialog.ShowDialog(this) != DialogResult.OK) return;
        try
        {
            // Imported items are appended after the existing rows; nothing already in the grid is
            // replaced. The argument order must match the grid's column order shown in
            // AddSavedProduct.
            foreach (var item in CsvUtil.ImportItems(dialog.FileName))
                itemsGrid.Rows.Add(item.FtaQualified, item.ProductCode, item.Description, item.HSCode, item.ScheduleB, item.CountryOfOrigin, item.Quantity, item.Unit,
                    item.UnitPrice, item.GrossWeight, item.NetWeight, item.PackageCount, item.PackageType, item.MarksNumbers, item.OriginCriterion);
            // Skipped if the import throws, because the catch only shows the exception message.
            UpdateTotals();
        }
        catch (Exception exception) { MessageBox.Show(exception.Message, "CSV Import"); }
    }

    private void SaveCsvTemplate()
    {
        using var dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "Shipping-Items-Template.csv" };
        // The template is written only when the user confirms a file name.
        if (dialog.ShowDialog(this) == DialogResult.OK) CsvUtil.WriteItemsTemplate(dialog.FileName);
    }
}

/// <summary>
/// Declared at namespace level, outside the form class, so code can name these three values without
/// qualifying them by ShipmentEditorForm.
/// </summary>
public enum DuplicateShipmentMode { EntireShipment, CustomerAndItems, CustomerOnly }
