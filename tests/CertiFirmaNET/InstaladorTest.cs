using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace CertiFirmaNET.Tests
{
    /// <summary>Installer1 (Install, Commit) y el botón Almacén de las dos ventanas.</summary>
    public class InstaladorTest
    {
        /// <summary>
        /// Registry prefix for uninstall entries; the test appends the version key name, so the
        /// trailing backslash is required.
        /// </summary>
        private const string Desinstalar = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Four stores times two locations gives eight places, so with two certificates each
        /// assertion loop makes sixteen checks.
        /// </summary>
        private static readonly StoreName[] Almacenes = { StoreName.TrustedPublisher, StoreName.Root, StoreName.CertificateAuthority, StoreName.TrustedPeople };
        private static readonly StoreLocation[] Ubicaciones = { StoreLocation.LocalMachine, StoreLocation.CurrentUser };

        /// <summary>Fija los argumentos del proceso de mono: de ellos sale Application.StartupPath.</summary>
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>Indica si el certificado está en el almacén y lo quita o lo pone según <paramref name="dejar"/> (null: lo deja como está).</summary>
        private static bool Esta(StoreName nombre, StoreLocation ubicacion, X509Certificate2 certificado, bool? dejar)
        {
            // ReadWrite is opened even for a plain query (dejar null) because the same call may
            // add or remove.
            X509Store store = new X509Store(nombre, ubicacion);
            store.Open(OpenFlags.ReadWrite);
            // The presence is read before any change and is what gets returned; validOnly false
            // counts expired or untrusted certificates too.
            bool esta = store.Certificates.Find(X509FindType.FindByThumbprint, certificado.Thumbprint, false).Count > 0;
            // A null dejar matches neither comparison, so the store is left untouched.
            if (dejar == false)
                store.Remove(certificado);
            if (dejar == true)
                store.Add(certificado);
            store.Close();
            return esta;
        }

        [Test]
        public void InstalaYAgregaLosCertificadosALosAlmacenes()
        {
            // The trailing "/" is needed because later paths are built by string concatenation and
            // TARGETDIR is passed with its separator.
            string destino = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(destino + "Certificados");
            List<X509Certificate2> certificados = new List<X509Certificate2>();
            foreach (string archivo in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "Certificados")))
            {
                File.Copy(archivo, destino + "Certificados/" + Path.GetFileName(archivo));
                certificados.Add(new X509Certificate2(archivo));
            }
            // Guards against an empty or missing Certificados folder, which would make every later
            // loop pass without checking anything.
            Assert.AreEqual(2, certificados.Count);
            // Los almacenes solo los toca el instalador: se vacían antes y al final quedan como estaban.
            var estaban = new List<Tuple<StoreName, StoreLocation, X509Certificate2>>();
            // Each certificate is removed from all eight places and its prior location is
            // recorded, so the final assertions only see what the installer added.
            foreach (StoreLocation ubicacion in Ubicaciones)
                foreach (StoreName nombre in Almacenes)
                    foreach (X509Certificate2 certificado in certificados)
                        if (Esta(nombre, ubicacion, certificado, false))
                            estaban.Add(Tuple.Create(nombre, ubicacion, certificado));
            try
            {
                // Context must exist before TARGETDIR is set in its Parameters.
                Installer1 instalador = new Installer1 { Context = new InstallContext() };
                instalador.Context.Parameters["TARGETDIR"] = destino;
                // Install then Commit, the order installutil uses.
                instalador.Install(new Hashtable());
                instalador.Commit(new Hashtable());

                foreach (StoreLocation ubicacion in Ubicaciones)
                    foreach (StoreName nombre in Almacenes)
                        foreach (X509Certificate2 certificado in certificados)
                            Assert.IsTrue(Esta(nombre, ubicacion, certificado, null), ubicacion + " " + nombre + " " + certificado.Subject);
            }
            finally
            {
                // Cleanup first removes every certificate, then re-adds only the recorded ones, so
                // the stores end as before even when an assertion failed.
                foreach (StoreLocation ubicacion in Ubicaciones)
                    foreach (StoreName nombre in Almacenes)
                        certificados.ForEach(c => Esta(nombre, ubicacion, c, false));
                estaban.ForEach(e => Esta(e.Item1, e.Item2, e.Item3, true));
                Directory.Delete(destino, true);
            }
        }

        [Test]
        public void NoInstalaSobreUnaVersionAnteriorYLaDesinstala()
        {
            // El desinstalador de la versión anterior deja sus argumentos en una marca
            string carpeta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), marca = Path.Combine(carpeta, "marca");
            Directory.CreateDirectory(carpeta);
            // Compiles a tiny executable that writes its arguments, joined by spaces, to the
            // marker; running "desinstalar.exe /x" leaves "/x".
            Assert.IsFalse(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(carpeta, "desinstalar.exe") },
                "class M { static void Main(string[] a) { System.IO.File.WriteAllText(@\"" + marca + "\", string.Join(\" \", a)); } }").Errors.HasErrors);
            // Los errores de Rollback se muestran en un MessageBox: se cierran
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            // Rollback errors open modal boxes whose own message loop fires this tick; every modal
            // form is closed every 100 ms so the test cannot hang.
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            timer.Start();
            // Each previous-version key is created, tested and deleted in turn.
            foreach (string version in new[] { "CertiTool3.0.0.0", "Certifirma_is1" })
            {
                RegistryKey clave = Registry.LocalMachine.CreateSubKey(Desinstalar + version);
                try
                {
                    // A key with only DisplayName must not block installation, so the following
                    // Install is expected to succeed.
                    clave.SetValue("DisplayName", "Versión anterior");
                    // Sin UninstallString no cuenta como instalada.
                    new Installer1().Install(new Hashtable());
                    clave.SetValue("UninstallString", Path.Combine(carpeta, "desinstalar.exe") + " /x");
                    clave.SetValue("QuietUninstallString", Path.Combine(carpeta, "desinstalar.exe") + " /SILENT");
                    // The same state table goes to Install and Rollback, so what Install saved
                    // before failing is available to Rollback.
                    Hashtable estado = new Hashtable();
                    Assert.Throws<InstallException>(() => new Installer1().Install(estado), version);
                    // Como installutil: Install falló, Rollback desinstala la versión anterior
                    new Installer1().Rollback(estado);
                    // Certifirma_is1 must be uninstalled with the quiet string ("/SILENT"), the
                    // other with the normal one ("/x"); a null means nothing ran.
                    Assert.AreEqual(version == "Certifirma_is1" ? "/SILENT" : "/x", File.Exists(marca) ? File.ReadAllText(marca) : null, version);
                    // Clears the marker so the next version cannot pass on the previous result.
                    File.Delete(marca);
                }
                finally
                {
                    clave.Close();
                    Registry.LocalMachine.DeleteSubKeyTree(Desinstalar + version);
                }
            }
            timer.Stop();
            Directory.Delete(carpeta, true);
        }

        /// <summary>
        /// Depth-first search through the control tree for the first ToolStrip item with that exact
        /// text; returns null if none matches.
        /// </summary>
        private static ToolStripItem Boton(Control control, string texto)
        {
            foreach (Control hijo in control.Controls)
            {
                ToolStripItem boton = hijo is ToolStrip barra ? barra.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == texto) : null;
                // If this child's strip has no match, the child's own descendants are searched
                // before moving on.
                if ((boton = boton ?? Boton(hijo, texto)) != null)
                    return boton;
            }
            return null;
        }

        /// <summary>
        /// Lists the ids of processes whose /proc command line mentions certmgr.exe, a Linux-only
        /// check.
        /// </summary>
        private static List<int> Certmgr()
        {
            List<int> procesos = new List<int>();
            foreach (Process proceso in Process.GetProcesses())
                try
                {
                    if (File.ReadAllText("/proc/" + proceso.Id + "/cmdline").Contains("certmgr.exe"))
                        procesos.Add(proceso.Id);
                }
                catch (IOException) { }
            return procesos;
        }

        [Test]
        public void AlmacenAbreElAdministradorDeCertificados()
        {
            // El programa corre desde su carpeta, no desde la del testhost.
            string[] argumentos = Environment.GetCommandLineArgs();
            // Application.StartupPath then resolves to the test output folder, where the program
            // expects its files.
            mono_runtime_set_main_args(1, new[] { Path.Combine(TestContext.CurrentContext.TestDirectory, "CertiFirmaNET.exe") });
            try
            {
                foreach (Form ventana in new Form[] { new Container(), new ContainerPDF() })
                {
                    ventana.Show();
                    // Lets the window finish showing before the button is used.
                    Application.DoEvents();
                    List<int> antes = Certmgr();
                    Boton(ventana, "Almacen").PerformClick();
                    List<int> nuevos = new List<int>();
                    // Polls up to 100 times at 100 ms (about ten seconds) and stops as soon as a
                    // new certmgr appears.
                    for (int i = 0; i < 100 && nuevos.Count == 0; i++, Thread.Sleep(100))
                        nuevos = Certmgr().Except(antes).ToList();
                    // Kills before asserting so a failure leaves no stray process.
                    nuevos.ForEach(id => Process.GetProcessById(id).Kill());
                    ventana.Dispose();
                    Assert.AreEqual(1, nuevos.Count, ventana.GetType().Name);
                }
            }
            finally
            {
                // Restores the real arguments even if a window failed.
                mono_runtime_set_main_args(argumentos.Length, argumentos);
            }
        }
    }
}
