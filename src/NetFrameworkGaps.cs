#if NETFRAMEWORK
// Members that the program calls from newer .NET and that net48 lacks, added as C# 14 extension
// members so the calling code stays as written.
namespace System.Windows.Forms;

public enum HighDpiMode { DpiUnaware, SystemAware, PerMonitor, PerMonitorV2, DpiUnawareGdiScaled }

public static class NetFrameworkGaps
{
    extension(Application)
    {
        /// <summary>
        /// net48 takes its DPI mode from the application's config file, not at run time, so
        /// nothing is changed and false is returned.
        /// </summary>
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }

    extension(TextBox textBox)
    {
        /// <summary>
        /// net48 has no placeholder text; the hint is kept as the box's tooltip instead.
        /// </summary>
        public string PlaceholderText
        {
            set => new ToolTip().SetToolTip(textBox, value);
        }
    }
}
#endif
