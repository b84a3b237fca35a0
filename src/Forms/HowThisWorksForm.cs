/*
 * Shows a help window that explains the shipment workflow as numbered step cards followed by
 * shaded note cards. The constructor builds a header, a scrolling content area and a footer with a
 * Close button. AddStep and AddInfoBox each build one fixed-width card, grow it to fit its wrapped
 * text, and append it to a single top-down flow panel. Cards appear in the order they are added,
 * and the form keeps no state beyond its controls.
 */
using System.Drawing;
using System.Windows.Forms;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public sealed class HowThisWorksForm : Form
{
    public HowThisWorksForm()
    {
        Text = "How Shipping Documents Pro Works";
        // The requested size can shrink to the MinimumSize on the next lines. That minimum is
        // narrower than a 790-pixel card plus the 60 pixels of side padding, so at the smallest
        // widths the AutoScroll content area can scroll sideways as well as down.
        Width = 900;
        Height = 760;
        MinimumSize = new Size(760, 620);
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.White;

        // The header is docked to the top and its inner padding keeps the title and subtitle away
        // from the edges. The title is docked to the top of the header and the subtitle to its
        // bottom, so their Add order does not affect where either lands.
        Panel header = new()
        {
            Dock = DockStyle.Top,
            Height = 92,
            Padding = new Padding(28, 18, 28, 10),
            BackColor = Color.FromArgb(242, 247, 252)
        };

        Label title = new()
        {
            Text = "How Shipping Documents Pro Works",
            Dock = DockStyle.Top,
            Height = 38,
            Font = new Font("Segoe UI Semibold", 20F, FontStyle.Bold),
            ForeColor = Color.FromArgb(15, 47, 78)
        };

        Label subtitle = new()
        {
            Text = "Create one shipment file, reuse common information across the forms, and print only the documents you need.",
            Dock = DockStyle.Bottom,
            Height = 28,
            Font = new Font("Segoe UI", 10F),
            ForeColor = Color.FromArgb(78, 95, 112)
        };

        header.Controls.Add(title);
        header.Controls.Add(subtitle);

        // Scrolling happens on this panel and not on the flow panel. The flow panel grows to the
        // full height of its cards, and AutoScroll here adds a scrollbar once that height exceeds
        // the visible area between header and footer.
        Panel content = new()
        {
            Dock = DockStyle.Fill,
            AutoScroll = true,
            Padding = new Padding(30, 22, 30, 22),
            BackColor = Color.White
        };

        // AutoSize with GrowAndShrink makes the flow panel exactly as tall as its cards.
        // WrapContents false with TopDown keeps every card in one column instead of starting a
        // second column when the height runs out.
        FlowLayoutPanel flow = new()
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            BackColor = Color.White,
            Padding = Padding.Empty,
            Margin = Padding.Empty
        };

        // Cards stack in call order, so these eight AddStep calls set the order shown on screen.
        // The number string is only the text in the blue badge; nothing checks that the numbers
        // are sequential or unique.
        AddStep(flow, "1", "Create or open a shipment", "Choose New Shipment for a new job, Open Shipment for an existing file, or Sample Shipment to see a completed example. Recent Shipments on the Welcome screen lets you quickly reopen work you were already doing.");
        AddStep(flow, "2", "Use Shipment Setup for information shared by several forms", "Shipment Setup is optional, but it saves time. Enter information such as the shipment number, shipper/exporter, consignee, destination, currency, transportation method, invoice information, packages, and weights once. The same information automatically appears on the individual forms that use it.");
        AddStep(flow, "3", "Click the actual forms on the left", "The blue navigation column contains the documents in the shipment. Click Commercial Invoice, Packing List, Certificate of Origin, USMCA Certification, Shipper's Letter of Instruction, Bill of Lading, Air Waybill, Ocean Bill of Lading, AES / EEI, AES Authorization, VGM Declaration, General FTA Certification, or the other available forms. You are filling out the document itself—not a separate worksheet.");
        AddStep(flow, "4", "Enter information once whenever possible", "When the same shipper, consignee, product, destination, weight, or invoice information is used by more than one document, Shipping Documents Pro carries it forward. You can still edit form-specific information on the form where it belongs.");
        AddStep(flow, "5", "Use saved parties and products for repeat shipments", "Use Load Saved beside a party, or the saved product tools, when you ship to the same customers or use the same products repeatedly. You can maintain saved Customers / Parties and Products under the Tools menu.");
        AddStep(flow, "6", "Watch the form status", "The left navigation uses simple status indicators. A check mark means the form has the core information it needs, a warning means it has been started but important information is still missing, and an untouched form can simply be ignored if it is not needed for that shipment.");
        // Step texts this long wrap past four lines at 720 pixels, so AddStep makes the body label
        // and card taller than the 112-pixel default.
        AddStep(flow, "7", "Preview before printing", "Use Preview while you are on a form to see the finished document. The preview window lets you move between selected documents with Previous / Next or the document selector. Save PDF creates a polished individual PDF with consistent headers, spacing, shipment identification, and page numbering. When several documents are in the preview, Save Package PDF creates one combined PDF with a polished shipment cover, readiness summary, clickable contents page, refined document detail pages, document-to-document navigation, and a branded closing package summary.");
        AddStep(flow, "8", "Finish with Review & Print", "Review & Print is the final step. Select the documents needed for the shipment, fix any forms that still show missing information, preview selected documents, print them, or create the PDF package. The generated package now includes a combined Shipping Documents Package PDF with a professional cover page, shipment details, Ready / In Progress / Not Started status summary, clickable contents navigation, consistent page headers, shipment identification, and page numbers in addition to the individual document PDFs. You do not have to complete every form for every shipment.");

        // Info boxes are added after all steps, so they always appear below step 8 in the same
        // single column.
        AddInfoBox(
            flow,
            "Which forms do I need?",
            "The documents required depend on the destination, transportation method, product, value, and export requirements. A typical international shipment may use a Commercial Invoice and Packing List, while other shipments may also need a Certificate of Origin, USMCA Certification, Shipper's Letter of Instruction, AES / EEI information, or transportation documents. The program also includes three conditional forms: AES Power of Attorney / Written Authorization when an agent files EEI, VGM Declaration for applicable packed ocean containers, and General FTA Certification of Origin for qualifying goods under an applicable free trade agreement. Carrier-, government-, banking-, hazardous-material, or destination-specific documents may still be required outside this program."
        );

        AddInfoBox(
            flow,
            "Testing every form and print layout",
            "Click Pre-Fill Test Data on the shipment toolbar (or Tools > Pre-Fill Test Data). The program fills the current shipment with clearly labeled sample values, selects every document, and takes you directly to Review & Print. This is intended for preview and printer testing only and replaces the current shipment data after confirmation."
        );

        AddInfoBox(
            flow,
            "Saving your work",
            "The program autosaves while you work and also saves when you move between forms. You can still click Save at any time. Shipment files remain on this computer unless you move or back them up yourself."
        );

        AddInfoBox(
            flow,
            "Evaluation and registration",
            "Each installation has its own Installation ID under Help > Register Software. The evaluation version allows five print/PDF output uses, while previews remain unlimited. After purchase, enter the passcode supplied for that Installation ID to permanently unlock unlimited printing and PDF output on that computer."
        );

        AddInfoBox(
            flow,
            "A simple way to use the program",
            "For most shipments: New Shipment → Shipment Setup → Commercial Invoice → Packing List → any additional required forms → Review & Print. If you already know which forms you need, you can skip Shipment Setup and enter information directly on the forms; shared fields will still carry forward."
        );

        // Only the flow panel goes into the content area, which supplies the 30-pixel side padding
        // and the scrolling.
        content.Controls.Add(flow);

        Panel footer = new()
        {
            Dock = DockStyle.Bottom,
            Height = 62,
            Padding = new Padding(0, 12, 22, 12),
            BackColor = Color.FromArgb(247, 249, 251)
        };

        // Docked right inside a footer whose right padding is 22, the button sits 22 pixels in
        // from the footer's right edge. The footer's top and bottom padding of 12 leave 38 of its
        // 62 pixels for the button's height.
        Button close = new()
        {
            Text = "Close",
            Width = 110,
            Height = 36,
            Dock = DockStyle.Right
        };
        Ui.StyleActionButton(close, false);
        // This is set after StyleActionButton so the white background is what remains, whatever
        // colour the styling call applied.
        close.BackColor = Color.White;
        // The click handler only closes the form; it saves or returns nothing.
        close.Click += (_, __) => Close();

        footer.Controls.Add(close);

        // Docking runs from the last-added control to the first. The header, added last, claims
        // the top strip first, then the footer claims the bottom, and the Fill-docked content,
        // added first, gets what is left. Adding content later would let it fill the form before
        // header and footer take their strips.
        Controls.Add(content);
        Controls.Add(footer);
        Controls.Add(header);
    }

    /// <summary>
    /// Builds one step card with absolute positions and no docking: a 38-pixel badge on the left,
    /// and the heading and body offset 55 pixels to its right. Defaults are sized so a short text
    /// needs no adjustment: the body starts at y 31 and is 74 high, its bottom of 105 plus 7 gives
    /// the 112-pixel panel height.
    /// </summary>
    private static void AddStep(FlowLayoutPanel flow, string number, string title, string text)
    {
        Panel panel = new()
        {
            Width = 790,
            Height = 112,
            Margin = new Padding(0, 0, 0, 12),
            Padding = new Padding(0),
            BackColor = Color.White
        };

        // The badge sits 4 pixels down so its centre lines up roughly with the 30-pixel heading
        // next to it.
        Label circle = new()
        {
            Text = number,
            Location = new Point(0, 4),
            Size = new Size(38, 38),
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = Color.FromArgb(20, 121, 218),
            ForeColor = Color.White,
            Font = new Font("Segoe UI Semibold", 11F, FontStyle.Bold)
        };

        Label heading = new()
        {
            Text = title,
            Location = new Point(55, 0),
            Size = new Size(720, 30),
            Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
            ForeColor = Color.FromArgb(18, 52, 82)
        };

        // The body label is at least 74 pixels high; a step text longer than about four lines at
        // this width makes the label and the panel taller together, below.
        Label body = new()
        {
            Text = text,
            Location = new Point(55, 31),
            Size = new Size(720, 74),
            Font = new Font("Segoe UI", 9.5F),
            ForeColor = Color.FromArgb(68, 82, 96)
        };
        // Asking for the preferred size at the label's width with height 0 returns the height of
        // the text wrapped at 720 pixels. Math.Max keeps the 74-pixel floor. For example, a
        // preferred height of 120 makes the body 120 high, bottom 151.
        body.Height = Math.Max(body.Height, body.GetPreferredSize(new Size(body.Width, 0)).Height);
        // The panel follows the body with the same 7-pixel bottom gap. Continuing the example, a
        // body bottom of 151 gives a panel height of 158, while the default bottom of 105 leaves
        // it at 112.
        panel.Height = Math.Max(panel.Height, body.Bottom + 7);

        panel.Controls.Add(circle);
        panel.Controls.Add(heading);
        panel.Controls.Add(body);
        flow.Controls.Add(panel);
    }

    /// <summary>
    /// Adds a shaded note card with a heading and body text below the steps; the card is at least
    /// 145 pixels high and grows with a longer text.
    /// </summary>
    private static void AddInfoBox(FlowLayoutPanel flow, string title, string text)
    {
        Panel panel = new()
        {
            Width = 790,
            Height = 145,
            Margin = new Padding(0, 4, 0, 12),
            Padding = new Padding(16, 12, 16, 12),
            BackColor = Color.FromArgb(244, 248, 252)
        };

        Label heading = new()
        {
            Text = title,
            Dock = DockStyle.Top,
            Height = 28,
            Font = new Font("Segoe UI Semibold", 11F, FontStyle.Bold),
            ForeColor = Color.FromArgb(20, 74, 122)
        };

        Label body = new()
        {
            Text = text,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 9.5F),
            ForeColor = Color.FromArgb(67, 82, 97)
        };
        // The needed height is the vertical padding (12 + 12 = 24), the heading's 28 and the body
        // wrapped at the inner width of 790 − 32 = 758. For example, a body preferred height of 80
        // gives 132, so the card stays at 145; a body of 110 gives 162 and the card grows.
        // Measuring here, before the Fill-docked body has any size of its own, depends on the
        // explicit width passed in.
        panel.Height = Math.Max(panel.Height, panel.Padding.Vertical + heading.Height + body.GetPreferredSize(new Size(panel.Width - panel.Padding.Horizontal, 0)).Height);

        // Body is added before heading on purpose: WinForms docks later-added controls first, so
        // the Top-docked heading takes its 28 pixels and the Fill-docked body gets the rest of the
        // panel; reversing the order puts the body text under the heading.
        panel.Controls.Add(body);
        panel.Controls.Add(heading);
        // Like AddStep, the finished card is appended to the end of the flow, below whatever was
        // added before it.
        flow.Controls.Add(panel);
    }
}
