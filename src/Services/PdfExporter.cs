/*
 * Converts an HTML file to a PDF by running a locally installed Microsoft Edge in headless print
 * mode. The path to Edge comes from FindEdge, and the result is reported as a bool plus a
 * user-facing message. Success is judged only by the output file existing with a nonzero length,
 * and any exception becomes the message instead of propagating.
 */
using System.Diagnostics;

namespace ShippingDocumentsPro.Services;

public static class PdfExporter
{
    public static bool TryConvertHtmlToPdf(string htmlPath, string pdfPath, out string message)
    {
        var edge = FindEdge();
        if (edge == null)
        {
            message = "Microsoft Edge was not found. Open the document in Edge and choose Print > Save as PDF.";
            return false;
        }

        try
        {
            // The HTML path is passed as a file URI via Uri.AbsoluteUri; a relative path makes the
            // Uri constructor throw, which ends up in the catch below.
            var psi = new ProcessStartInfo(edge)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                Arguments = $"--headless --disable-gpu --print-to-pdf-no-header --print-to-pdf=\"{pdfPath}\" \"{new Uri(htmlPath).AbsoluteUri}\""
            };
            using var p = Process.Start(psi);
            // Waits at most 30 seconds and does not end the process afterwards; the file check
            // runs either way.
            p?.WaitForExit(30000);
            // An empty file counts as failure, as does a missing one.
            if (File.Exists(pdfPath) && new FileInfo(pdfPath).Length > 0)
            {
                message = "PDF created.";
                return true;
            }
            message = "Edge did not create the PDF. Open the document in Edge and choose Print > Save as PDF.";
            return false;
        }
        catch (Exception ex)
        {
            message = ex.Message;
            return false;
        }
    }

    private static string? FindEdge()
    {
        var candidates = new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft", "Edge", "Application", "msedge.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft", "Edge", "Application", "msedge.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Edge", "Application", "msedge.exe")
        };
        // Returns the first of the three fixed install locations that exists, or null if none do.
        return candidates.FirstOrDefault(File.Exists);
    }
}
