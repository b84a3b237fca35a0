/*
 * Builds the shipment editor's navigation sidebar and swaps the main content area between pages.
 * BuildSidebar stacks section headers and navigation buttons into a bordered white card inside a
 * scrolling panel. Each button records its label in navBaseText and itself in navButtons under its
 * key. A click either calls SaveAndClose for "welcome" or passes the key to RenderPage. RenderPage
 * first reads and autosaves the shipment, then clears contentHost, builds the page for the key and
 * calls UpdateSidebar.
 */
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public partial class ShipmentEditorForm : Form
{
    Control BuildSidebar()
    {
        Panel sidebar = new Panel { Dock = DockStyle.Fill };
        sidebar.AutoScroll = true;
        sidebar.Padding = new Padding(12);
        sidebar.BackColor = Color.FromArgb(244, 248, 253);

        Panel card = new Panel
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            Padding = new Padding(12, 10, 12, 12),
            BackColor = Color.White
        };
        // Draws a one-pixel border at Width - 1 and Height - 1 so the right and bottom edges land
        // inside the card; the pen is created and disposed on every paint.
        card.Paint += (_, e) =>
        {
            using var border = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(border, 0, 0, card.Width - 1, card.Height - 1);
        };

        // TopDown with WrapContents false keeps every item in a single column, and AutoSize lets
        // the card grow to fit it while the outer sidebar scrolls.
        FlowLayoutPanel flow = new FlowLayoutPanel
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            BackColor = Color.White,
            Padding = new Padding(0, 0, 0, 10)
        };

        // The title, subtitle, headers and buttons all use a fixed width of 388, so their left
        // edges and widths line up in the column.
        Label title = new Label
        {
            Text = "Document Navigation",
            Width = 388,
            Height = 30,
            Font = new Font("Segoe UI Semibold", 10.25f, FontStyle.Bold),
            ForeColor = Color.FromArgb(20, 54, 84),
            Margin = new Padding(0, 0, 0, 4)
        };
        Label subtitle = new Label
        {
            Text = "Move through the shipment setup, document forms, and final review in one place.",
            Width = 388,
            Height = 36,
            Font = new Font("Segoe UI", 8.9f),
            ForeColor = Color.FromArgb(84, 100, 116),
            Margin = new Padding(0, 0, 0, 8)
        };

        flow.Controls.Add(title);
        flow.Controls.Add(subtitle);

        flow.Controls.Add(SidebarHeader("WELCOME"));
        flow.Controls.Add(CreateNavButton("welcome", "Welcome / Recent Shipments"));

        flow.Controls.Add(SidebarHeader("SHIPMENT"));
        flow.Controls.Add(CreateNavButton("shipment", "Shipment Setup"));

        flow.Controls.Add(SidebarHeader("DOCUMENTS"));
        // Every key passed here must exist in DocumentCatalog.All, because AddNavDocument looks it
        // up with First and throws if it is missing.
        AddNavDocument(flow, "commercial-invoice");
        AddNavDocument(flow, "packing-list");
        AddNavDocument(flow, "pro-forma-invoice");
        AddNavDocument(flow, "certificate-of-origin");
        AddNavDocument(flow, "usmca-certification");
        AddNavDocument(flow, "shippers-letter");

        flow.Controls.Add(SidebarHeader("TRANSPORTATION"));
        AddNavDocument(flow, "inland-bill-of-lading");
        AddNavDocument(flow, "air-waybill-worksheet");
        AddNavDocument(flow, "ocean-bill-of-lading-worksheet");
        AddNavDocument(flow, "vgm-declaration");

        flow.Controls.Add(SidebarHeader("EXPORT / COMPLIANCE"));
        AddNavDocument(flow, "aes-eei-filing");
        AddNavDocument(flow, "aes-authorization");
        AddNavDocument(flow, "fta-certification");

        flow.Controls.Add(SidebarHeader("SUMMARY"));
        AddNavDocument(flow, "shipment-summary");
        // "review" is not a catalog document, so it is added directly and gets the shorter
        // 44-pixel button height.
        flow.Controls.Add(CreateNavButton("review", "Review & Print"));

        card.Controls.Add(flow);
        sidebar.Controls.Add(card);
        return sidebar;
    }

    private static Label SidebarHeader(string text)
    {
        return new Label
        {
            Text = text,
            Width = 388,
            Height = 24,
            Font = new Font("Segoe UI Semibold", 8.5f, FontStyle.Bold),
            ForeColor = Color.FromArgb(76, 98, 122),
            BackColor = Color.Transparent,
            Padding = new Padding(2, 4, 0, 0),
            Margin = new Padding(0, 10, 0, 4)
        };
    }

    private void AddNavDocument(Control flow, string key)
    {
        // First throws InvalidOperationException when no definition has this key. Replace removes
        // " / Manifest" from the display name, so "X / Manifest" shows as "X"; other names pass
        // through unchanged.
        DocumentDefinition definition = DocumentCatalog.All.First(d => d.Key == key);
        flow.Controls.Add(CreateNavButton(key, definition.Name.Replace(" / Manifest", "")));
    }

    private Button CreateNavButton(string key, string text)
    {
        // Indexer assignment overwrites any earlier entry with the same key, so building the
        // sidebar again replaces entries instead of adding duplicates.
        navBaseText[key] = text;
        // Keys found in the catalog get 54-pixel buttons; all other keys, such as shipment and
        // review, get 44-pixel buttons.
        bool isDocument = DocumentCatalog.All.Any(d => d.Key == key);

        Button button = new Button
        {
            Text = text,
            Tag = key,
            Width = 388,
            Height = isDocument ? 54 : 44,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(14, 0, 10, 0),
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.White,
            ForeColor = Color.FromArgb(34, 72, 106),
            Margin = new Padding(0, 0, 0, 6),
            Cursor = Cursors.Hand,
            Font = new Font("Segoe UI", 8.95f, FontStyle.Regular),
            UseCompatibleTextRendering = true
        };
        button.FlatAppearance.BorderSize = 1;
        button.FlatAppearance.BorderColor = Color.FromArgb(221, 231, 240);
        button.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 247, 255);
        button.FlatAppearance.MouseDownBackColor = Color.FromArgb(232, 242, 255);
        button.Click += (_, _) =>
        {
            // The welcome button leaves the editor through SaveAndClose instead of rendering a
            // page.
            if (key == "welcome")
            {
                SaveAndClose();
                return;
            }
            RenderPage(key);
        };

        navButtons[key] = button;
        return button;
    }

    private void RenderPage(string key)
    {
        // A key missing from navigationOrder falls back to the shipment page, so an unknown key
        // never reaches BuildDocumentPage.
        if (!navigationOrder.Contains(key))
        {
            key = "shipment";
        }

        // ReadShipment and the save run only once dataLoaded is set, and they run before
        // contentHost is cleared and the next page is built.
        if (dataLoaded)
        {
            ReadShipment();
            // The shipment is saved only when ShipmentNumber is not blank; otherwise nothing is
            // written and the autosave label keeps its old text. With the h:mm tt format, 3:07 PM
            // shows as "Autosaved 3:07 PM".
            if (!string.IsNullOrWhiteSpace(Shipment.ShipmentNumber))
            {
                JsonStore.SaveShipment(Shipment);
                autosaveLabel.Text = $"Autosaved {DateTime.Now:h:mm tt}";
            }
        }

        // currentKey is set after the fallback, so it holds the key that is actually rendered.
        currentKey = key;
        contentHost.Controls.Clear();

        // Only "shipment", "review" and "shipment-summary" have their own builders; every other
        // key, including each catalog document key, is built by BuildDocumentPage.
        Control page = key switch
        {
            "shipment" => BuildShipmentPage(),
            "review" => BuildReviewPage(),
            "shipment-summary" => BuildSummaryPage(),
            _ => BuildDocumentPage(key)
        };
        page.Dock = DockStyle.Fill;
        contentHost.Controls.Add(page);
        // UpdateSidebar runs after currentKey is updated and the new page is in place.
        UpdateSidebar();
    }

    Control BuildShipmentPage()
    {
        // The item columns are set up for "shipment" before ItemsSection builds the items area
        // later in this method.
        ConfigureItemColumnsForDocument("shipment");
        FlowLayoutPanel flow = NewPageFlow();

        flow.Controls.Add(PageHeader("Shipment Setup",
            "Enter the information that applies to the shipment as a whole. These values automatically carry into the Commercial Invoice, Packing List, Bills of Lading, export paperwork, and other forms."));

        // Each tuple pairs a caption with a control that is a field on the form, so this page
        // places those same control instances.
        flow.Controls.Add(FieldsGroup("Shipment Details", new (string, Control)[]
        {
            ("Shipment #", shipmentNo),
            ("Document date", docDate),
            ("Invoice #", invoiceNo),
            ("Purchase order #", poNo),
            ("Customer account", account),
            ("Destination country", destination),
            ("State of origin", originState),
            ("Currency", currency),
            ("Reason for export", reason)
        }));

        flow.Controls.Add(FieldsGroup("Transportation Defaults", new (string, Control)[]
        {
            ("Mode of transport", mode),
            ("Carrier", carrier),
            ("Tracking / BOL / AWB #", tracking),
            ("Freight terms", freightTerms),
            ("Port / airport of export", portExport),
            ("Port / airport of unloading", portUnload),
            ("Total packages", packages),
            ("Gross weight", gross),
            ("Weight unit", weightUnit)
        }));

        flow.Controls.Add(FieldsGroup("Export Defaults", new (string, Control)[]
        {
            ("Date of export", exportDate),
            ("USPPI EIN", ein),
            ("EEI filing status", eeiStatus),
            ("AES ITN", itn),
            ("EEI / NOEEI citation", eeiCitation),
            ("License / exemption", license),
            ("ECCN", eccn)
        }));

        // Party sections for the exporter and the consignee follow the three field groups, and the
        // items and charges sections come after them.
        flow.Controls.Add(PartySection(exporter));
        flow.Controls.Add(PartySection(consignee));
        flow.Controls.Add(ItemsSection("Products / Items"));
        flow.Controls.Add(ChargesSection());
        return WrapPage(flow);
    }
}
