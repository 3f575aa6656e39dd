using System.Drawing;

namespace ComboxExtended
{
    /// <summary>
    /// One entry of an ImagedComboBox: the text shown and the image drawn before it.
    /// </summary>
    public class ComboBoxItem
    {
        public string Text;
        public Image Image;

        public ComboBoxItem(string text, Image image)
        {
            Text = text;
            Image = image;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
