/*
 * Builds a modal registration dialog that reads the stored registration once, when constructed.
 * That read fills the header's state line and the name and email boxes, and the read-only box
 * shows RegistrationCodeService's installation ID. Register checks the passcode with
 * RegistrationCodeService.IsValid. It then reloads the stored record, overwrites its name, email
 * and code, and writes it back through RegistrationStore.
 */
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

/// <summary>
/// Shows this installation's ID and evaluation state, and stores the registration once a passcode
/// that matches the ID is entered.
/// </summary>
public sealed class RegistrationForm : Form
{
    private readonly TextBox name = Ui.TextBox("", 320);
    private readonly TextBox email = Ui.TextBox("", 320);
    private readonly TextBox passcode = Ui.TextBox("", 320);

    public RegistrationForm()
    {
        Text = "Register Shipping Documents Pro";
        Width = 620;
        Height = 440;
        MinimumSize = new Size(620, 440);
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.White;

        var registration = RegistrationStore.Load();
        // A registered record shows its customer name; otherwise the header shows the remaining
        // count from RegistrationStore.RemainingTrialOutputs.
        var stateText = registration.IsRegistered
            ? $"Registered to {registration.CustomerName}"
            : $"Evaluation — {RegistrationStore.RemainingTrialOutputs(registration)} print/PDF uses remaining";
        var header = new Panel { Dock = DockStyle.Top, Height = 104, Padding = new Padding(28, 22, 28, 14), BackColor = Color.FromArgb(248, 251, 255) };
        header.Controls.Add(new Label { Text = "Register Software", Dock = DockStyle.Top, Height = 38, Font = new Font("Segoe UI Semibold", 21F, FontStyle.Bold), ForeColor = Color.FromArgb(18, 61, 98) });
        header.Controls.Add(new Label { Text = stateText, Dock = DockStyle.Bottom, Height = 24, Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold), ForeColor = Color.FromArgb(42, 114, 229) });

        var body = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(28, 20, 28, 10), BackColor = Color.White };
        // Read-only so the ID can be selected and copied for the purchase but not edited.
        var installationId = Ui.TextBox(RegistrationCodeService.GetInstallationId(), 320);
        installationId.ReadOnly = true;
        name.Text = registration.CustomerName;
        email.Text = registration.Email;
        // The row indexes 0 to 3 stack the four fields top to bottom in the two-column body.
        Ui.AddRow(body, 0, "Installation ID", installationId);
        Ui.AddRow(body, 1, "Name", name);
        Ui.AddRow(body, 2, "Email", email);
        Ui.AddRow(body, 3, "Passcode", passcode);

        // With right-to-left flow the first control added sits rightmost, so Close ends up on the
        // right and Register to its left.
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 72, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(20, 16, 20, 12), BackColor = Color.White };
        var close = Ui.Button("Close", (_, _) => Close(), 100);
        Ui.StyleActionButton(close);
        var register = Ui.Button("Register", (_, _) => Register(), 110);
        Ui.StyleActionButton(register, primary: true);
        buttons.Controls.Add(close);
        buttons.Controls.Add(register);

        // The Fill-docked body is added first, so the header and buttons added after it take their
        // edge space first and the body fills the rest; reordering these calls can make the body
        // overlap them.
        Controls.Add(body);
        Controls.Add(buttons);
        Controls.Add(header);
    }

    /// <summary>
    /// Saves only a passcode that IsValid accepts for this installation; anything else, blank
    /// included, is refused and the form stays open.
    /// </summary>
    private void Register()
    {
        if (!RegistrationCodeService.IsValid(passcode.Text))
        {
            MessageBox.Show("The passcode does not match this Installation ID.", "Register Software", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The record is loaded again instead of reusing the constructor's copy, so only these
        // three fields change and any other stored values are written back as loaded.
        var info = RegistrationStore.Load();
        info.CustomerName = name.Text.Trim();
        info.Email = email.Text.Trim();
        info.RegistrationCode = passcode.Text.Trim();
        RegistrationStore.Save(info);
        MessageBox.Show("Registration complete. Printing and PDF output are now unlimited on this computer.", "Register Software", MessageBoxButtons.OK, MessageBoxIcon.Information);
        // Close alone would make ShowDialog return Cancel; OK signals to the caller that a
        // registration was saved.
        DialogResult = DialogResult.OK;
        Close();
    }
}
