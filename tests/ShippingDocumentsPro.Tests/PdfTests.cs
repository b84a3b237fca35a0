/*
 * Checks PDF output and the HTML layouts behind it. Generation tests first point the data folder
 * at a new temporary folder, with or without a copied msedge.exe, then count the .html and .pdf
 * paths DocumentService.Generate returns. Layout tests pass small HTML strings to PdfLayoutService
 * and inspect the returned markup with regular expressions.
 */
using System.Text.RegularExpressions;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class PdfTests
{
    /// <summary>
    /// Keeps the given order of keys. First throws on an unknown key, so a mistyped key fails the
    /// test instead of silently dropping a document.
    /// </summary>
    private static List<DocumentDefinition> Documents(params string[] keys) => keys.Select(k => DocumentCatalog.All.First(d => d.Key == k)).ToList();

    [Fact]
    public void GenerateWritesHtmlAndPdfPerDocumentAndThePackage()
    {
        // Copies stubs/msedge.exe into the per-user path under the new data folder where
        // PdfExporter looks, so that PDFs can be produced.
        TestData.InstallEdgeStandIn(TestData.FreshDataFolder());
        var output = Path.Combine(Path.GetTempPath(), "sdp-out-" + Guid.NewGuid().ToString("N"));
        var sample = TestDataFactory.CreateCompleteSample();

        // Three documents give three HTML files and four PDFs: one PDF per document plus the
        // combined package.
        var files = DocumentService.Generate(sample, Documents("commercial-invoice", "packing-list", "vgm-declaration"), output, true);

        Assert.Equal(3, files.Count(f => f.EndsWith(".html")));
        var pdfs = files.Where(f => f.EndsWith(".pdf")).ToList();
        Assert.Equal(4, pdfs.Count);
        Assert.Contains(pdfs, f => f.EndsWith(sample.ShipmentNumber + "-Shipping-Documents-Package.pdf"));
        foreach (var pdf in pdfs)
        {
            // A real PDF file starts with a %PDF header line.
            using var reader = new StreamReader(pdf);
            Assert.StartsWith("%PDF", reader.ReadLine());
        }

        // A single document yields just its own HTML and PDF, and no package.
        var single = DocumentService.Generate(sample, Documents("packing-list"), output + "-single", true);
        Assert.Equal(2, single.Count);
        Assert.DoesNotContain(single, f => f.EndsWith("-Shipping-Documents-Package.pdf"));
    }

    [Fact]
    public void WithoutEdgeNoPdfIsMadeButTheHtmlIsWritten()
    {
        TestData.FreshDataFolder();
        var html = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
        File.WriteAllText(html, "<html><body>x</body></html>");

        Assert.False(PdfExporter.TryConvertHtmlToPdf(html, html + ".pdf", out var message));
        Assert.StartsWith("Microsoft Edge was not found", message);

        var output = Path.Combine(Path.GetTempPath(), "sdp-out-" + Guid.NewGuid().ToString("N"));
        // Without a converter, Generate still returns the two HTML paths, each existing on disk,
        // and no PDFs.
        var files = DocumentService.Generate(TestDataFactory.CreateCompleteSample(), Documents("commercial-invoice", "packing-list"), output, true);
        Assert.Equal(2, files.Count);
        Assert.All(files, f => Assert.True(f.EndsWith(".html") && File.Exists(f)));
    }

    [Fact]
    public void PackageLinksPointAtSectionsAndStatusCountsAddUp()
    {
        var sample = TestDataFactory.CreateCompleteSample();
        // The third entry's asterisk-only key and empty status exercise the fallbacks for section
        // ids and status.
        var docs = new List<PdfLayoutDocument>
        {
            new("commercial-invoice", "Commercial Invoice", "<html><head><style>.a{}</style></head><body>one</body></html>", "Ready"),
            new("packing-list", "Packing List", "<html><body>two</body></html>", "Review"),
            new("***", "Odd", "<html><body>three</body></html>", "")
        };

        var html = PdfLayoutService.BuildPackageHtml(sample, docs);

        // Every in-page link target must be an id somewhere in the markup, so each contents link
        // lands on a section.
        var ids = Regex.Matches(html, "id=\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        foreach (Match link in Regex.Matches(html, "href=\"#([^\"]+)\""))
            Assert.Contains(link.Groups[1].Value, ids);
        Assert.Contains("doc-document-3", ids);
        // Reads the first three status-summary entries as class suffix and count. Ready counts as
        // ready, Review as progress, and the empty status as notstarted, one each.
        var counts = Regex.Matches(html, "pdf-status-summary-(\\w+)\"><span>[^<]+</span><strong>(\\d+)</strong>").Cast<Match>().Take(3)
            .ToDictionary(m => m.Groups[1].Value, m => int.Parse(m.Groups[2].Value));
        Assert.Equal(new Dictionary<string, int> { ["ready"] = 1, ["progress"] = 1, ["notstarted"] = 1 }, counts);
    }

    [Fact]
    public void SimplePackageKeepsBodiesWithOneSharedStyle()
    {
        var docs = new List<PdfLayoutDocument>
        {
            new("a", "A", "<html><head><style>.first{}</style></head><body><p>alpha</p></body></html>"),
            new("b", "B", "<html><head><style>.second{}</style></head><body><p>beta</p></body></html>")
        };

        var html = PdfLayoutService.BuildSimplePackageHtml(new Shipment { ShipmentNumber = "S-1" }, docs);

        // Only the first document's head style survives, and only once. Both bodies are merged
        // into a single body element.
        Assert.Single(Regex.Matches(html, "<style>").Cast<Match>());
        Assert.Contains(".first{}", html);
        Assert.DoesNotContain(".second{}", html);
        Assert.Single(Regex.Matches(html, "<body").Cast<Match>());
        Assert.Contains("<p>alpha</p>", html);
        Assert.Contains("<p>beta</p>", html);
    }

    [Fact]
    public void SingleDocumentClampsItsIndexAndShowsTheNeighbours()
    {
        var navigation = new List<(string, string)> { ("a", "Alpha"), ("b", "Beta"), ("c", "Gamma") };

        // Index 7 is past the three entries, so it is clamped to the last one and only Previous
        // appears. Index 1 is zero-based Beta, which shows both neighbours.
        var last = PdfLayoutService.BuildSingleDocumentHtml("<html><head></head><body>x</body></html>", "S-1", "Gamma", 7, navigation);
        var middle = PdfLayoutService.BuildSingleDocumentHtml("<html><body>x</body></html>", "S-1", "Beta", 1, navigation);
        // With no navigation and an empty shipment number, the page shows Saved PDF and Shipment
        // (not assigned).
        var alone = PdfLayoutService.BuildSingleDocumentHtml("<html><body>x</body></html>", "", "Only");
        // Both values contain </style>, yet only one appears in the output. So they are encoded
        // and cannot close the page's style block.
        var tagged = PdfLayoutService.BuildSingleDocumentHtml("<html><body>x</body></html>", "S-1</style><h1>X</h1>", "A</style>");

        Assert.Contains("Document 3 of 3", last);
        Assert.Contains("Previous: Beta", last);
        Assert.DoesNotContain("Next:", last);
        Assert.Contains("Previous: Alpha &nbsp;&bull;&nbsp; Next: Gamma", middle);
        Assert.Contains("Saved PDF", alone);
        Assert.Contains("Shipment (not assigned)", alone);
        Assert.Single(Regex.Matches(tagged, "</style>").Cast<Match>());
    }
}
