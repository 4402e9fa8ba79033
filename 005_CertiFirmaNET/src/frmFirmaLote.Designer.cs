namespace CertiFirmaNET
{
    partial class frmFirmaLote
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gBArchivos = new System.Windows.Forms.GroupBox();
            this.lstArchivos = new System.Windows.Forms.ListBox();
            this.bAgregar = new System.Windows.Forms.Button();
            this.bQuitar = new System.Windows.Forms.Button();
            this.gBFirmante = new System.Windows.Forms.GroupBox();
            this.lblCertificado = new System.Windows.Forms.Label();
            this.txtCertificado = new System.Windows.Forms.TextBox();
            this.bExaminar = new System.Windows.Forms.Button();
            this.bAlmacen = new System.Windows.Forms.Button();
            this.lblClave = new System.Windows.Forms.Label();
            this.txtClave = new System.Windows.Forms.TextBox();
            this.bFirmar = new System.Windows.Forms.Button();
            this.oFDArchivos = new System.Windows.Forms.OpenFileDialog();
            this.oFDCertificado = new System.Windows.Forms.OpenFileDialog();
            this.gBArchivos.SuspendLayout();
            this.gBFirmante.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBArchivos
            // 
            this.gBArchivos.Controls.Add(this.lstArchivos);
            this.gBArchivos.Controls.Add(this.bAgregar);
            this.gBArchivos.Controls.Add(this.bQuitar);
            this.gBArchivos.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBArchivos.Location = new System.Drawing.Point(18, 18);
            this.gBArchivos.Name = "gBArchivos";
            this.gBArchivos.Size = new System.Drawing.Size(688, 220);
            this.gBArchivos.TabIndex = 0;
            this.gBArchivos.TabStop = false;
            this.gBArchivos.Text = "Archivos a firmar:";
            // 
            // lstArchivos
            // 
            this.lstArchivos.HorizontalScrollbar = true;
            this.lstArchivos.Location = new System.Drawing.Point(8, 26);
            this.lstArchivos.Name = "lstArchivos";
            this.lstArchivos.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstArchivos.Size = new System.Drawing.Size(550, 184);
            this.lstArchivos.TabIndex = 0;
            // 
            // bAgregar
            // 
            this.bAgregar.Location = new System.Drawing.Point(568, 26);
            this.bAgregar.Name = "bAgregar";
            this.bAgregar.Size = new System.Drawing.Size(112, 37);
            this.bAgregar.TabIndex = 1;
            this.bAgregar.Text = "Agregar...";
            this.bAgregar.UseVisualStyleBackColor = true;
            this.bAgregar.Click += new System.EventHandler(this.bAgregar_Click);
            // 
            // bQuitar
            // 
            this.bQuitar.Location = new System.Drawing.Point(568, 71);
            this.bQuitar.Name = "bQuitar";
            this.bQuitar.Size = new System.Drawing.Size(112, 37);
            this.bQuitar.TabIndex = 2;
            this.bQuitar.Text = "Quitar";
            this.bQuitar.UseVisualStyleBackColor = true;
            this.bQuitar.Click += new System.EventHandler(this.bQuitar_Click);
            // 
            // gBFirmante
            // 
            this.gBFirmante.Controls.Add(this.lblCertificado);
            this.gBFirmante.Controls.Add(this.txtCertificado);
            this.gBFirmante.Controls.Add(this.bExaminar);
            this.gBFirmante.Controls.Add(this.bAlmacen);
            this.gBFirmante.Controls.Add(this.lblClave);
            this.gBFirmante.Controls.Add(this.txtClave);
            this.gBFirmante.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBFirmante.Location = new System.Drawing.Point(18, 248);
            this.gBFirmante.Name = "gBFirmante";
            this.gBFirmante.Size = new System.Drawing.Size(688, 110);
            this.gBFirmante.TabIndex = 1;
            this.gBFirmante.TabStop = false;
            this.gBFirmante.Text = "Certificado del firmante:";
            // 
            // lblCertificado
            // 
            this.lblCertificado.Location = new System.Drawing.Point(8, 33);
            this.lblCertificado.Name = "lblCertificado";
            this.lblCertificado.Size = new System.Drawing.Size(160, 22);
            this.lblCertificado.Text = "Archivo PKCS#12:";
            // 
            // txtCertificado
            // 
            this.txtCertificado.Location = new System.Drawing.Point(170, 30);
            this.txtCertificado.Name = "txtCertificado";
            this.txtCertificado.Size = new System.Drawing.Size(388, 22);
            this.txtCertificado.TabIndex = 0;
            // 
            // bExaminar
            // 
            this.bExaminar.Location = new System.Drawing.Point(568, 24);
            this.bExaminar.Name = "bExaminar";
            this.bExaminar.Size = new System.Drawing.Size(112, 37);
            this.bExaminar.TabIndex = 1;
            this.bExaminar.Text = "Examinar...";
            this.bExaminar.UseVisualStyleBackColor = true;
            this.bExaminar.Click += new System.EventHandler(this.bExaminar_Click);
            // 
            // bAlmacen
            // 
            this.bAlmacen.Location = new System.Drawing.Point(568, 66);
            this.bAlmacen.Name = "bAlmacen";
            this.bAlmacen.Size = new System.Drawing.Size(112, 37);
            this.bAlmacen.TabIndex = 3;
            this.bAlmacen.Text = "Almacén...";
            this.bAlmacen.UseVisualStyleBackColor = true;
            this.bAlmacen.Click += new System.EventHandler(this.bAlmacen_Click);
            // 
            // lblClave
            // 
            this.lblClave.Location = new System.Drawing.Point(8, 73);
            this.lblClave.Name = "lblClave";
            this.lblClave.Size = new System.Drawing.Size(160, 22);
            this.lblClave.Text = "Contraseña:";
            // 
            // txtClave
            // 
            this.txtClave.Location = new System.Drawing.Point(170, 70);
            this.txtClave.Name = "txtClave";
            this.txtClave.PasswordChar = '*';
            this.txtClave.Size = new System.Drawing.Size(200, 22);
            this.txtClave.TabIndex = 2;
            // 
            // bFirmar
            // 
            this.bFirmar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.bFirmar.Location = new System.Drawing.Point(590, 368);
            this.bFirmar.Name = "bFirmar";
            this.bFirmar.Size = new System.Drawing.Size(112, 37);
            this.bFirmar.TabIndex = 2;
            this.bFirmar.Text = "Firmar";
            this.bFirmar.UseVisualStyleBackColor = true;
            this.bFirmar.Click += new System.EventHandler(this.bFirmar_Click);
            // 
            // oFDArchivos
            // 
            this.oFDArchivos.Multiselect = true;
            this.oFDArchivos.Title = "Seleccione los archivos a firmar";
            // 
            // oFDCertificado
            // 
            this.oFDCertificado.Filter = "Certificados PKCS#12 (*.p12;*.pfx)|*.p12;*.pfx";
            this.oFDCertificado.Title = "Seleccione el certificado del firmante";
            // 
            // frmFirmaLote
            // 
            this.AcceptButton = this.bFirmar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(724, 420);
            this.Controls.Add(this.gBArchivos);
            this.Controls.Add(this.gBFirmante);
            this.Controls.Add(this.bFirmar);
            this.MaximizeBox = false;
            this.Name = "frmFirmaLote";
            this.Load += new System.EventHandler(this.frmFirmaLote_Load);
            this.gBArchivos.ResumeLayout(false);
            this.gBFirmante.ResumeLayout(false);
            this.gBFirmante.PerformLayout();
            this.ResumeLayout(false);

        }

        protected System.Windows.Forms.GroupBox gBArchivos;
        private System.Windows.Forms.ListBox lstArchivos;
        private System.Windows.Forms.Button bAgregar;
        private System.Windows.Forms.Button bQuitar;
        private System.Windows.Forms.GroupBox gBFirmante;
        private System.Windows.Forms.Label lblCertificado;
        private System.Windows.Forms.TextBox txtCertificado;
        private System.Windows.Forms.Button bExaminar;
        private System.Windows.Forms.Button bAlmacen;
        private System.Windows.Forms.Label lblClave;
        private System.Windows.Forms.TextBox txtClave;
        private System.Windows.Forms.Button bFirmar;
        protected System.Windows.Forms.OpenFileDialog oFDArchivos;
        private System.Windows.Forms.OpenFileDialog oFDCertificado;
    }
}
