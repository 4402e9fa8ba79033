namespace CertiFirmaNET
{
    partial class chkSignEstampa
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
            this.gBEstampa = new System.Windows.Forms.GroupBox();
            this.lblArchivo = new System.Windows.Forms.Label();
            this.txtArchivo = new System.Windows.Forms.TextBox();
            this.bArchivo = new System.Windows.Forms.Button();
            this.lblEstampa = new System.Windows.Forms.Label();
            this.txtEstampa = new System.Windows.Forms.TextBox();
            this.bEstampa = new System.Windows.Forms.Button();
            this.gBResultado = new System.Windows.Forms.GroupBox();
            this.txtResultado = new System.Windows.Forms.TextBox();
            this.bVerificar = new System.Windows.Forms.Button();
            this.oFDArchivo = new System.Windows.Forms.OpenFileDialog();
            this.oFDEstampa = new System.Windows.Forms.OpenFileDialog();
            this.gBEstampa.SuspendLayout();
            this.gBResultado.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBEstampa
            // 
            this.gBEstampa.Controls.Add(this.lblArchivo);
            this.gBEstampa.Controls.Add(this.txtArchivo);
            this.gBEstampa.Controls.Add(this.bArchivo);
            this.gBEstampa.Controls.Add(this.lblEstampa);
            this.gBEstampa.Controls.Add(this.txtEstampa);
            this.gBEstampa.Controls.Add(this.bEstampa);
            this.gBEstampa.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBEstampa.Location = new System.Drawing.Point(18, 18);
            this.gBEstampa.Name = "gBEstampa";
            this.gBEstampa.Size = new System.Drawing.Size(688, 110);
            this.gBEstampa.TabIndex = 0;
            this.gBEstampa.TabStop = false;
            this.gBEstampa.Text = "Archivo y estampa de tiempo:";
            // 
            // lblArchivo
            // 
            this.lblArchivo.Location = new System.Drawing.Point(8, 33);
            this.lblArchivo.Name = "lblArchivo";
            this.lblArchivo.Size = new System.Drawing.Size(160, 22);
            this.lblArchivo.Text = "Archivo estampado:";
            // 
            // txtArchivo
            // 
            this.txtArchivo.Location = new System.Drawing.Point(170, 30);
            this.txtArchivo.Name = "txtArchivo";
            this.txtArchivo.Size = new System.Drawing.Size(388, 22);
            this.txtArchivo.TabIndex = 0;
            // 
            // bArchivo
            // 
            this.bArchivo.Location = new System.Drawing.Point(568, 24);
            this.bArchivo.Name = "bArchivo";
            this.bArchivo.Size = new System.Drawing.Size(112, 37);
            this.bArchivo.TabIndex = 1;
            this.bArchivo.Text = "Examinar...";
            this.bArchivo.UseVisualStyleBackColor = true;
            this.bArchivo.Click += new System.EventHandler(this.bArchivo_Click);
            // 
            // lblEstampa
            // 
            this.lblEstampa.Location = new System.Drawing.Point(8, 73);
            this.lblEstampa.Name = "lblEstampa";
            this.lblEstampa.Size = new System.Drawing.Size(160, 22);
            this.lblEstampa.Text = "Estampa (.tsr):";
            // 
            // txtEstampa
            // 
            this.txtEstampa.Location = new System.Drawing.Point(170, 70);
            this.txtEstampa.Name = "txtEstampa";
            this.txtEstampa.Size = new System.Drawing.Size(388, 22);
            this.txtEstampa.TabIndex = 2;
            // 
            // bEstampa
            // 
            this.bEstampa.Location = new System.Drawing.Point(568, 64);
            this.bEstampa.Name = "bEstampa";
            this.bEstampa.Size = new System.Drawing.Size(112, 37);
            this.bEstampa.TabIndex = 3;
            this.bEstampa.Text = "Examinar...";
            this.bEstampa.UseVisualStyleBackColor = true;
            this.bEstampa.Click += new System.EventHandler(this.bEstampa_Click);
            // 
            // gBResultado
            // 
            this.gBResultado.Controls.Add(this.txtResultado);
            this.gBResultado.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.gBResultado.Location = new System.Drawing.Point(18, 138);
            this.gBResultado.Name = "gBResultado";
            this.gBResultado.Size = new System.Drawing.Size(688, 130);
            this.gBResultado.TabIndex = 1;
            this.gBResultado.TabStop = false;
            this.gBResultado.Text = "Resultado de la verificación:";
            // 
            // txtResultado
            // 
            this.txtResultado.Location = new System.Drawing.Point(8, 26);
            this.txtResultado.Multiline = true;
            this.txtResultado.Name = "txtResultado";
            this.txtResultado.ReadOnly = true;
            this.txtResultado.Size = new System.Drawing.Size(672, 96);
            this.txtResultado.TabIndex = 0;
            // 
            // bVerificar
            // 
            this.bVerificar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.bVerificar.Location = new System.Drawing.Point(590, 278);
            this.bVerificar.Name = "bVerificar";
            this.bVerificar.Size = new System.Drawing.Size(112, 37);
            this.bVerificar.TabIndex = 2;
            this.bVerificar.Text = "Verificar";
            this.bVerificar.UseVisualStyleBackColor = true;
            this.bVerificar.Click += new System.EventHandler(this.bVerificar_Click);
            // 
            // oFDArchivo
            // 
            this.oFDArchivo.Title = "Seleccione el archivo estampado";
            // 
            // oFDEstampa
            // 
            this.oFDEstampa.Filter = "Estampas de tiempo (*.tsr)|*.tsr";
            this.oFDEstampa.Title = "Seleccione la estampa de tiempo";
            // 
            // chkSignEstampa
            // 
            this.AcceptButton = this.bVerificar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(724, 330);
            this.Controls.Add(this.gBEstampa);
            this.Controls.Add(this.gBResultado);
            this.Controls.Add(this.bVerificar);
            this.MaximizeBox = false;
            this.Name = "chkSignEstampa";
            this.Text = "...:: Verificar estampa ::...";
            this.gBEstampa.ResumeLayout(false);
            this.gBEstampa.PerformLayout();
            this.gBResultado.ResumeLayout(false);
            this.gBResultado.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox gBEstampa;
        private System.Windows.Forms.Label lblArchivo;
        private System.Windows.Forms.TextBox txtArchivo;
        private System.Windows.Forms.Button bArchivo;
        private System.Windows.Forms.Label lblEstampa;
        private System.Windows.Forms.TextBox txtEstampa;
        private System.Windows.Forms.Button bEstampa;
        private System.Windows.Forms.GroupBox gBResultado;
        private System.Windows.Forms.TextBox txtResultado;
        private System.Windows.Forms.Button bVerificar;
        private System.Windows.Forms.OpenFileDialog oFDArchivo;
        private System.Windows.Forms.OpenFileDialog oFDEstampa;
    }
}
