/*
 * Builds a selectable card that shows one certificate's details: an icon beside a stack of labels
 * for the common name, organization, organizational unit, serial number, issuer name and validity
 * dates. The constructor checks the required values before it creates any control, then lays out
 * the children and wires the same three handlers into each child. Hovering over the card or any
 * child tints the card's background. A click on the icon or a label is passed up to the enclosing
 * DlgCertitoken together with this panel.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CertiFirmaNET
{
    public class PanelCertificate : Panel
    {
        private PictureBox picIconCertificate;
        private GrowLabel lblCName;
        private GrowLabel lblIssuer;
        private GrowLabel lblserialNumber;
        private GrowLabel lblOu;
        private GrowLabel lblO;
        private GrowLabel lblValidity;

        private Panel pnlIconCertificate;

        /// <summary>
        /// Left edge of every label column; the icon is sized from it so it ends 10 pixels before
        /// the labels start.
        /// </summary>
        private int xLabelCertificate = 90;
        private int widthLabelCertificate;
        

        /// <summary>
        /// HTML colour string, converted on each hover by ColorTranslator.FromHtml.
        /// </summary>
        private string BLUE = "#CBE8F6";

        /// <summary>
        /// Public copies of the constructor arguments. serial is validated but never displayed,
        /// while the serial-number label shows serialNumber.
        /// </summary>
        public string cn, serial, issuer, serialNumber,ou,o;
        public co.com.lorvoro.listCertificate.Validity validity;

        /// <summary>
        /// Throws before any child control exists if cn, serial, validity or issuer is missing. ou,
        /// o and serialNumber may be null and are shown as given.
        /// </summary>
        public PanelCertificate(String cn, String serial, co.com.lorvoro.listCertificate.Validity validity, String issuer, String serialNumber, String ou, String o)
        {
            // This is a static setting, so it turns off cross-thread checks for every control in
            // the process, not just this panel.
            Control.CheckForIllegalCrossThreadCalls = false;
            widthLabelCertificate = 350;
            this.cn = cn;
            this.serial = serial;
            this.validity = validity;
            this.issuer = issuer;
            this.serialNumber = serialNumber;
            this.ou = ou;
            this.o = o;
            // Must run after the fields are assigned, because it reads them rather than the
            // parameters.
            validate();

            lblCName = new GrowLabel();
            lblIssuer = new GrowLabel();
            lblserialNumber = new GrowLabel();
            lblOu = new GrowLabel();
            lblO = new GrowLabel();
            lblValidity = new GrowLabel();
            picIconCertificate = new PictureBox();
            
            pnlIconCertificate = new Panel();

            ((System.ComponentModel.ISupportInitialize)(this.picIconCertificate)).BeginInit();
            this.SuspendLayout();

            this.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.BorderStyle = BorderStyle.FixedSingle;
            // 
            // picIconCertificate
            // 
            this.picIconCertificate.BackgroundImage = global::CertiFirmaNET.Properties.Resources.certificado_01_certitoken;
            this.picIconCertificate.BackgroundImageLayout = ImageLayout.Stretch;
            // With xLabelCertificate at 90, the icon is 80 pixels wide and 64 high, placed 32
            // pixels down.
            this.picIconCertificate.Location = new Point(0, 32);
            this.picIconCertificate.Name = "picIconCertificate";
            this.picIconCertificate.Size = new Size(xLabelCertificate-10, 64);
            this.picIconCertificate.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picIconCertificate.TabIndex = 3;
            this.picIconCertificate.TabStop = false;
            this.picIconCertificate.Click += new System.EventHandler(this.label_Click);
            this.picIconCertificate.MouseEnter += this.Control_MouseHover;
            this.picIconCertificate.MouseLeave += this.Control_MouseLeave;

            // 
            // lblCName
            // 
            this.lblCName.AutoSize = true;
            this.lblCName.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblCName.Location = new Point(xLabelCertificate, 3);
            this.lblCName.Margin = new Padding(3, 15, 3, 0);
            this.lblCName.Name = "lblCName";
            this.lblCName.Padding = new Padding(0, 15, 0, 0);
            this.lblCName.TabIndex = 1;
            this.lblCName.Text = this.cn;
            this.lblCName.Click += new System.EventHandler(this.label_Click);
            this.lblCName.MouseEnter += this.Control_MouseHover;
            this.lblCName.MouseLeave += this.Control_MouseLeave;

            //Se crean las variables necesarias para generar la etiqueta del emisor del certificado
            Dictionary<string, string> dictionaryIssuer = Util.StringToDictionary(issuer);
            // The issuer string is split into key/value pairs and only its CN entry is shown. The
            // Dictionary indexer throws KeyNotFoundException when no CN key is present.
            string issuerEmisor = dictionaryIssuer["CN"];

            // 
            // lblO
            // 
            this.lblO.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblO.Location = new Point(xLabelCertificate, 43);
            this.lblO.Name = "lblO";
            this.lblO.Size = new Size(this.widthLabelCertificate, 22);
            this.lblO.TabIndex = 2;
            this.lblO.Text = "Empresa: " + this.o;
            this.lblO.Click += new System.EventHandler(this.label_Click);
            this.lblO.MouseEnter += this.Control_MouseHover;
            this.lblO.MouseLeave += this.Control_MouseLeave;

            // 
            // lblOu
            // 
            this.lblOu.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            // Each following label is placed directly under the one before it, using the height
            // that label has at this point. With 22-pixel heights, the Y positions are 43, 65, 87
            // and 109, and validity sits 5 pixels lower at 136.
            this.lblOu.Location = new Point(xLabelCertificate, lblO.Location.Y + lblO.Height);
            this.lblOu.Name = "lblOu";
            this.lblOu.Size = new Size(this.widthLabelCertificate, 22);
            this.lblOu.TabIndex = 2;
            this.lblOu.Text = "Proyecto: " + this.ou;
            this.lblOu.Click += new System.EventHandler(this.label_Click);
            this.lblOu.MouseEnter += this.Control_MouseHover;
            this.lblOu.MouseLeave += this.Control_MouseLeave;

            // 
            // lblserialNumber
            // 
            this.lblserialNumber.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblserialNumber.Location = new Point(xLabelCertificate, lblOu.Location.Y + lblOu.Height);
            this.lblserialNumber.Name = "lblserialNumber";
            this.lblserialNumber.Size = new Size(this.widthLabelCertificate, 22);
            this.lblserialNumber.TabIndex = 2;
            this.lblserialNumber.Text = "Solicitud ID: " + this.serialNumber;
            this.lblserialNumber.Click += new System.EventHandler(this.label_Click);
            this.lblserialNumber.MouseEnter += this.Control_MouseHover;
            this.lblserialNumber.MouseLeave += this.Control_MouseLeave;

            // 
            // lblIssuer
            // 
            this.lblIssuer.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblIssuer.Location = new Point(xLabelCertificate, lblserialNumber.Location.Y + lblserialNumber.Height);
            this.lblIssuer.Name = "lblIssuer";
            this.lblIssuer.Size = new Size(this.widthLabelCertificate, 22);
            this.lblIssuer.TabIndex = 2;
            this.lblIssuer.Text = "Emisor: " + issuerEmisor;
            this.lblIssuer.Click += new System.EventHandler(this.label_Click);
            this.lblIssuer.MouseEnter += this.Control_MouseHover;
            this.lblIssuer.MouseLeave += this.Control_MouseLeave;

            // 
            // lblValidity
            // 
            this.lblValidity.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblValidity.Location = new Point(xLabelCertificate, lblIssuer.Location.Y + lblIssuer.Height+5);
            this.lblValidity.Name = "lblValidity";
            this.lblValidity.Size = new Size(this.widthLabelCertificate, 22);
            this.lblValidity.TabIndex = 3;
            // NotBefore and NotAfter are concatenated as they are, so their text form depends on
            // Validity's own string conversion.
            this.lblValidity.Text = "Válido entre el " + this.validity.NotBefore + " y el " + this.validity.NotAfter;
            this.lblValidity.Click += new System.EventHandler(this.label_Click);
            this.lblValidity.MouseEnter += this.Control_MouseHover;
            this.lblValidity.MouseLeave += this.Control_MouseLeave;


            // 
            // panelCertificate
            // 
            this.BorderStyle = BorderStyle.FixedSingle;
            // The panel's own Click is never subscribed, so only clicks on these children reach
            // label_Click.
            this.Controls.Add(this.picIconCertificate);
            this.Controls.Add(this.lblValidity);
            this.Controls.Add(this.lblIssuer);
            this.Controls.Add(this.lblCName);
            this.Controls.Add(this.lblOu);
            this.Controls.Add(this.lblO);
            this.Controls.Add(this.lblserialNumber);
            ((System.ComponentModel.ISupportInitialize)(this.picIconCertificate)).EndInit();
            this.Name = "panelCertificate1";
            // The card is 420 pixels wide and 124 high; the extra 10 below brings the height to
            // 134.
            this.Size = new Size(420, 124);
            this.TabIndex = 0;
            this.MouseEnter += this.Control_MouseHover;
            this.MouseLeave += this.Control_MouseLeave;
            
            this.Height += 10;
            // This later assignment wins over the two earlier FixedSingle settings, so the
            // finished card has no border.
            this.BorderStyle = BorderStyle.None;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Children subscribe to this as well. When the pointer moves from the card onto a child,
        /// the card's leave resets the colour to white and the child's enter turns it blue again,
        /// so the highlight stays on.
        /// </summary>
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            activePanelCertificate(false);
        }

        private void Control_MouseHover(object sender, EventArgs e)
        {
            activePanelCertificate(true);
        }

        /// <summary>
        /// Only two states exist: the light blue from BLUE while hovered, and white otherwise. The
        /// card's starting colour is never set here, so white appears only after the first leave.
        /// </summary>
        private void activePanelCertificate(Boolean active)
        {
            if (active)
            {
                this.BackColor = ColorTranslator.FromHtml(BLUE);
            }
            else
            {
                this.BackColor = Color.White;
            }


        }

        /// <summary>
        /// Each check tests for both the empty string and null. A value that is only whitespace
        /// passes.
        /// </summary>
        private void validate()
        {

            if ("".Equals(this.cn) || this.cn == null)
            {
                throw new System.Exception("El cName del certificado no puede estar en blanco.");
            }
            if ("".Equals(this.serial) || this.serial == null)
            {
                throw new System.Exception("El serial del certificado no puede estar en blanco.");
            }

            // Validity is an object, so only null is checked; its dates are not compared.
            if (this.validity == null)
            {
                throw new System.Exception("La validez del certificado no puede estar en blanco.");
            }

            if ("".Equals(this.issuer) || this.issuer == null)
            {
                throw new System.Exception("El emisor del certificado no puede estar en blanco.");
            }
        }
        
         /// <summary>
         /// Shared by the icon and every label, so the dialog always receives the whole card,
         /// whichever child was clicked.
         /// </summary>
         private void label_Click(object sender, EventArgs e)
         {
            // The grandparent is checked, not the parent: the card is expected to sit inside an
            // intermediate container owned by the dialog. In any other placement the click is
            // ignored without an error.
            if (this.Parent != null && this.Parent.Parent !=null && this.Parent.Parent is DlgCertitoken)
            {
                ((DlgCertitoken)this.Parent.Parent).clickLabelCertificate(this);
            }
        }
        
    }
}
