/*
 * Shows the about dialog for the program, with the registration line read from RegistrationStore
 * once, when the form is built. The header, the body text and the button strip are docked panels.
 * The Close button closes the form. The second button tries to open the product website in the
 * default browser and falls back to a message box if that fails.
 */
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public sealed class AboutForm : Form
{
    public AboutForm()
    {
        Text = "About Shipping Documents Pro";
        Width = 560;
        Height = 420;
        MinimumSize = new Size(560, 420);
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.White;

        // Registration is read only here. The remaining-trial count in the body is not refreshed
        // while the dialog stays open, even if uses are spent elsewhere.
        var registration = RegistrationStore.Load();
        // Registered users see the unlimited line. Otherwise the count comes from
        // RemainingTrialOutputs for the same loaded registration, so the status and the count
        // always agree.
        var licenseText = registration.IsRegistered
            ? $"Registered — unlimited printing and PDF output"
            : $"Evaluation — {RegistrationStore.RemainingTrialOutputs(registration)} print/PDF uses remaining";
        var header = new Panel
        {
            Dock = DockStyle.Top,
            Height = 104,
            Padding = new Padding(28, 22, 28, 14),
            BackColor = Color.FromArgb(248, 251, 255)
        };
        header.Controls.Add(new Label
        {
            Text = "Shipping Documents Pro",
            Dock = DockStyle.Top,
            Height = 38,
            Font = new Font("Segoe UI Semibold", 21F, FontStyle.Bold),
            ForeColor = Color.FromArgb(18, 61, 98)
        });
        header.Controls.Add(new Label
        {
            Text = "Version 2.36",
            Dock = DockStyle.Bottom,
            Height = 24,
            Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold),
            ForeColor = Color.FromArgb(42, 114, 229)
        });

        var body = new Label
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(30, 22, 30, 18),
            Font = new Font("Segoe UI", 10F),
            ForeColor = Color.FromArgb(55, 72, 90),
            Text = "Prepare common shipping and export documents from one shipment file." +
                   "\r\n\r\nDeveloped by Harbor Lane Software\r\nharborlane.example" +
                   "\r\n\r\nRegistration: " + licenseText +
                   "\r\n\r\nShipment data is stored locally on this Windows computer." +
                   "\r\n\r\nThis About box does not perform live update checks."
        };
        // RightToLeft flow puts the first-added control at the far right. Close therefore sits
        // rightmost, with the website button to its left.
        var buttons = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            Height = 72,
            FlowDirection = FlowDirection.RightToLeft,
            Padding = new Padding(20, 16, 20, 12),
            BackColor = Color.White
        };
        var close = Ui.Button("Close", (_, _) => Close(), 100);
        Ui.StyleActionButton(close, primary: true);
        var website = Ui.Button("harborlane.example", (_, _) => OpenWebsite(), 184);
        Ui.StyleActionButton(website);
        buttons.Controls.Add(close);
        buttons.Controls.Add(website);

        // WinForms docks controls from the last added to the first. The header claims the top and
        // the buttons claim the bottom, and the Fill body, added first, gets whatever space is
        // left.
        Controls.Add(body);
        Controls.Add(buttons);
        Controls.Add(header);
    }

    private static void OpenWebsite()
    {
        // UseShellExecute must be true for a URL to open through the shell's default handler. Any
        // exception from the launch is swallowed and replaced by a message box.
        try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.harborlane.example/") { UseShellExecute = true }); }
        catch { MessageBox.Show("Visit harborlane.example for product information and support.", "Shipping Documents Pro"); }
    }
}
