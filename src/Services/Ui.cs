/*
 * Ui is a static WinForms toolkit. Its factory methods create labels, text boxes, money spinners
 * and buttons with set sizes and margins. Its Style methods restyle existing buttons, inputs,
 * menus and grids in one white and light-blue palette with Segoe UI fonts. ApplyAppMenuStyle
 * installs a private renderer and color table, then walks the menu items recursively. AddRow
 * places a label and control pair into a two-column TableLayoutPanel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ShippingDocumentsPro.Services;

public static class Ui
{
    /// <summary>
    /// Default width 135 sets the label column. The 6-pixel top margin lowers the text compared
    /// with controls using the plain 3-pixel margin.
    /// </summary>
    public static Label Label(string text, int width = 135) => new() { Text = text, Width = width, TextAlign = ContentAlignment.MiddleLeft, Margin = new Padding(3, 6, 3, 3) };
    public static TextBox TextBox(string text = "", int width = 250) => new() { Text = text, Width = width, Margin = new Padding(3) };
    /// <summary>
    /// Minimum and Maximum are set before Value in the initializer, and the value is clamped to
    /// ±1,000,000,000 first, because NumericUpDown.Value throws ArgumentOutOfRangeException outside
    /// that range. For example, 2,000,000,000 becomes 1,000,000,000.
    /// </summary>
    public static NumericUpDown Money(decimal value = 0) => new() { DecimalPlaces = 2, Maximum = 1000000000, Minimum = -1000000000, Value = Math.Max(-1000000000, Math.Min(1000000000, value)), ThousandsSeparator = true, Width = 130 };
    /// <summary>
    /// Subscribes the click handler before returning. The button keeps default colors until
    /// StyleActionButton is applied.
    /// </summary>
    public static Button Button(string text, EventHandler click, int width = 110)
    {
        var b = new Button { Text = text, Width = width, Height = 32, Margin = new Padding(4) };
        b.Click += click;
        return b;
    }

    /// <summary>
    /// Restyles the button in place. Primary buttons get a solid blue fill with white text; others
    /// get a pale fill with dark-blue text. The FlatAppearance hover and pressed colors take effect
    /// only because FlatStyle is set to Flat.
    /// </summary>
    public static void StyleActionButton(Button button, bool primary = false)
    {
        // Only raises the height to at least 36; a taller button keeps its height.
        button.Height = Math.Max(button.Height, 36);
        button.Padding = new Padding(12, 0, 12, 0);
        button.Margin = new Padding(0, 0, 10, 0);
        button.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
        button.FlatStyle = FlatStyle.Flat;
        button.FlatAppearance.BorderSize = 1;
        button.FlatAppearance.BorderColor = primary ? Color.FromArgb(42, 114, 229) : Color.FromArgb(184, 207, 231);
        button.FlatAppearance.MouseOverBackColor = primary ? Color.FromArgb(58, 131, 238) : Color.FromArgb(240, 247, 255);
        button.FlatAppearance.MouseDownBackColor = primary ? Color.FromArgb(28, 96, 204) : Color.FromArgb(230, 240, 252);
        button.BackColor = primary ? Color.FromArgb(42, 114, 229) : Color.FromArgb(247, 251, 255);
        button.ForeColor = primary ? Color.White : Color.FromArgb(20, 58, 96);
        button.Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Only items already in menu.Items when this runs are styled; items added later keep their
    /// default look.
    /// </summary>
    public static void ApplyAppMenuStyle(MenuStrip menu)
    {
        menu.BackColor = Color.White;
        menu.Font = new Font("Segoe UI Semibold", 9.25F, FontStyle.Bold);
        menu.Padding = new Padding(12, 5, 6, 5);
        menu.RenderMode = ToolStripRenderMode.Professional;
        // This renderer supplies the bottom-line border and the color table defined below.
        menu.Renderer = new AppMenuRenderer();
        menu.GripStyle = ToolStripGripStyle.Hidden;

        foreach (ToolStripItem item in menu.Items)
            StyleToolStripItem(item);
    }

    /// <summary>
    /// Recurses through DropDownItems, so nested submenus at any depth get the same font and color.
    /// Separators get only a margin.
    /// </summary>
    private static void StyleToolStripItem(ToolStripItem item)
    {
        item.Font = new Font("Segoe UI Semibold", 9.25F, FontStyle.Bold);
        item.ForeColor = Color.FromArgb(26, 56, 88);

        if (item is ToolStripMenuItem menuItem)
        {
            menuItem.Padding = new Padding(10, 6, 10, 6);
            menuItem.BackColor = Color.White;
            menuItem.DropDown.BackColor = Color.White;
            menuItem.DropDown.Font = new Font("Segoe UI", 9.25F);

            foreach (ToolStripItem child in menuItem.DropDownItems)
                StyleToolStripItem(child);
        }
        else if (item is ToolStripSeparator separator)
        {
            separator.Margin = new Padding(2, 4, 2, 4);
        }
    }

    /// <summary>
    /// Dispatches on the runtime type; controls of any other type are left unchanged. TextBox and
    /// NumericUpDown lose their border entirely.
    /// </summary>
    public static void StyleInput(Control control)
    {
        switch (control)
        {
            case TextBox tx:
                tx.BorderStyle = BorderStyle.None;
                tx.BackColor = Color.White;
                tx.ForeColor = Color.FromArgb(33, 55, 79);
                tx.Font = new Font("Segoe UI", 10.25F);
                break;
            case NumericUpDown nud:
                nud.BorderStyle = BorderStyle.None;
                nud.BackColor = Color.White;
                nud.ForeColor = Color.FromArgb(33, 55, 79);
                nud.Font = new Font("Segoe UI", 10.25F);
                break;
            case ComboBox cb:
                cb.FlatStyle = FlatStyle.Flat;
                cb.BackColor = Color.White;
                cb.ForeColor = Color.FromArgb(33, 55, 79);
                cb.Font = new Font("Segoe UI", 10.25F);
                break;
            case DateTimePicker dtp:
                dtp.CalendarFont = new Font("Segoe UI", 9.5F);
                dtp.Font = new Font("Segoe UI", 10.25F);
                dtp.CalendarMonthBackground = Color.White;
                dtp.CalendarTitleBackColor = Color.FromArgb(240, 247, 255);
                dtp.CalendarTitleForeColor = Color.FromArgb(20, 54, 84);
                break;
            case CheckBox cb:
                cb.Font = new Font("Segoe UI", 9.75F);
                cb.ForeColor = Color.FromArgb(38, 62, 87);
                cb.BackColor = Color.Transparent;
                break;
        }
    }

    /// <summary>
    /// For the top menu bar, draws only a 1-pixel line along the bottom edge instead of the full
    /// border. Other strips, such as drop-downs, fall back to the base border.
    /// </summary>
    private sealed class AppMenuRenderer : ToolStripProfessionalRenderer
    {
        public AppMenuRenderer() : base(new AppMenuColorTable())
        {
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is MenuStrip)
            {
                // The using declaration disposes the pen when the block exits.
                using var pen = new Pen(Color.FromArgb(218, 228, 239));
                e.Graphics.DrawLine(pen, 0, e.ToolStrip.Height - 1, e.ToolStrip.Width, e.ToolStrip.Height - 1);
                return;
            }

            base.OnRenderToolStripBorder(e);
        }
    }

    /// <summary>
    /// Overrides only these colors; all other professional colors keep their defaults. The selected
    /// and pressed gradients use one color throughout, giving a flat highlight.
    /// </summary>
    private sealed class AppMenuColorTable : ProfessionalColorTable
    {
        public override Color MenuBorder => Color.FromArgb(214, 226, 238);
        public override Color MenuItemBorder => Color.FromArgb(184, 207, 231);
        public override Color MenuItemSelected => Color.FromArgb(240, 247, 255);
        public override Color MenuItemSelectedGradientBegin => Color.FromArgb(240, 247, 255);
        public override Color MenuItemSelectedGradientEnd => Color.FromArgb(240, 247, 255);
        public override Color MenuItemPressedGradientBegin => Color.FromArgb(232, 242, 255);
        public override Color MenuItemPressedGradientMiddle => Color.FromArgb(232, 242, 255);
        public override Color MenuItemPressedGradientEnd => Color.FromArgb(232, 242, 255);
        public override Color ToolStripDropDownBackground => Color.White;
        public override Color ImageMarginGradientBegin => Color.White;
        public override Color ImageMarginGradientMiddle => Color.White;
        public override Color ImageMarginGradientEnd => Color.White;
        public override Color SeparatorDark => Color.FromArgb(223, 231, 240);
        public override Color SeparatorLight => Color.FromArgb(223, 231, 240);
    }
    /// <summary>
    /// Header visual styles must be off, or Windows themes override the header colors and font set
    /// below. Header selection colors match the normal ones, so headers look the same when
    /// selected.
    /// </summary>
    public static void StyleDataGrid(DataGridView grid)
    {
        grid.EnableHeadersVisualStyles = false;
        grid.BackgroundColor = Color.White;
        grid.BorderStyle = BorderStyle.FixedSingle;
        grid.GridColor = Color.FromArgb(225, 233, 242);
        grid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
        grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(244, 248, 253);
        grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(23, 57, 88);
        grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
        grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Color.FromArgb(244, 248, 253);
        grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.FromArgb(23, 57, 88);
        grid.ColumnHeadersHeight = 36;
        // Keeps the 36-pixel header height fixed, so it is neither auto-sized nor dragged.
        grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        grid.DefaultCellStyle.BackColor = Color.White;
        grid.DefaultCellStyle.ForeColor = Color.FromArgb(45, 60, 74);
        grid.DefaultCellStyle.SelectionBackColor = Color.FromArgb(232, 242, 255);
        grid.DefaultCellStyle.SelectionForeColor = Color.FromArgb(20, 54, 84);
        grid.DefaultCellStyle.Font = new Font("Segoe UI", 9.25F);
        grid.RowHeadersVisible = false;
        grid.RowTemplate.Height = 30;
        grid.AllowUserToResizeRows = false;
    }
    /// <summary>
    /// Each call appends one AutoSize row style whatever row is passed. Style i matches row i only
    /// when calls run in order from row 0. The label goes in column 0 and the control in column 1.
    /// </summary>
    public static void AddRow(TableLayoutPanel table, int row, string label, Control control)
    {
        table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        table.Controls.Add(Label(label), 0, row);
        table.Controls.Add(control, 1, row);
    }
}
