namespace CertiFirmaNET
{
    partial class dlgSignVerify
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgSignVerify));
            this.gBSignedFiles = new System.Windows.Forms.GroupBox();
            this.lVSignedFiles = new System.Windows.Forms.ListView();
            this.cId = new System.Windows.Forms.ColumnHeader();
            this.firmado = new System.Windows.Forms.ColumnHeader();
            this.verificacion = new System.Windows.Forms.ColumnHeader();
            this.firmantes = new System.Windows.Forms.ColumnHeader();
            this.bOK = new System.Windows.Forms.Button();
            this.gBSignedFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBSignedFiles
            // 
            this.gBSignedFiles.Controls.Add(this.lVSignedFiles);
            this.gBSignedFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBSignedFiles.Location = new System.Drawing.Point(18, 32);
            this.gBSignedFiles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gBSignedFiles.Name = "gBSignedFiles";
            this.gBSignedFiles.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gBSignedFiles.Size = new System.Drawing.Size(688, 246);
            this.gBSignedFiles.TabIndex = 5;
            this.gBSignedFiles.TabStop = false;
            this.gBSignedFiles.Text = "Ruta archivos firmados:";
            // 
            // lVSignedFiles
            // 
            this.lVSignedFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lVSignedFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cId,
            this.firmado,
            this.verificacion,
            this.firmantes});
            this.lVSignedFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.lVSignedFiles.FullRowSelect = true;
            this.lVSignedFiles.GridLines = true;
            this.lVSignedFiles.HideSelection = false;
            this.lVSignedFiles.Location = new System.Drawing.Point(4, 37);
            this.lVSignedFiles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lVSignedFiles.MultiSelect = false;
            this.lVSignedFiles.Name = "lVSignedFiles";
            this.lVSignedFiles.Size = new System.Drawing.Size(678, 202);
            this.lVSignedFiles.TabIndex = 0;
            this.lVSignedFiles.UseCompatibleStateImageBehavior = false;
            this.lVSignedFiles.View = System.Windows.Forms.View.Details;
            this.lVSignedFiles.SelectedIndexChanged += new System.EventHandler(this.lVSignedFiles_SelectedIndexChanged);
            this.lVSignedFiles.DoubleClick += new System.EventHandler(this.lVSignedFiles_DoubleClick);
            // 
            // cId
            // 
            this.cId.Text = "Id";
            this.cId.Width = 31;
            // 
            // firmado
            // 
            this.firmado.Text = "Ruta de archivo firmado";
            this.firmado.Width = 228;
            // 
            // verificacion
            // 
            this.verificacion.Text = "Verificación";
            this.verificacion.Width = 96;
            // 
            // firmantes
            // 
            this.firmantes.Text = "Firmantes";
            this.firmantes.Width = 94;
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.bOK.Location = new System.Drawing.Point(590, 288);
            this.bOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(112, 37);
            this.bOK.TabIndex = 6;
            this.bOK.Text = "Aceptar";
            this.bOK.UseVisualStyleBackColor = true;
            // 
            // dlgSignVerify
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(724, 362);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.gBSignedFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgSignVerify";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "...:: Resultado de verificación de archivos ::...";
            this.Load += new System.EventHandler(this.dlgSignVerify_Load);
            this.gBSignedFiles.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox gBSignedFiles;
        private System.Windows.Forms.ListView lVSignedFiles;
        private System.Windows.Forms.ColumnHeader cId;
        private System.Windows.Forms.ColumnHeader firmado;
        private System.Windows.Forms.ColumnHeader verificacion;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.ColumnHeader firmantes;
    }
}
