/*
 * Turns already-rendered HTML document templates into print-ready HTML that uses CSS paged-media
 * rules. A single document gets generated print CSS and a navigation band injected into its own
 * markup. A package joins many documents under one body: it copies the first document's style
 * block, adds the generated print CSS, and then places each document's body content inside an
 * added section. The full package also adds a cover page with status counts and a linked contents
 * table, a header with missing-item notes on each document, and a closing summary page. Text
 * placed into markup goes through H, and text placed into CSS strings goes through Css. Section
 * ids come from Anchor, and the contents table, the Previous/Next links and the sections all
 * compute them the same way, so the links resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ShippingDocumentsPro.Models;

namespace ShippingDocumentsPro.Services;

/// <summary>
/// Has no fields, so there is no shared state. Each method builds its result only from its
/// arguments, and the methods can be called in any order.
/// </summary>
public static class PdfLayoutService
{
    /// <summary>
    /// Wraps a rendered single document with navigation and print chrome: top-right
    /// document title, bottom-left shipment number, bottom-right "Page x of y", and a
    /// navigation band showing the document's position among its neighbours.
    /// </summary>
    public static string BuildSingleDocumentHtml(string renderedHtml, string shipmentNumber, string documentName, int documentIndex = 0, IReadOnlyList<(string Key, string Name)>? navigation = null)
    {
        // A null navigation list is treated as empty. The single-document band then shows only the
        // "Saved PDF" note.
        var nav = navigation ?? Array.Empty<(string Key, string Name)>();
        // total is at least 1, so an empty list still counts as one document and the clamp on the
        // next line has a valid upper bound.
        var total = Math.Max(1, nav.Count);
        // Clamps the requested position into 0..total-1. For example, documentIndex 7 with three
        // entries gives index 2, and -1 gives 0.
        var index = Math.Max(0, Math.Min(documentIndex, total - 1));
        // The neighbours' names are passed on and shown as plain encoded text in the band, not as
        // links. They are empty at either end of the list or when there is only one entry.
        var previous = nav.Count > 1 && index > 0 ? nav[index - 1].Name : string.Empty;
        var next = nav.Count > 1 && index < nav.Count - 1 ? nav[index + 1].Name : string.Empty;
        // With 2 or more entries, the band shows the 1-based position and the neighbour names.
        var navHtml = BuildSingleNavigation(index, total, previous, next);
        // Leaves out the package-only rules, so the single document keeps only the @page margin
        // boxes and the shared table and navigation rules.
        var css = BuildPrintCss(documentName, shipmentNumber, includePackageStyles: false);
        // Puts the CSS inside the template's own head and puts the band right after its opening
        // body tag. The template's markup is otherwise left as it is.
        return InjectPdfLayout(renderedHtml, css, navHtml);
    }

    /// <summary>
    /// Builds one continuous HTML package from already-rendered templates.
    /// Each document is wrapped in a break-before page section so the whole
    /// package can be printed as a single multi-page PDF.
    /// The caller owns existing document HTML; this service does not reformat the document model.
    /// </summary>
    public static string BuildPackageHtml(Shipment shipment, IReadOnlyList<PdfLayoutDocument> documents)
    {
        // A blank shipment number falls back to the document date as eight yyyyMMdd digits.
        // Packages, weight and value become empty when they are zero or less, so the cover shows
        // "—" for them. Numbers are formatted with the current culture; for example, a weight of
        // 1234.5 with unit kg becomes "1,234.50 kg" under en-US. Trim removes the trailing space
        // when the unit or currency is blank. The shipment itself is passed on so that missing
        // fields can be listed for each document.
        return BuildPackageHtmlCore(
            new PackageCoverDetails(
                string.IsNullOrWhiteSpace(shipment.ShipmentNumber) ? shipment.DocumentDate.ToString("yyyyMMdd") : shipment.ShipmentNumber,
                shipment.DocumentDate,
                shipment.InvoiceNumber,
                shipment.Exporter.DisplayName,
                shipment.Consignee.DisplayName,
                shipment.CountryOfDestination,
                shipment.ModeOfTransport,
                shipment.CarrierName,
                shipment.TotalPackages > 0 ? shipment.TotalPackages.ToString("N0") : string.Empty,
                shipment.GrossWeight > 0 ? $"{shipment.GrossWeight:N2} {shipment.WeightUnit}".Trim() : string.Empty,
                shipment.InvoiceTotal > 0 ? $"{shipment.Currency} {shipment.InvoiceTotal:N2}".Trim() : string.Empty),
            shipment,
            documents);
    }

    /// <summary>
    /// Builds the exported shipping-document PDF as a simple sequence of the
    /// already-rendered document templates, each preceded by a short heading.
    /// It does not add cover, contents, or summary pages.
    /// </summary>
    public static string BuildSimplePackageHtml(Shipment shipment, IReadOnlyList<PdfLayoutDocument> documents)
    {
        // Thrown before documents[0] is read for its style block.
        if (documents.Count == 0) throw new ArgumentException("At least one document is required.", nameof(documents));
        // Uses the same blank-number fallback as the other package builders. This number appears
        // in every heading and in the bottom-left page box.
        var shipmentNumber = string.IsNullOrWhiteSpace(shipment.ShipmentNumber)
            ? shipment.DocumentDate.ToString("yyyyMMdd")
            : shipment.ShipmentNumber;
        // Only the first document's first style element is copied. Later documents' bodies are
        // styled by that CSS together with the generated print rules.
        var style = ExtractStyle(documents[0].Html);
        // Order matters: the template CSS comes first, then the print rules, then these overrides,
        // so the overrides win at equal specificity. The first-of-type rule cancels the
        // page-break-before:always that the package styles put on every document section, so no
        // forced break comes before the first document.
        var css = style + Environment.NewLine + BuildPrintCss("Shipping Document Package", shipmentNumber, includePackageStyles: true) + Environment.NewLine +
            ".pdf-simple-document:first-of-type{page-break-before:auto!important;}" + Environment.NewLine +
            ".pdf-simple-heading{display:flex;justify-content:space-between;align-items:end;border-bottom:2px solid #176fbe;margin:0 0 12px;padding:0 0 7px;}" + Environment.NewLine +
            ".pdf-simple-heading h2{margin:0;color:#173f62;font-size:15pt;}" + Environment.NewLine +
            ".pdf-simple-heading span{font-size:8pt;color:#61788d;}";
        var sb = new StringBuilder();
        sb.Append("<!doctype html><html><head><meta charset='utf-8'><style>").Append(css).Append("</style></head><body class='pdf-package-body'>");
        for (var i = 0; i < documents.Count; i++)
        {
            var doc = documents[i];
            sb.Append("<section class='pdf-package-document pdf-simple-document'><div class='pdf-doc-shell'>");
            // Names and the shipment number are HTML-encoded. Positions are 1-based, so i = 0 of
            // three documents shows "Document 1 of 3".
            sb.Append("<div class='pdf-simple-heading'><h2>").Append(H(doc.Name)).Append("</h2><span>Document ").Append(i + 1).Append(" of ").Append(documents.Count).Append(" · Shipment ").Append(H(shipmentNumber)).Append("</span></div>");
            // Only the markup between the body tags is copied, so the html, head and body wrappers
            // of each template do not end up nested inside the package body.
            sb.Append("<div class='pdf-doc-content'>").Append(ExtractBody(doc.Html)).Append("</div>");
            sb.Append("</div></section>");
        }
        sb.Append("</body></html>");
        return sb.ToString();
    }

    /// <summary>
    /// Overload used when there is no Shipment. Every cover field except the number and date is
    /// empty and renders as "—". With shipment null, no missing fields are looked up, so every
    /// document shows the readiness note.
    /// </summary>
    public static string BuildPackageHtml(string shipmentNumber, DateTime documentDate, IReadOnlyList<PdfLayoutDocument> documents)
    {
        return BuildPackageHtmlCore(
            new PackageCoverDetails(
                string.IsNullOrWhiteSpace(shipmentNumber) ? documentDate.ToString("yyyyMMdd") : shipmentNumber,
                documentDate, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty),
            null,
            documents);
    }

    private static string BuildPackageHtmlCore(PackageCoverDetails details, Shipment? shipment, IReadOnlyList<PdfLayoutDocument> documents)
    {
        // Thrown before documents[0] is read for its style block.
        if (documents.Count == 0) throw new ArgumentException("At least one document is required.", nameof(documents));
        // The header and footer boxes on every page show the fixed package title and the shipment
        // number.
        var css = ExtractStyle(documents[0].Html) + Environment.NewLine + BuildPrintCss("Shipping Document Package", details.ShipmentNumber, includePackageStyles: true);
        // Status matching ignores case. "Ready" counts as ready, and "In Progress" or "Review"
        // count as in progress.
        var readyCount = documents.Count(d => string.Equals(d.Status, "Ready", StringComparison.OrdinalIgnoreCase));
        var progressCount = documents.Count(d => string.Equals(d.Status, "In Progress", StringComparison.OrdinalIgnoreCase) || string.Equals(d.Status, "Review", StringComparison.OrdinalIgnoreCase));
        // Everything else, including blank or unrecognised statuses, counts as not started. For
        // example, the statuses Ready, review, Draft and blank give 1, 1 and 2.
        var notStartedCount = Math.Max(0, documents.Count - readyCount - progressCount);
        var sb = new StringBuilder();
        sb.Append("<!doctype html><html><head><meta charset=\"utf-8\"><style>");
        sb.Append(css);
        sb.Append("</style></head><body class=\"pdf-package-body\">");
        // Every "Package contents" link and every back link targets this id.
        sb.Append("<section id=\"package-contents\" class=\"pdf-package-cover\">");
        sb.Append("<div class=\"pdf-cover-brand-row\">");
        sb.Append("<div><div class=\"pdf-package-kicker\">SHIPPING DOCUMENTS PRO</div>");
        sb.Append("<h1>Shipping Document Package</h1>");
        sb.Append("<div class=\"pdf-package-subtitle\">Shipment summary, document readiness, and package contents</div></div>");
        // The shipment number is encoded because it comes from user data.
        sb.Append("<div class=\"pdf-cover-shipment-badge\"><span>SHIPMENT</span><strong>").Append(H(details.ShipmentNumber)).Append("</strong></div>");
        sb.Append("</div>");
        sb.Append("<div class=\"pdf-cover-status-summary\">");
        sb.Append(StatusSummaryChip("Ready", readyCount, "ready"));
        sb.Append(StatusSummaryChip("In Progress", progressCount, "progress"));
        sb.Append(StatusSummaryChip("Not Started", notStartedCount, "notstarted"));
        sb.Append("<div class=\"pdf-status-total\"><span>Documents</span><strong>").Append(documents.Count).Append("</strong></div>");
        sb.Append("</div>");
        sb.Append("<div class=\"pdf-cover-section-title\">Shipment Details</div>");
        sb.Append("<div class=\"pdf-shipment-grid\">");
        AppendCoverField(sb, "Shipment #", details.ShipmentNumber);
        // Full month name in the current culture. The contents row below uses an abbreviated month
        // for the same DocumentDate.
        AppendCoverField(sb, "Document Date", details.DocumentDate.ToString("MMMM d, yyyy"));
        AppendCoverField(sb, "Invoice #", details.InvoiceNumber);
        AppendCoverField(sb, "Destination", details.Destination);
        AppendCoverField(sb, "Shipper / Exporter", details.Exporter);
        AppendCoverField(sb, "Consignee", details.Consignee);
        AppendCoverField(sb, "Mode of Transport", details.ModeOfTransport);
        AppendCoverField(sb, "Carrier", details.Carrier);
        AppendCoverField(sb, "Packages", details.TotalPackages);
        AppendCoverField(sb, "Gross Weight", details.GrossWeight);
        AppendCoverField(sb, "Invoice Value", details.InvoiceValue);
        sb.Append("</div>");
        sb.Append("<div class=\"pdf-contents-heading-row\"><div>");
        sb.Append("<div class=\"pdf-cover-section-title pdf-contents-title\">Package Contents</div>");
        sb.Append("<div class=\"pdf-package-intro\">Click a document below to jump directly to it. Each document includes Previous / Next navigation and a link back to this contents page.</div>");
        sb.Append("</div><div class=\"pdf-package-date\">Prepared ").Append(H(details.DocumentDate.ToString("MMM d, yyyy"))).Append("</div></div>");
        sb.Append("<div class=\"pdf-toc\">");
        sb.Append("<div class=\"pdf-toc-header\"><span>#</span><span>Document</span><span>Status</span><span>Action</span></div>");
        for (var i = 0; i < documents.Count; i++)
        {
            var doc = documents[i];
            // Uses the same key and position as the section id built in the next loop, so each row
            // links to its document. Two documents that share a key get the same id, and a viewer
            // resolves such a link to the first matching section.
            var id = Anchor(doc.Key, i);
            // A blank status is shown as "Not Started", which matches how it was counted above.
            var status = string.IsNullOrWhiteSpace(doc.Status) ? "Not Started" : doc.Status;
            var statusClass = StatusCssClass(status);
            // The whole row is one link, so any part of it jumps to the document.
            sb.Append("<a class=\"pdf-toc-row\" href=\"#").Append(id).Append("\">");
            sb.Append("<span class=\"pdf-toc-number\">").Append(i + 1).Append("</span>");
            sb.Append("<span class=\"pdf-toc-name\">").Append(H(doc.Name)).Append("</span>");
            sb.Append("<span class=\"pdf-toc-status pdf-status-").Append(statusClass).Append("\">").Append(H(status)).Append("</span>");
            sb.Append("<span class=\"pdf-toc-open\">Open document &rsaquo;</span>");
            sb.Append("</a>");
        }
        sb.Append("</div>");
        sb.Append("</section>");
        for (var i = 0; i < documents.Count; i++)
        {
            var doc = documents[i];
            var anchor = Anchor(doc.Key, i);
            // Neighbours are null at either end of the list. They decide which Previous/Next links
            // are written.
            var prev = i > 0 ? documents[i - 1] : null;
            var next = i + 1 < documents.Count ? documents[i + 1] : null;
            var status = string.IsNullOrWhiteSpace(doc.Status) ? "Not Started" : doc.Status;
            var statusClass = StatusCssClass(status);
            // Missing fields are looked up only when a Shipment was supplied. The BuildPackageHtml
            // overload that takes a shipment number supplies none.
            var missingItems = shipment is null
                ? new List<string>()
                : DocumentRequirements.MissingFields(shipment, doc.Key);
            sb.Append("<section id=\"").Append(anchor).Append("\" class=\"pdf-package-document\">");
            sb.Append("<div class=\"pdf-doc-shell\">");
            sb.Append("<div class=\"pdf-package-nav\">");
            sb.Append("<a href=\"#package-contents\" class=\"pdf-nav-home\">Package contents</a>");
            sb.Append("<span class=\"pdf-nav-position\">Document ").Append(i + 1).Append(" of ").Append(documents.Count).Append("</span>");
            sb.Append("<span class=\"pdf-nav-links\">");
            if (prev is not null)
            {
                // Passes the neighbour's own position, so a key that needs Anchor's position-based
                // fallback gives the same id its section received.
                sb.Append("<a href=\"#").Append(Anchor(prev.Key, i - 1)).Append("\">Previous: ").Append(H(prev.Name)).Append("</a>");
            }
            if (prev is not null && next is not null)
            {
                // The separator appears only when both links are present.
                sb.Append("<span class=\"pdf-nav-dot\">&bull;</span>");
            }
            if (next is not null)
            {
                sb.Append("<a href=\"#").Append(Anchor(next.Key, i + 1)).Append("\">Next: ").Append(H(next.Name)).Append("</a>");
            }
            else
            {
                // The last document has no next document, so its Next link goes to the summary
                // section written after this loop.
                sb.Append("<a href=\"#package-summary\">Next: Package summary</a>");
            }
            sb.Append("</span></div>");
            sb.Append("<div class=\"pdf-doc-header\">");
            sb.Append("<div class=\"pdf-doc-header-main\">");
            sb.Append("<div class=\"pdf-doc-kicker\">SHIPPING DOCUMENT PACKAGE</div>");
            sb.Append("<h2>").Append(H(doc.Name)).Append("</h2>");
            sb.Append("<div class=\"pdf-doc-subtitle\">Part of the shipment package prepared in Shipping Documents Pro</div>");
            sb.Append("</div>");
            sb.Append("<div class=\"pdf-doc-header-side\">");
            sb.Append("<div class=\"pdf-doc-number-badge\"><span>DOCUMENT</span><strong>").Append(i + 1).Append(" / ").Append(documents.Count).Append("</strong></div>");
            sb.Append("<div class=\"pdf-doc-status-badge pdf-status-").Append(statusClass).Append("\">").Append(H(status)).Append("</div>");
            sb.Append("</div></div>");
            sb.Append("<div class=\"pdf-doc-details-grid\">");
            // Repeats the first four cover fields in the same four-column grid, so each document's
            // pages identify the shipment on their own.
            AppendCoverField(sb, "Shipment #", details.ShipmentNumber);
            AppendCoverField(sb, "Document Date", details.DocumentDate.ToString("MMMM d, yyyy"));
            AppendCoverField(sb, "Invoice #", details.InvoiceNumber);
            AppendCoverField(sb, "Destination", details.Destination);
            sb.Append("</div>");
            sb.Append("<div class=\"pdf-doc-meta-row\">");
            sb.Append("<div><span class=\"pdf-doc-meta-label\">Status</span><span class=\"pdf-doc-meta-value\"> ").Append(H(status)).Append("</span></div>");
            sb.Append("<div><span class=\"pdf-doc-meta-label\">Navigation</span><span class=\"pdf-doc-meta-value\"> Use Previous / Next links to move through this package</span></div>");
            // Shows at most the first four missing items, joined by commas. For example, six
            // missing items show four names followed by " and more".
            if (missingItems.Count > 0)
            {
                sb.Append("<div class=\"pdf-doc-missing\"><span class=\"pdf-doc-meta-label\">Missing items</span><span class=\"pdf-doc-meta-value\"> ").Append(H(string.Join(", ", missingItems.Take(4))));
                if (missingItems.Count > 4) sb.Append(" and more");
                sb.Append("</span></div>");
            }
            else
            {
                // Shown whenever the missing list is empty, including when no Shipment was
                // supplied. The text does not depend on the document's Status.
                sb.Append("<div class=\"pdf-doc-missing pdf-doc-ready-note\"><span class=\"pdf-doc-meta-label\">Readiness</span><span class=\"pdf-doc-meta-value\"> This document is ready for review and distribution.</span></div>");
            }
            sb.Append("</div>");
            sb.Append("<div class=\"pdf-doc-section-title\">Rendered Document</div>");
            sb.Append("<div class=\"pdf-doc-content\">");
            // The template body is inserted as markup, not encoded.
            sb.Append(ExtractBody(doc.Html));
            sb.Append("</div>");
            sb.Append("<div class=\"pdf-back-link\"><a href=\"#package-contents\">Back to package contents</a></div>");
            sb.Append("</div>");
            sb.Append("</section>");
        }
        // This id is the target of the last document's Next link.
        sb.Append("<section id=\"package-summary\" class=\"pdf-package-summary-page\">");
        sb.Append("<div class=\"pdf-doc-shell\">");
        sb.Append("<div class=\"pdf-package-nav\">");
        sb.Append("<a href=\"#package-contents\" class=\"pdf-nav-home\">Package contents</a>");
        sb.Append("<span class=\"pdf-nav-position\">Package summary</span>");
        sb.Append("<span class=\"pdf-nav-links\">");
        if (documents.Count > 0)
        {
            // documents[^1] is the last document, and its position Count - 1 makes the anchor
            // match the one that document's section received.
            sb.Append("<a href=\"#").Append(Anchor(documents[^1].Key, documents.Count - 1)).Append("\">Previous: ").Append(H(documents[^1].Name)).Append("</a>");
        }
        sb.Append("</span></div>");
        sb.Append("<div class=\"pdf-summary-hero\">");
        sb.Append("<div class=\"pdf-summary-kicker\">SHIPPING DOCUMENTS PRO</div>");
        sb.Append("<h2>Package Summary</h2>");
        sb.Append("<div class=\"pdf-summary-subtitle\">Final shipment overview, document readiness, and recommended next steps</div>");
        sb.Append("</div>");
        sb.Append("<div class=\"pdf-cover-status-summary pdf-summary-status-summary\">");
        // Repeats the counts computed once at the start, so the cover and the summary always
        // agree.
        sb.Append(StatusSummaryChip("Ready", readyCount, "ready"));
        sb.Append(StatusSummaryChip("In Progress", progressCount, "progress"));
        sb.Append(StatusSummaryChip("Not Started", notStartedCount, "notstarted"));
        sb.Append("<div class=\"pdf-status-total\"><span>Documents</span><strong>").Append(documents.Count).Append("</strong></div>");
        sb.Append("</div>");
        sb.Append("<div class=\"pdf-summary-two-col\">");
        sb.Append("<div class=\"pdf-summary-panel\">");
        sb.Append("<div class=\"pdf-cover-section-title\">Shipment Snapshot</div>");
        sb.Append("<div class=\"pdf-doc-details-grid\">");
        AppendCoverField(sb, "Shipment #", details.ShipmentNumber);
        AppendCoverField(sb, "Document Date", details.DocumentDate.ToString("MMMM d, yyyy"));
        AppendCoverField(sb, "Invoice #", details.InvoiceNumber);
        AppendCoverField(sb, "Destination", details.Destination);
        AppendCoverField(sb, "Shipper / Exporter", details.Exporter);
        AppendCoverField(sb, "Consignee", details.Consignee);
        AppendCoverField(sb, "Mode of Transport", details.ModeOfTransport);
        AppendCoverField(sb, "Carrier", details.Carrier);
        sb.Append("</div></div>");
        sb.Append("<div class=\"pdf-summary-panel\">");
        sb.Append("<div class=\"pdf-cover-section-title\">Next Steps</div>");
        sb.Append("<ul class=\"pdf-summary-steps\">");
        sb.Append("<li>Review any documents marked <strong>In Progress</strong> or <strong>Not Started</strong> before distribution.</li>");
        sb.Append("<li>Use the combined package PDF as a shipment reference copy and distribute individual forms as needed.</li>");
        sb.Append("<li>Retain this package with supporting records for your shipment file.</li>");
        sb.Append("</ul>");
        // Uses the local clock at generation time, unlike the cover's "Prepared" line, which shows
        // the shipment's DocumentDate.
        sb.Append("<div class=\"pdf-summary-note\">Prepared in Shipping Documents Pro on ").Append(H(DateTime.Now.ToString("MMMM d, yyyy"))).Append(".</div>");
        sb.Append("</div></div>");
        sb.Append("<div class=\"pdf-summary-panel\">");
        sb.Append("<div class=\"pdf-cover-section-title\">Document Status Summary</div>");
        sb.Append("<div class=\"pdf-summary-table\">");
        sb.Append("<div class=\"pdf-summary-table-header\"><span>#</span><span>Document</span><span>Status</span></div>");
        for (var i = 0; i < documents.Count; i++)
        {
            var doc = documents[i];
            // Uses the same blank-status fallback and class mapping as the contents table, so both
            // pages show matching badges.
            var status = string.IsNullOrWhiteSpace(doc.Status) ? "Not Started" : doc.Status;
            var statusClass = StatusCssClass(status);
            sb.Append("<div class=\"pdf-summary-table-row\">");
            sb.Append("<span class=\"pdf-summary-table-number\">").Append(i + 1).Append("</span>");
            sb.Append("<span class=\"pdf-summary-table-name\">").Append(H(doc.Name)).Append("</span>");
            sb.Append("<span class=\"pdf-toc-status pdf-status-").Append(statusClass).Append("\">").Append(H(status)).Append("</span>");
            sb.Append("</div>");
        }
        sb.Append("</div></div>");
        sb.Append("<div class=\"pdf-back-link\"><a href=\"#package-contents\">Back to package contents</a></div>");
        sb.Append("</div>");
        sb.Append("</section>");
        sb.Append("</body></html>");
        return sb.ToString();
    }

    /// <summary>
    /// Every display value is already formatted as a string. Blank entries are turned into "—" by
    /// AppendCoverField at render time.
    /// </summary>
    private sealed record PackageCoverDetails(
        string ShipmentNumber,
        DateTime DocumentDate,
        string InvoiceNumber,
        string Exporter,
        string Consignee,
        string Destination,
        string ModeOfTransport,
        string Carrier,
        string TotalPackages,
        string GrossWeight,
        string InvoiceValue);

    /// <summary>
    /// Used for both the cover grid and the per-document and summary grids. A null, empty or
    /// whitespace value shows as an em dash, and both label and value are encoded.
    /// </summary>
    private static void AppendCoverField(StringBuilder sb, string label, string value)
    {
        sb.Append("<div class=\"pdf-shipment-field\"><span>").Append(H(label)).Append("</span><strong>")
          .Append(H(string.IsNullOrWhiteSpace(value) ? "—" : value)).Append("</strong></div>");
    }

    /// <summary>
    /// The label is encoded. cssClass is inserted unencoded into the class name, and every caller
    /// passes a fixed literal.
    /// </summary>
    private static string StatusSummaryChip(string label, int count, string cssClass)
        => $"<div class=\"pdf-status-summary pdf-status-summary-{cssClass}\"><span>{H(label)}</span><strong>{count}</strong></div>";

    /// <summary>
    /// Must stay in step with the counting at the start of BuildPackageHtmlCore, or a badge's
    /// colour would disagree with the chip that counted it. Callers replace blank statuses first,
    /// so status is never null here.
    /// </summary>
    private static string StatusCssClass(string status)
    {
        if (status.Equals("Ready", StringComparison.OrdinalIgnoreCase)) return "ready";
        if (status.Equals("In Progress", StringComparison.OrdinalIgnoreCase) || status.Equals("Review", StringComparison.OrdinalIgnoreCase)) return "progress";
        return "notstarted";
    }

    /// <summary>
    /// For example, index 1, total 3, previous "Invoice" and next "Packing List" give "Document 2
    /// of 3" followed by "Previous: Invoice &amp;nbsp;&amp;bull;&amp;nbsp; Next: Packing List". A
    /// blank name leaves out its half and the separator.
    /// </summary>
    private static string BuildSingleNavigation(int index, int total, string previous, string next)
    {
        if (total <= 1)
            return "<div class=\"pdf-single-nav\"><span>Saved PDF</span><span>Review this document before distribution.</span></div>";
        var sb = new StringBuilder();
        sb.Append("<div class=\"pdf-single-nav\"><span><b>Document ").Append(index + 1).Append(" of ").Append(total).Append("</b></span><span>");
        if (!string.IsNullOrWhiteSpace(previous)) sb.Append("Previous: ").Append(H(previous));
        if (!string.IsNullOrWhiteSpace(previous) && !string.IsNullOrWhiteSpace(next)) sb.Append(" &nbsp;&bull;&nbsp; ");
        if (!string.IsNullOrWhiteSpace(next)) sb.Append("Next: ").Append(H(next));
        sb.Append("</span></div>");
        return sb.ToString();
    }

    private static string BuildPrintCss(string documentName, string shipmentNumber, bool includePackageStyles)
    {
        // Both values go inside quoted CSS content strings, so they are escaped with Css rather
        // than H.
        var displayName = Css(documentName);
        // The package builders have already replaced a blank number with the date, so this text
        // mainly appears on single documents.
        var shipment = Css(string.IsNullOrWhiteSpace(shipmentNumber) ? "(not assigned)" : shipmentNumber);
        var sb = new StringBuilder();
        // Margins are given in top, right, bottom, left order. The four margin boxes and
        // counter(pages) take effect only in a renderer that supports CSS paged media.
        sb.AppendLine("@page {");
        sb.AppendLine("  size: Letter;");
        sb.AppendLine("  margin: 0.72in 0.55in 0.70in 0.55in;");
        sb.AppendLine("  @top-left { content: \"Shipping Documents Pro\"; font-family: Arial, Helvetica, sans-serif; font-size: 8pt; font-weight: 700; color: #244d73; }");
        sb.Append("  @top-right { content: \"").Append(displayName).AppendLine("\"; font-family: Arial, Helvetica, sans-serif; font-size: 8pt; font-weight: 700; color: #5a6f82; }");
        sb.Append("  @bottom-left { content: \"Shipment ").Append(shipment).AppendLine("\"; font-family: Arial, Helvetica, sans-serif; font-size: 7.5pt; color: #6c7e8f; }");
        sb.AppendLine("  @bottom-right { content: \"Page \" counter(page) \" of \" counter(pages); font-family: Arial, Helvetica, sans-serif; font-size: 7.5pt; color: #6c7e8f; }");
        sb.AppendLine("}");
        // Keeps background colours, such as status badges and panels, when printing.
        sb.AppendLine("html { -webkit-print-color-adjust: exact; print-color-adjust: exact; }");
        sb.AppendLine("body { background:#fff !important; }");
        sb.AppendLine(".doc { width:100%; }");
        sb.AppendLine(".pdf-single-nav, .pdf-package-nav { font-family: Arial, Helvetica, sans-serif; border:1px solid #d7e1ea; background:#f5f8fb; color:#52687c; border-radius:5px; padding:7px 10px; margin:0 0 12px 0; font-size:8pt; display:flex; align-items:center; justify-content:space-between; gap:12px; }");
        sb.AppendLine(".pdf-single-nav b { color:#244d73; }");
        sb.AppendLine(".pdf-package-nav a, .pdf-back-link a, .pdf-toc a { color:#176fbe; text-decoration:none; }");
        sb.AppendLine(".pdf-back-link { font-family:Arial, Helvetica, sans-serif; font-size:8pt; text-align:right; margin:12px 0 0; padding-top:7px; border-top:1px solid #dbe3ea; }");
        sb.AppendLine(".pdf-output-note { font-size:7.5pt; color:#6c7e8f; }");
        // Long tables may split across pages, but single rows stay whole, and thead and tfoot
        // repeat on each page.
        sb.AppendLine("table { page-break-inside:auto; }");
        sb.AppendLine("tr { page-break-inside:avoid; page-break-after:auto; }");
        sb.AppendLine("thead { display:table-header-group; }");
        sb.AppendLine("tfoot { display:table-footer-group; }");
        sb.AppendLine(".box, .notice, .signature { break-inside:avoid; page-break-inside:avoid; }");
        // Only the package builders request these rules. Single documents have no cover, sections
        // or summary to style.
        if (includePackageStyles)
        {
            sb.AppendLine(".pdf-package-body { margin:0; font-family:Arial, Helvetica, sans-serif; color:#25384a; }");
            // The cover always ends its page, so the first document starts on a new page.
            sb.AppendLine(".pdf-package-cover { break-after:page; page-break-after:always; padding:0.08in 0.02in 0; }");
            sb.AppendLine(".pdf-cover-brand-row { display:flex; align-items:flex-start; justify-content:space-between; gap:22px; padding:2px 0 14px; border-bottom:2px solid #dbe5ee; }");
            sb.AppendLine(".pdf-package-kicker { color:#176fbe; font-size:8.5pt; font-weight:700; letter-spacing:1.05px; margin-bottom:6px; }");
            sb.AppendLine(".pdf-package-cover h1 { color:#173a5e; font-size:24pt; line-height:1.08; letter-spacing:-.25px; margin:0 0 5px; }");
            sb.AppendLine(".pdf-package-subtitle { color:#6b7e90; font-size:8.8pt; }");
            sb.AppendLine(".pdf-cover-shipment-badge { min-width:1.7in; border:1px solid #c9d9e7; border-radius:7px; background:#f4f8fc; padding:9px 12px; text-align:right; }");
            sb.AppendLine(".pdf-cover-shipment-badge span { display:block; color:#6c8194; font-size:7pt; font-weight:700; letter-spacing:.8px; margin-bottom:3px; }");
            sb.AppendLine(".pdf-cover-shipment-badge strong { color:#244d73; font-size:10pt; }");
            sb.AppendLine(".pdf-cover-status-summary { display:flex; gap:8px; margin:10px 0 11px; }");
            sb.AppendLine(".pdf-status-summary, .pdf-status-total { flex:1; min-width:0; border:1px solid #dbe4ec; border-radius:6px; padding:8px 10px; display:flex; align-items:center; justify-content:space-between; gap:8px; }");
            sb.AppendLine(".pdf-status-summary span, .pdf-status-total span { font-size:7.5pt; font-weight:700; }");
            sb.AppendLine(".pdf-status-summary strong, .pdf-status-total strong { font-size:11pt; }");
            sb.AppendLine(".pdf-status-summary-ready { background:#f2faf4; border-color:#cde4d3; color:#27623a; }");
            sb.AppendLine(".pdf-status-summary-progress { background:#fff8e9; border-color:#ead7aa; color:#7d5816; }");
            sb.AppendLine(".pdf-status-summary-notstarted { background:#f4f7fa; border-color:#dbe4ec; color:#556b7e; }");
            sb.AppendLine(".pdf-status-total { background:#edf5fc; border-color:#caddeb; color:#244d73; }");
            sb.AppendLine(".pdf-cover-section-title { color:#244d73; font-size:9pt; font-weight:700; letter-spacing:.2px; margin:0 0 7px; }");
            // Four equal columns. The 11 cover fields fill three rows, and nth-child(4n) removes
            // the right border from the last column of each row.
            sb.AppendLine(".pdf-shipment-grid { display:grid; grid-template-columns:repeat(4, minmax(0, 1fr)); border:1px solid #d8e2eb; border-radius:6px; overflow:hidden; margin-bottom:14px; }");
            sb.AppendLine(".pdf-shipment-field { min-height:37px; padding:6px 9px; border-right:1px solid #e5ecf2; border-bottom:1px solid #e5ecf2; background:#fff; }");
            sb.AppendLine(".pdf-shipment-field:nth-child(4n) { border-right:0; }");
            sb.AppendLine(".pdf-shipment-field span { display:block; color:#708294; font-size:6.8pt; font-weight:700; text-transform:uppercase; letter-spacing:.35px; margin-bottom:3px; }");
            sb.AppendLine(".pdf-shipment-field strong { display:block; color:#2b4054; font-size:8.4pt; line-height:1.22; overflow-wrap:anywhere; }");
            sb.AppendLine(".pdf-contents-heading-row { display:flex; align-items:flex-end; justify-content:space-between; gap:16px; margin:1px 0 7px; }");
            sb.AppendLine(".pdf-contents-title { margin-bottom:2px; }");
            sb.AppendLine(".pdf-package-intro { color:#687c8e; font-size:7.8pt; line-height:1.35; margin:0; max-width:5.6in; }");
            sb.AppendLine(".pdf-package-date { color:#718597; font-size:7.4pt; white-space:nowrap; padding-bottom:1px; }");
            sb.AppendLine(".pdf-toc { border:1px solid #d7e1ea; border-radius:6px; overflow:hidden; }");
            // The header and the rows share these column widths so the contents table lines up.
            sb.AppendLine(".pdf-toc-header, .pdf-toc-row { display:grid; grid-template-columns:.38in 1fr 1.05in 1.10in; align-items:center; gap:8px; }");
            sb.AppendLine(".pdf-toc-header { padding:6px 9px; background:#edf4fa; color:#5b7083; font-size:6.8pt; font-weight:700; text-transform:uppercase; letter-spacing:.35px; border-bottom:1px solid #d7e1ea; }");
            sb.AppendLine(".pdf-toc-row { padding:6px 9px; border-bottom:1px solid #e8eef3; text-decoration:none; color:#243f58; background:#fff; }");
            sb.AppendLine(".pdf-toc-row:nth-child(odd) { background:#fbfdff; }");
            sb.AppendLine(".pdf-toc-row:last-child { border-bottom:0; }");
            sb.AppendLine(".pdf-toc-number { display:inline-flex; align-items:center; justify-content:center; width:20px; height:20px; border-radius:10px; background:#eaf3fb; color:#176fbe; font-size:7.5pt; font-weight:700; }");
            sb.AppendLine(".pdf-toc-name { font-size:8.5pt; font-weight:700; line-height:1.15; }");
            sb.AppendLine(".pdf-toc-status { justify-self:start; font-size:7pt; font-weight:700; border-radius:10px; padding:3px 7px; white-space:nowrap; }");
            sb.AppendLine(".pdf-status-ready { background:#eaf7ed; color:#27623a; }");
            sb.AppendLine(".pdf-status-progress { background:#fff3d9; color:#7d5816; }");
            sb.AppendLine(".pdf-status-notstarted { background:#edf2f6; color:#5c7082; }");
            sb.AppendLine(".pdf-toc-open { text-align:right; color:#176fbe; font-size:7.3pt; font-weight:700; white-space:nowrap; }");
            // Each document section starts a new page.
            sb.AppendLine(".pdf-package-document { break-before:page; page-break-before:always; }");
            // :first-of-type compares element type, and the cover is also a section. In the full
            // package this rule therefore does not match the first document; in the simple package
            // it does.
            sb.AppendLine(".pdf-package-document:first-of-type { break-before:auto; }");
            sb.AppendLine(".pdf-nav-home { font-weight:700; white-space:nowrap; }");
            sb.AppendLine(".pdf-nav-position { color:#536b80; font-weight:700; white-space:nowrap; }");
            sb.AppendLine(".pdf-nav-links { text-align:right; flex:1; }");
            sb.AppendLine(".pdf-nav-dot { color:#9aabb9; padding:0 6px; }");
            sb.AppendLine(".pdf-doc-shell { padding:0.02in 0.02in 0; }");
            sb.AppendLine(".pdf-doc-header { display:flex; align-items:flex-start; justify-content:space-between; gap:18px; margin:0 0 10px; padding:0 0 11px; border-bottom:2px solid #dbe5ee; }");
            sb.AppendLine(".pdf-doc-header-main { flex:1; min-width:0; }");
            sb.AppendLine(".pdf-doc-kicker { color:#176fbe; font-size:8pt; font-weight:700; letter-spacing:.95px; margin-bottom:5px; }");
            sb.AppendLine(".pdf-doc-header h2 { color:#173a5e; font-size:18pt; line-height:1.12; margin:0 0 4px; }");
            sb.AppendLine(".pdf-doc-subtitle { color:#6b7e90; font-size:8.2pt; }");
            sb.AppendLine(".pdf-doc-header-side { display:flex; flex-direction:column; align-items:flex-end; gap:8px; min-width:1.75in; }");
            sb.AppendLine(".pdf-doc-number-badge { border:1px solid #c9d9e7; border-radius:7px; background:#f4f8fc; padding:8px 11px; text-align:right; min-width:1.45in; }");
            sb.AppendLine(".pdf-doc-number-badge span { display:block; color:#6c8194; font-size:6.8pt; font-weight:700; letter-spacing:.75px; margin-bottom:3px; }");
            sb.AppendLine(".pdf-doc-number-badge strong { color:#244d73; font-size:9.5pt; }");
            sb.AppendLine(".pdf-doc-status-badge { font-size:7.5pt; font-weight:700; border-radius:10px; padding:4px 8px; white-space:nowrap; }");
            sb.AppendLine(".pdf-doc-details-grid { display:grid; grid-template-columns:repeat(4, minmax(0, 1fr)); border:1px solid #d8e2eb; border-radius:6px; overflow:hidden; margin:0 0 10px; }");
            sb.AppendLine(".pdf-doc-details-grid .pdf-shipment-field { min-height:35px; }");
            sb.AppendLine(".pdf-doc-meta-row { display:grid; grid-template-columns:1.2fr 1.5fr 1.8fr; gap:10px; margin:0 0 12px; }");
            sb.AppendLine(".pdf-doc-meta-row > div { border:1px solid #d8e2eb; border-radius:6px; background:#fbfdff; padding:8px 10px; min-height:32px; }");
            sb.AppendLine(".pdf-doc-meta-label { color:#6c8194; font-size:6.8pt; font-weight:700; text-transform:uppercase; letter-spacing:.35px; }");
            sb.AppendLine(".pdf-doc-meta-value { color:#2b4054; font-size:8pt; line-height:1.3; }");
            sb.AppendLine(".pdf-doc-ready-note { background:#f5fbf7 !important; border-color:#d6e7da !important; }");
            sb.AppendLine(".pdf-doc-missing { background:#fffaf0 !important; border-color:#eadfbe !important; }");
            sb.AppendLine(".pdf-doc-section-title { color:#244d73; font-size:9pt; font-weight:700; letter-spacing:.2px; margin:0 0 8px; }");
            sb.AppendLine(".pdf-doc-content { border:1px solid #d7e1ea; border-radius:6px; padding:12px 12px 8px; background:#fff; }");
            sb.AppendLine(".pdf-doc-content .doc:first-child, .pdf-doc-content > :first-child { margin-top:0 !important; }");
            // Package summary page.
            sb.AppendLine(".pdf-package-summary-page { break-before:page; page-break-before:always; padding:0.02in 0.02in 0; }");
            sb.AppendLine(".pdf-summary-hero { padding:2px 0 12px; border-bottom:2px solid #dbe5ee; margin-bottom:12px; }");
            sb.AppendLine(".pdf-summary-kicker { color:#176fbe; font-size:8pt; font-weight:700; letter-spacing:.95px; margin-bottom:5px; }");
            sb.AppendLine(".pdf-summary-hero h2 { color:#173a5e; font-size:22pt; line-height:1.1; margin:0 0 4px; }");
            sb.AppendLine(".pdf-summary-subtitle { color:#6b7e90; font-size:8.4pt; }");
            sb.AppendLine(".pdf-summary-status-summary { margin-bottom:12px; }");
            sb.AppendLine(".pdf-summary-two-col { display:grid; grid-template-columns:1.35fr 1fr; gap:12px; margin-bottom:12px; }");
            sb.AppendLine(".pdf-summary-panel { border:1px solid #d7e1ea; border-radius:7px; padding:10px 11px; background:#fff; margin-bottom:12px; }");
            sb.AppendLine(".pdf-summary-panel .pdf-doc-details-grid { margin-bottom:0; }");
            sb.AppendLine(".pdf-summary-steps { margin:2px 0 0 18px; padding:0; color:#30475c; font-size:8.2pt; line-height:1.45; }");
            sb.AppendLine(".pdf-summary-steps li { margin:0 0 7px; }");
            sb.AppendLine(".pdf-summary-note { margin-top:8px; color:#687c8e; font-size:7.7pt; }");
            sb.AppendLine(".pdf-summary-table { border:1px solid #d7e1ea; border-radius:6px; overflow:hidden; }");
            // The status table has three columns: number, name and status badge.
            sb.AppendLine(".pdf-summary-table-header, .pdf-summary-table-row { display:grid; grid-template-columns:.42in 1fr 1.2in; align-items:center; gap:10px; }");
            sb.AppendLine(".pdf-summary-table-header { padding:6px 9px; background:#edf4fa; color:#5b7083; font-size:6.8pt; font-weight:700; text-transform:uppercase; letter-spacing:.35px; border-bottom:1px solid #d7e1ea; }");
            sb.AppendLine(".pdf-summary-table-row { padding:7px 9px; border-bottom:1px solid #e8eef3; font-size:8.3pt; color:#243f58; }");
            sb.AppendLine(".pdf-summary-table-row:nth-child(odd) { background:#fbfdff; }");
            sb.AppendLine(".pdf-summary-table-row:last-child { border-bottom:0; }");
            sb.AppendLine(".pdf-summary-table-number { color:#176fbe; font-weight:700; }");
            sb.AppendLine(".pdf-summary-table-name { font-weight:700; }");
        }
        return sb.ToString();
    }

    /// <summary>
    /// The style is inserted before the first "&lt;/head&gt;", matched without case, or put in
    /// front of everything when there is none. The body tag is looked up afterwards in the changed
    /// string, so the offsets account for the inserted style.
    /// </summary>
    private static string InjectPdfLayout(string html, string css, string navigationHtml)
    {
        var withStyle = html;
        var headEnd = withStyle.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
        if (headEnd >= 0) withStyle = withStyle.Insert(headEnd, "<style>" + css + "</style>");
        else withStyle = "<style>" + css + "</style>" + withStyle;

        // The band goes right after the '>' of the first "<body" tag, keeping the tag's
        // attributes. Without a body tag, it is put in front of the whole string.
        var bodyStart = withStyle.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
        if (bodyStart >= 0)
        {
            var bodyTagEnd = withStyle.IndexOf('>', bodyStart);
            if (bodyTagEnd >= 0) withStyle = withStyle.Insert(bodyTagEnd + 1, navigationHtml);
        }
        else withStyle = navigationHtml + withStyle;
        return withStyle;
    }

    /// <summary>
    /// Returns only the inner text of the first style element. It returns an empty string when the
    /// element is missing or not closed, so the package then relies on the print CSS alone.
    /// </summary>
    private static string ExtractStyle(string html)
    {
        var styleStart = html.IndexOf("<style", StringComparison.OrdinalIgnoreCase);
        if (styleStart < 0) return string.Empty;
        var tagEnd = html.IndexOf('>', styleStart);
        if (tagEnd < 0) return string.Empty;
        var end = html.IndexOf("</style>", tagEnd, StringComparison.OrdinalIgnoreCase);
        if (end < 0) return string.Empty;
        return html[(tagEnd + 1)..end];
    }

    /// <summary>
    /// Takes the text from the end of the first body tag to the last "&lt;/body&gt;". For example,
    /// "&lt;html&gt;&lt;body class='x'&gt;A&lt;/body&gt;&lt;/html&gt;" gives "A". Without a body
    /// tag, the whole input is returned. Without a later closing tag, the text runs to the end of
    /// the input.
    /// </summary>
    private static string ExtractBody(string html)
    {
        var bodyStart = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
        if (bodyStart < 0) return html;
        var bodyTagEnd = html.IndexOf('>', bodyStart);
        if (bodyTagEnd < 0) return html;
        var end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
        if (end < 0 || end <= bodyTagEnd) end = html.Length;
        return html[(bodyTagEnd + 1)..end];
    }

    /// <summary>
    /// Lower-cases the key and turns every character that is not a letter, digit or hyphen into a
    /// hyphen, then trims hyphens from the ends. Inner runs of hyphens are kept. For example,
    /// "Commercial Invoice" gives "doc-commercial-invoice". A null or all-symbol key at index 2
    /// gives "doc-document-3".
    /// </summary>
    private static string Anchor(string key, int index)
    {
        var safe = new string((key ?? string.Empty).ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '-').ToArray()).Trim('-');
        if (string.IsNullOrWhiteSpace(safe)) safe = "document-" + (index + 1);
        return "doc-" + safe;
    }

    /// <summary>
    /// Null becomes an empty string. WebUtility.HtmlEncode then escapes the characters that could
    /// otherwise end a tag or an attribute value.
    /// </summary>
    private static string H(string value) => WebUtility.HtmlEncode(value ?? string.Empty);

    /// <summary>
    /// Backslashes are escaped first so the backslashes added for quotes are not doubled. Line
    /// breaks become spaces, because a quoted CSS string cannot contain a raw newline. "A\"B"
    /// becomes A\\\"B inside the content string.
    /// '&lt;' becomes the CSS escape \3C, so a value holding &lt;/style&gt; cannot end the style
    /// element.
    /// </summary>
    private static string Css(string value)
        => (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ").Replace("<", "\\3C ");
}
