/*
 * Fills a template in two passes: each {{#name}}…{{/name}} block is repeated once per row of that
 * section, then {{token}} placeholders are replaced from the top-level values.
 */
using System.Text.RegularExpressions;

namespace ShippingDocumentsPro.Services;

public static class HtmlTemplateEngine
{
    public static string Render(string template, Dictionary<string, string> tokens, Dictionary<string, List<Dictionary<string, string>>> sections)
    {
        foreach (var section in sections)
        {
            var pattern = @"\{\{#" + Regex.Escape(section.Key) + @"\}\}([\s\S]*?)\{\{/" + Regex.Escape(section.Key) + @"\}\}";
            template = Regex.Replace(template, pattern, m =>
            {
                var block = m.Groups[1].Value;
                // Any token in the block that the row lacks is blanked here, before the top-level
                // pass, so blocks cannot show top-level values.
                return string.Concat(section.Value.Select(row => ReplaceTokens(block, row)));
            }, RegexOptions.IgnoreCase);
        }
        return ReplaceTokens(template, tokens);
    }

    private static string ReplaceTokens(string text, Dictionary<string, string> tokens)
    {
        return Regex.Replace(text, @"\{\{([A-Za-z0-9_]+)\}\}", m =>
            tokens.TryGetValue(m.Groups[1].Value, out var value) ? value : "");
    }
}
