/*
 * Turns a shipment into document files. Render loads a template and optional stylesheet from the
 * template folder, builds token and section data, and fills the template. Generate writes one HTML
 * file per selected document, then optionally converts each to PDF and, when more than one
 * document was selected, builds a combined package PDF. Temporary HTML for PDF conversion goes to
 * the temp folder and is deleted afterwards.
 */
using ShippingDocumentsPro.Models;

namespace ShippingDocumentsPro.Services;

public static class DocumentService
{
    /// <summary>
    /// Throws FileNotFoundException when the document's template is absent; a missing document.css
    /// only leaves the stylesheet empty.
    /// </summary>
    public static string Render(Shipment shipment, DocumentDefinition doc)
    {
        var sourcePath = Path.Combine(AppPaths.TemplateFolder, doc.TemplateFile);
        var cssPath = Path.Combine(AppPaths.TemplateFolder, "document.css");
        if (!File.Exists(sourcePath)) throw new FileNotFoundException("Template not found", sourcePath);

        var template = File.ReadAllText(sourcePath);
        var css = File.Exists(cssPath) ? File.ReadAllText(cssPath) : "";
        var (tokens, sections) = TemplateDataBuilder.Build(shipment, css);
        return HtmlTemplateEngine.Render(template, tokens, sections);
    }

    public static string WriteTempPreview(Shipment shipment, DocumentDefinition doc)
    {
        AppPaths.EnsureFolders();
        // The name depends only on the document key and shipment id, so previewing the same
        // document again overwrites the earlier file.
        var outputPath = Path.Combine(AppPaths.TempFolder, $"{doc.Key}-{shipment.Id:N}.html");
        File.WriteAllText(outputPath, Render(shipment, doc));
        return outputPath;
    }

    /// <summary>
    /// Returns the paths actually written: every HTML file, plus each PDF only when its conversion
    /// reports success, so a failed conversion just leaves that PDF out.
    /// </summary>
    public static List<string> Generate(Shipment shipment, IEnumerable<DocumentDefinition> documents, string outputFolder, bool tryPdf, IReadOnlyDictionary<string, string>? documentStatuses = null, bool includePackageCover = true)
    {
        Directory.CreateDirectory(outputFolder);
        AppPaths.EnsureFolders();
        var selectedDocuments = documents.ToList();
        var created = new List<string>();
        var rendered = new List<(DocumentDefinition Doc, string HtmlPath, string Html)>();
        // Files are prefixed with the shipment number, or with the document date as yyyyMMdd when
        // no number is set.
        var shipmentPrefix = MakeSafe(string.IsNullOrWhiteSpace(shipment.ShipmentNumber) ? shipment.DocumentDate.ToString("yyyyMMdd") : shipment.ShipmentNumber);
        foreach (var d in selectedDocuments)
        {
            var name = $"{shipmentPrefix}-{MakeSafe(d.Name)}";
            var path = Path.Combine(outputFolder, name + ".html");
            var html = Render(shipment, d);
            File.WriteAllText(path, html);
            created.Add(path);
            rendered.Add((d, path, html));
        }
        if (tryPdf)
        {
            var documentRefs = selectedDocuments.Select(d => (d.Key, d.Name)).ToList();
            for (var index = 0; index < rendered.Count; index++)
            {
                var item = rendered[index];
                var pdfPath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(item.HtmlPath) + ".pdf");
                var pdfHtml = PdfLayoutService.BuildSingleDocumentHtml(item.Html, shipment.ShipmentNumber, item.Doc.Name, index, documentRefs);
                var tmp = Path.Combine(AppPaths.TempFolder, $"pdf-{item.Doc.Key}-{Guid.NewGuid():N}.html");
                File.WriteAllText(tmp, pdfHtml);
                // The temp file is deleted even if conversion throws, and a failed delete is
                // ignored so one locked file does not abort the rest.
                try { if (PdfExporter.TryConvertHtmlToPdf(tmp, pdfPath, out _)) created.Add(pdfPath); }
                finally { try { if (File.Exists(tmp)) File.Delete(tmp); } catch { } }
            }
            // A package is built only for two or more documents; a single document already has its
            // own PDF.
            if (rendered.Count > 1)
            {
                // A status passed in by the caller wins; otherwise a document is "Ready" when
                // MissingFields finds nothing and "In Progress" when it finds anything.
                var layoutDocs = rendered.Select(r => new PdfLayoutDocument(r.Doc.Key, r.Doc.Name, r.Html,
                    documentStatuses != null && documentStatuses.TryGetValue(r.Doc.Key, out var savedStatus) ? savedStatus : DocumentRequirements.MissingFields(shipment, r.Doc.Key).Count == 0 ? "Ready" : "In Progress")).ToList();
                var packageHtml = includePackageCover
                    ? PdfLayoutService.BuildPackageHtml(shipment, layoutDocs)
                    : PdfLayoutService.BuildSimplePackageHtml(shipment, layoutDocs);
                var packageHtmlPath = Path.Combine(AppPaths.TempFolder, $"pdf-package-{Guid.NewGuid():N}.html");
                var packagePdfPath = Path.Combine(outputFolder, shipmentPrefix + "-Shipping-Documents-Package.pdf");
                File.WriteAllText(packageHtmlPath, packageHtml);
                try { if (PdfExporter.TryConvertHtmlToPdf(packageHtmlPath, packagePdfPath, out _)) created.Add(packagePdfPath); }
                finally { try { if (File.Exists(packageHtmlPath)) File.Delete(packageHtmlPath); } catch { } }
            }
        }
        return created;
    }

    /// <summary>
    /// Replaces characters invalid in file names, and spaces, with '-', so "Commercial Invoice"
    /// becomes "Commercial-Invoice".
    /// </summary>
    private static string MakeSafe(string s)
    {
        foreach (var c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '-');
        return s.Replace(' ', '-');
    }
}
