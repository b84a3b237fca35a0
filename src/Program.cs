/*
 * Configures Windows Forms DPI and rendering, creates the data folders before any form opens, then
 * runs the main form until it closes.
 */
using ShippingDocumentsPro.Forms;
using ShippingDocumentsPro.Services;
namespace ShippingDocumentsPro;
internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.SetHighDpiMode(HighDpiMode.PerMonitorV2);
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        AppPaths.EnsureFolders();
        Application.Run(new MainForm());
    }
}
