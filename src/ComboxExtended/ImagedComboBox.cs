/*
 * Draws each row of a drop-down list itself: a square image as tall as the row, then the item's
 * text after it. The constructor hands the base item list and a repaint callback to a
 * ComboCollection, which the Items property exposes in place of the base list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComboxExtended
{
    /// <summary>
    /// A drop-down list that draws each item's image and then its text.
    /// </summary>
    public class ImagedComboBox : ComboBox
    {
        private ComboCollection<ComboBoxItem> _items = new ComboCollection<ComboBoxItem>();

        public ImagedComboBox()
        {
            // Fixed-height owner drawing makes WinForms call OnDrawItem for every row, which is
            // where the images get painted.
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
            _items.ItemsBase = base.Items;
            _items.UpdateItems = new EventHandler(OnUpdateItems);
        }

        public new ComboCollection<ComboBoxItem> Items
        {
            get { return _items; }
        }

        private void OnUpdateItems(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 when there is no item to draw, so only the background and the focus
            // rectangle are painted.
            if (e.Index >= 0)
            {
                ComboBoxItem item = _items[e.Index];
                int x = e.Bounds.Left;
                if (item.Image != null)
                {
                    // The image is scaled to a square as high as the row: in a 16-pixel row it is
                    // drawn 16x16 and the text starts at Left + 18.
                    int side = e.Bounds.Height;
                    e.Graphics.DrawImage(item.Image, x, e.Bounds.Top, side, side);
                    x += side + 2;
                }
                using (Brush brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(item.Text, e.Font, brush, x, e.Bounds.Top);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
