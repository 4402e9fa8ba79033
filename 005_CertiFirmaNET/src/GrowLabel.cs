using System;
using System.Drawing;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    /// <summary>
    /// Etiqueta de ancho fijo que crece en alto hasta mostrar todo su texto. Con AutoSize se
    /// comporta como una etiqueta normal.
    /// </summary>
    public class GrowLabel : Label
    {
        private bool growing;

        private void resizeLabel()
        {
            if (growing || this.AutoSize) return;
            try
            {
                growing = true;
                Size size = TextRenderer.MeasureText(this.Text, this.Font, new Size(this.Width, Int32.MaxValue), TextFormatFlags.WordBreak);
                this.Height = size.Height + this.Padding.Vertical;
            }
            finally
            {
                growing = false;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            resizeLabel();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            resizeLabel();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            resizeLabel();
        }
    }
}
