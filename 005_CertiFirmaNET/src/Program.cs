using System;
using System.Configuration;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace CertiFirmaNET
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada del programa. Argumentos: &lt;archivo&gt; -firmar|-verificar|-firmarPdf|-firmaryestampar.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new Aplicacion().Run(args);
        }
    }

    /// <summary>
    /// Aplicación de una sola instancia. La ventana principal es ContainerPDF cuando la clave
    /// edicion de appSettings vale PDF, y Container en otro caso. Un segundo lanzamiento entrega
    /// sus argumentos a ProcessParameters de la ventana que ya está abierta.
    /// </summary>
    public class Aplicacion : WindowsFormsApplicationBase
    {
        public Aplicacion()
        {
            this.IsSingleInstance = true;
            this.ShutdownStyle = ShutdownMode.AfterMainFormCloses;
        }

        protected override void OnCreateMainForm()
        {
            if ("PDF".Equals(ConfigurationManager.AppSettings["edicion"]))
                this.MainForm = new ContainerPDF();
            else
                this.MainForm = new Container();
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            base.OnStartupNextInstance(e);
            string[] args = new string[e.CommandLine.Count];
            e.CommandLine.CopyTo(args, 0);
            // ProcessParameters lee el archivo y la operación: sin ambos solo se trae la ventana al frente.
            if (args.Length < 2) return;
            ContainerPDF containerPDF = this.MainForm as ContainerPDF;
            if (containerPDF != null)
            {
                containerPDF.BeginInvoke(new ContainerPDF.ProcessParametersDelegate(containerPDF.ProcessParameters), this, args);
            }
            else
            {
                Container container = (Container)this.MainForm;
                container.BeginInvoke(new Container.ProcessParametersDelegate(container.ProcessParameters), this, args);
            }
        }
    }
}
