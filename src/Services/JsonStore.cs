/*
 * Shipments are stored one JSON file each in the shipments folder, and master data in a single
 * JSON file; both are read and written through one shared set of serializer options. Loading
 * gathers every readable shipment file into a list, newest first, while saving stamps the
 * modification time and overwrites the file named after the shipment Id.
 */
using System.Text.Json;
using ShippingDocumentsPro.Models;

namespace ShippingDocumentsPro.Services;

public static class JsonStore
{
    /// <summary>
    /// Writes indented JSON and matches property names regardless of case when reading.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };

    public static List<Shipment> LoadShipments()
    {
        AppPaths.EnsureFolders();
        var items = new List<Shipment>();
        foreach (var f in Directory.EnumerateFiles(AppPaths.ShipmentsFolder, "*.json"))
        {
            // A file that fails to read or parse is skipped silently, so one bad file does not
            // stop the rest from loading.
            try
            {
                var shipment = JsonSerializer.Deserialize<Shipment>(File.ReadAllText(f), Options);
                if (shipment != null) items.Add(shipment);
            }
            catch { }
        }
        // Newest first: a shipment saved just now sorts ahead of older ones.
        return items.OrderByDescending(s => s.ModifiedAt).ToList();
    }

    public static void SaveShipment(Shipment shipment)
    {
        AppPaths.EnsureFolders();
        // Set before serializing so the stamp is part of the written file.
        shipment.ModifiedAt = DateTime.Now;
        File.WriteAllText(Path.Combine(AppPaths.ShipmentsFolder, shipment.Id + ".json"), JsonSerializer.Serialize(shipment, Options));
    }

    public static void DeleteShipment(Shipment shipment)
    {
        // A missing file is simply ignored.
        var path = Path.Combine(AppPaths.ShipmentsFolder, shipment.Id + ".json");
        if (File.Exists(path)) File.Delete(path);
    }

    public static MasterData LoadMasterData()
    {
        try
        {
            // A missing, unreadable or null-producing file all yield a fresh MasterData.
            if (File.Exists(AppPaths.MasterDataFile))
                return JsonSerializer.Deserialize<MasterData>(File.ReadAllText(AppPaths.MasterDataFile), Options) ?? new MasterData();
        }
        catch { }
        return new MasterData();
    }

    public static void SaveMasterData(MasterData data)
    {
        AppPaths.EnsureFolders();
        File.WriteAllText(AppPaths.MasterDataFile, JsonSerializer.Serialize(data, Options));
    }
}
