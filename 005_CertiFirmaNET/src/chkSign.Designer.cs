namespace CertiFirmaNET
{
    partial class chkSign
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
            this.lVArchivos = new System.Windows.Forms.ListView();
            this.cId = new System.Windows.Forms.ColumnHeader();
            this.firmado = new System.Windows.Forms.ColumnHeader();
            this.bAgregar = new System.Windows.Forms.Button();
            this.bQuitar = new System.Windows.Forms.Button();
            this.bVerificar = new System.Windows.Forms.Button();
            this.oFDArchivos = new System.Windows.Forms.OpenFileDialog();
            this.gBArchivos.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBArchivos
            // 
            this.gBArchivos.Controls.Add(this.lVArchivos);
            this.gBArchivos.Controls.Add(this.bAgregar);
            this.gBArchivos.Controls.Add(this.bQuitar);
            this.gBArchivos.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBArchivos.Location = new System.Drawing.Point(18, 18);
            this.gBArchivos.Name = "gBArchivos";
            this.gBArchivos.Size = new System.Drawing.Size(688, 246);
            this.gBArchivos.TabIndex = 0;
            this.gBArchivos.TabStop = false;
            this.gBArchivos.Text = "Archivos firmados a verificar:";
            // 
            // lVArchivos
            // 
            this.lVArchivos.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cId,
            this.firmado});
            this.lVArchivos.FullRowSelect = true;
            this.lVArchivos.GridLines = true;
            this.lVArchivos.HideSelection = false;
            this.lVArchivos.Location = new System.Drawing.Point(8, 26);
            this.lVArchivos.Name = "lVArchivos";
            this.lVArchivos.Size = new System.Drawing.Size(550, 210);
            this.lVArchivos.TabIndex = 0;
            this.lVArchivos.UseCompatibleStateImageBehavior = false;
            this.lVArchivos.View = System.Windows.Forms.View.Details;
            // 
            // cId
            // 
            this.cId.Text = "Id";
            this.cId.Width = 31;
            // 
            // firmado
            // 
            this.firmado.Text = "Ruta de archivo firmado";
            this.firmado.Width = 500;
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
            // bVerificar
            // 
            this.bVerificar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.bVerificar.Location = new System.Drawing.Point(590, 274);
            this.bVerificar.Name = "bVerificar";
            this.bVerificar.Size = new System.Drawing.Size(112, 37);
            this.bVerificar.TabIndex = 1;
            this.bVerificar.Text = "Verificar";
            this.bVerificar.UseVisualStyleBackColor = true;
            this.bVerificar.Click += new System.EventHandler(this.bVerificar_Click);
            // 
            // oFDArchivos
            // 
            this.oFDArchivos.Filter = "Archivos firmados (*.p7m;*.pdf)|*.p7m;*.pdf|Todos los archivos (*.*)|*.*";
            this.oFDArchivos.Multiselect = true;
            this.oFDArchivos.Title = "Seleccione los archivos firmados";
            // 
            // chkSign
            // 
            this.AcceptButton = this.bVerificar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(724, 326);
            this.Controls.Add(this.gBArchivos);
            this.Controls.Add(this.bVerificar);
            this.MaximizeBox = false;
            this.Name = "chkSign";
            this.Text = "...:: Verificar firmas ::...";
            this.Load += new System.EventHandler(this.chkSign_Load);
            this.gBArchivos.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox gBArchivos;
        private System.Windows.Forms.ListView lVArchivos;
        private System.Windows.Forms.ColumnHeader cId;
        private System.Windows.Forms.ColumnHeader firmado;
        private System.Windows.Forms.Button bAgregar;
        private System.Windows.Forms.Button bQuitar;
        private System.Windows.Forms.Button bVerificar;
        private System.Windows.Forms.OpenFileDialog oFDArchivos;
    }
}
