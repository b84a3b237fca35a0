/*
 * Tests the template engine and the data built for it. It first uses a small inline template, then
 * renders every catalog template from the complete sample.
 */
using System.Text.RegularExpressions;
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Tests;

public class TemplateTests
{
    [Fact]
    public void SectionsRepeatPerRowVanishWhenEmptyAndValuesAreEncoded()
    {
        var shipment = new Shipment { ShipmentNumber = "A<B>&C", Notes = "line one\r\nline two" };
        shipment.Items.Add(new ShipmentItem { Description = "first" });
        shipment.Items.Add(new ShipmentItem { Description = "<second>" });
        // Build returns the top-level values and the named sections, each section a list of
        // per-row value dictionaries.
        var (values, sections) = TemplateDataBuilder.Build(shipment, "css");

        var html = HtmlTemplateEngine.Render(
            "{{ShipmentNumber}}|{{#Items}}[{{Row}}:{{Description}}:{{ShipmentNumber}}]{{/Items}}|{{#Charges}}charge{{/Charges}}|{{Notes}}|{{Unknown}}",
            values, sections);

        // Values are HTML-encoded and CRLF becomes <br>. Items repeats per row with a 1-based Row,
        // and a top-level token inside a row renders empty. The empty Charges section and the
        // unknown token vanish.
        Assert.Equal("A&lt;B&gt;&amp;C|[1:first:][2:&lt;second&gt;:]||line one<br>line two|", html);
    }

    [Fact]
    public void EveryDocumentRendersFromTheSampleWithKnownTokensOnly()
    {
        var sample = TestDataFactory.CreateCompleteSample();
        var (values, sections) = TemplateDataBuilder.Build(sample, "");
        foreach (var doc in DocumentCatalog.All)
        {
            var template = File.ReadAllText(Path.Combine(AppPaths.TemplateFolder, doc.TemplateFile));
            var sectionNames = Regex.Matches(template, @"\{\{#(\w+)\}\}").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            foreach (var name in sectionNames) Assert.True(sections.ContainsKey(name), $"{doc.Key}: section {name}");
            var outside = template;
            foreach (var name in sectionNames)
            {
                var block = Regex.Match(template, @"\{\{#" + name + @"\}\}([\s\S]*?)\{\{/" + name + @"\}\}");
                // Tokens inside a block are checked against the first row's keys. So the sample
                // must fill every section a template uses, or any row token fails.
                var rowKeys = sections[name].Count > 0 ? sections[name][0].Keys : Enumerable.Empty<string>();
                foreach (Match token in Regex.Matches(block.Groups[1].Value, @"\{\{(\w+)\}\}"))
                    Assert.True(rowKeys.Contains(token.Groups[1].Value), $"{doc.Key}: row token {token.Value}");
                // Removing each block leaves only the top-level tokens, which must all be known
                // values.
                outside = outside.Replace(block.Value, "");
            }
            foreach (Match token in Regex.Matches(outside, @"\{\{(\w+)\}\}"))
                Assert.True(values.ContainsKey(token.Groups[1].Value), $"{doc.Key}: token {token.Value}");

            var html = DocumentService.Render(sample, doc);
            Assert.DoesNotContain("{{", html);
            Assert.Contains(sample.ShipmentNumber, html);
            Assert.Contains(sample.Exporter.CompanyName, html);
            // Item descriptions appear HTML-encoded, so the check encodes the second item's text
            // first.
            if (sectionNames.Contains("Items") || sectionNames.Contains("FtaItems"))
                Assert.Contains(System.Net.WebUtility.HtmlEncode(sample.Items[1].Description), html);
        }
    }
}
