/*
 * Works out where the program keeps its data and reads CSV item lists into shipment items.
 * AppPaths rebuilds each path on every read. Data paths sit under the user's local application
 * data folder, and templates sit beside the executable. CsvUtil splits lines with quote handling,
 * maps columns to ShipmentItem fields by header name, and writes a starter file whose columns
 * match the importer.
 */
using System.Text;
using ShippingDocumentsPro.Models;
namespace ShippingDocumentsPro.Services;

public static class AppPaths
{
    public static string DataRoot => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LANRERIA", "ShippingDocumentsPro");
    public static string ShipmentsFolder => Path.Combine(DataRoot, "Shipments");
    public static string TempFolder => Path.Combine(DataRoot, "Temp");
    public static string MasterDataFile => Path.Combine(DataRoot, "master-data.json");
    public static string RegistrationFile => Path.Combine(DataRoot, "registration.json");
    public static string TemplateFolder => Path.Combine(AppContext.BaseDirectory, "Templates");

    /// <summary>
    /// CreateDirectory does nothing for a folder that already exists, so repeated calls are
    /// harmless.
    /// </summary>
    public static void EnsureFolders()
    {
        Directory.CreateDirectory(DataRoot);
        Directory.CreateDirectory(ShipmentsFolder);
        Directory.CreateDirectory(TempFolder);
    }
}

public static class CsvUtil
{
    /// <summary>
    /// Splits on commas outside double quotes. Quote characters are dropped, and a doubled quote
    /// inside quotes becomes one literal quote. Example: a,"b,""c""",d gives a, b,"c" and d. Fields
    /// are not trimmed.
    /// </summary>
    public static List<string> ParseLine(string line)
    {
        var fields = new List<string>();
        var cur = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"')
            {
                if (inQuotes && i + 1 < line.Length && line[i + 1] == '"') { cur.Append('"'); i++; }
                else inQuotes = !inQuotes;
            }
            else if (c == ',' && !inQuotes) { fields.Add(cur.ToString()); cur.Clear(); }
            else cur.Append(c);
        }
        // A trailing comma therefore yields an empty last field, and an empty line yields one
        // empty field.
        fields.Add(cur.ToString());
        return fields;
    }

    public static List<ShipmentItem> ImportItems(string file)
    {
        var lines = File.ReadAllLines(file);
        // An empty file gives an empty list.
        if (lines.Length == 0) return [];
        var headers = ParseLine(lines[0]).Select(h => h.Trim()).ToList();
        var list = new List<ShipmentItem>();
        for (int r = 1; r < lines.Length; r++)
        {
            if (string.IsNullOrWhiteSpace(lines[r])) continue;
            var vals = ParseLine(lines[r]);
            // Finds the column by its trimmed header, ignoring case, so column order is free. A
            // missing column or a short row gives an empty string; duplicate headers resolve to
            // the first.
            string V(string name)
            {
                int idx = headers.FindIndex(h => h.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (idx < 0 || idx >= vals.Count) return "";
                return vals[idx].Trim();
            }
            // Blank or unparsable numbers become zero and are parsed with the current culture.
            decimal D(string name) { return decimal.TryParse(V(name), out var v) ? v : 0m; }
            int I(string name) { return int.TryParse(V(name), out var v) ? v : 0; }
            list.Add(new ShipmentItem
            {
                ProductCode = V("ProductCode"),
                Description = V("Description"),
                HSCode = V("HSCode"),
                ScheduleB = V("ScheduleB"),
                CountryOfOrigin = V("CountryOfOrigin"),
                Quantity = D("Quantity"),
                Unit = string.IsNullOrWhiteSpace(V("Unit")) ? "EA" : V("Unit"),
                UnitPrice = D("UnitPrice"),
                GrossWeight = D("GrossWeight"),
                NetWeight = D("NetWeight"),
                PackageCount = I("PackageCount"),
                PackageType = V("PackageType"),
                MarksNumbers = V("MarksNumbers"),
                OriginCriterion = V("OriginCriterion"),
            });
        }
        return list;
    }

    /// <summary>
    /// The columns match the names ImportItems looks up, and an existing file is overwritten.
    /// </summary>
    public static void WriteItemsTemplate(string file)
    {
        var header = "ProductCode,Description,HSCode,ScheduleB,CountryOfOrigin,Quantity,Unit,UnitPrice,GrossWeight,NetWeight,PackageCount,PackageType,MarksNumbers,OriginCriterion";
        var sample = "ABC-100,Sample Widget,8479.89,8479899599,United States,10,EA,25.00,30,25,1,Carton,BOX 1,A";
        File.WriteAllText(file, header + "\r\n" + sample + "\r\n");
    }
}
