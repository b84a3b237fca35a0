/*
 * Shows a modal picker over the saved product library, with search narrowing the list on each
 * keystroke. It follows the same flow as the party picker. The constructor docks the layout and
 * fills the list once. RefreshList rebuilds the items from the untouched source. A ProductItem
 * wrapper supplies the display text and keeps the Product. AcceptSelection, reached by
 * double-click or "Add Product", stores the product and returns DialogResult.OK. Cancel leaves
 * SelectedProduct null.
 */
using ShippingDocumentsPro.Models;
using ShippingDocumentsPro.Services;

namespace ShippingDocumentsPro.Forms;

public class ChooseProductForm : Form
{
    private readonly ListBox list = new();
    private readonly TextBox search = new();
    /// <summary>
    /// The caller's list is held by reference and only enumerated. Searching never adds, removes or
    /// reorders its products.
    /// </summary>
    private readonly List<Product> all;
    /// <summary>
    /// Set only on a confirmed selection. Check for DialogResult.OK before using it.
    /// </summary>
    public Product? SelectedProduct { get; private set; }

    public ChooseProductForm(List<Product> products)
    {
        all = products;
        Text = "Choose Saved Product";
        Width = 760;
        Height = 560;
        MinimumSize = new Size(620, 460);
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 9.5F);
        BackColor = Color.FromArgb(248, 251, 255);

        var header = new Panel { Dock = DockStyle.Top, Height = 98, BackColor = Color.White, Padding = new Padding(24, 18, 24, 12) };
        // The header paint matches the party picker: a 1-pixel frame inset by one pixel so the
        // right and bottom edges show, plus a 6-pixel blue strip down the left side.
        header.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(214, 226, 238));
            e.Graphics.DrawRectangle(pen, 0, 0, header.Width - 1, header.Height - 1);
            using var accent = new SolidBrush(Color.FromArgb(42, 114, 229));
            e.Graphics.FillRectangle(accent, 0, 0, 6, header.Height);
        };
        header.Controls.Add(new Label { Text = "Choose Saved Product", Dock = DockStyle.Top, Height = 34, Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold), ForeColor = Color.FromArgb(20, 54, 84) });
        header.Controls.Add(new Label { Text = "Search your product library and add the selected item to this shipment.", Dock = DockStyle.Bottom, Height = 26, Font = new Font("Segoe UI", 9.5F), ForeColor = Color.FromArgb(84, 100, 116) });

        var top = new Panel { Dock = DockStyle.Top, Height = 66, BackColor = Color.White, Padding = new Padding(24, 14, 24, 10) };
        search.Dock = DockStyle.Fill;
        search.Font = new Font("Segoe UI", 10.25F);
        search.PlaceholderText = "Search product code, description, HS code, or origin";
        search.TextChanged += (_, _) => RefreshList();
        top.Controls.Add(search);

        var host = new Panel { Dock = DockStyle.Fill, BackColor = Color.White, Padding = new Padding(24, 10, 24, 12) };
        list.Dock = DockStyle.Fill;
        list.Font = new Font("Segoe UI", 10F);
        list.BorderStyle = BorderStyle.FixedSingle;
        list.DoubleClick += (_, _) => AcceptSelection();
        host.Controls.Add(list);

        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 68, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(18, 14, 18, 10), BackColor = Color.White };
        var cancel = Ui.Button("Cancel", (_, _) => Close(), 96);
        Ui.StyleActionButton(cancel);
        var ok = Ui.Button("Add Product", (_, _) => AcceptSelection(), 116);
        Ui.StyleActionButton(ok, primary: true);
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);

        // Add order matters for docking. The header, added last, is laid out first at the top,
        // then the search strip under it and the buttons at the bottom. The Fill host, added
        // first, receives the remainder.
        Controls.Add(host);
        Controls.Add(buttons);
        Controls.Add(top);
        Controls.Add(header);
        RefreshList();
    }

    private void RefreshList()
    {
        // A query that is empty or only spaces lists every product.
        var q = search.Text.Trim();
        list.Items.Clear();
        // Matching is a case-insensitive substring test over code, description, HS code and
        // origin. For example, "8471" matches any product whose HS code contains those digits. All
        // four strings are dereferenced, so none may be null.
        foreach (var p in all.Where(p => string.IsNullOrWhiteSpace(q) ||
                                         p.ProductCode.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.Description.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.HSCode.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         p.CountryOfOrigin.Contains(q, StringComparison.OrdinalIgnoreCase)))
            list.Items.Add(new ProductItem(p));
        // The first hit is selected so that "Add Product" works immediately. With no hits, the
        // selection stays empty.
        if (list.Items.Count > 0) list.SelectedIndex = 0;
    }
    private sealed class ProductItem
    {
        public Product Product { get; }

        public ProductItem(Product product)
        {
            Product = product;
        }

        public override string ToString()
        {
            // A blank code shows as "(no code)", and a blank HS code adds nothing. For example,
            // code "A-1", description "Widget" and HS "8471" give "A-1   —   Widget   HS 8471".
            var code = string.IsNullOrWhiteSpace(Product.ProductCode) ? "(no code)" : Product.ProductCode;
            var hs = string.IsNullOrWhiteSpace(Product.HSCode) ? "" : $"   HS {Product.HSCode}";
            return $"{code}   —   {Product.Description}{hs}";
        }
    }

    private void AcceptSelection()
    {
        // An empty filtered list or no highlighted row shows a prompt and keeps the dialog open.
        if (list.SelectedItem is not ProductItem item)
        {
            MessageBox.Show("Select a saved product first.", "Shipping Documents Pro", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        SelectedProduct = item.Product;
        // OK tells the caller a product was chosen. Any other close leaves the default Cancel
        // result.
        DialogResult = DialogResult.OK;
        Close();
    }
}
