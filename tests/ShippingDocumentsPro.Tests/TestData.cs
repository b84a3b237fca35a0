// The WinForms tests share one display, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShippingDocumentsPro.Tests;

/// <summary>
/// Points the program's data folder (LocalApplicationData, under Mono XDG_DATA_HOME) at a new
/// empty folder, so no test reads or writes a user's shipments.
/// </summary>
internal static class TestData
{
    public static string FreshDataFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "sdp-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        return folder;
    }

    /// <summary>
    /// Puts the Edge stand-in from stubs/ where PdfExporter looks for a per-user Edge.
    /// </summary>
    public static void InstallEdgeStandIn(string dataFolder)
    {
        var target = Path.Combine(dataFolder, "Microsoft", "Edge", "Application", "msedge.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar))!;
        File.Copy(Path.Combine(root, "stubs", "msedge.exe"), target, true);
        System.Diagnostics.Process.Start("chmod", $"+x \"{target}\"")!.WaitForExit();
    }
}
