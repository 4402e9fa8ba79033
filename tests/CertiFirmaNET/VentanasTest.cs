/*
 * Drives the main windows through a test subclass of the Visual Basic application class, much as
 * the program starts them. The fixture replaces mono's process arguments with the bare program
 * path for every test. App writes the edition into the loaded configuration, creates and shows the
 * main form, and can simulate a second launch. Shared helpers pump the message loop, reach private
 * fields and protected handlers by reflection, and catch modal dialogs with a timer so that a
 * ShowDialog call returns. The tests check each window, its buttons and orb items, tooltips,
 * startup and second-launch arguments, and the manuals, conditions and license dialogs.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Microsoft.VisualBasic.ApplicationServices;
using NUnit.Framework;

namespace CertiFirmaNET.Tests
{
    /// <summary>
    /// Las ventanas como las une Program (Aplicacion). El proceso toma la línea de comandos de CertiFirmaNET.exe
    /// sin argumentos en la carpeta de salida: de ella salen los argumentos de las ventanas y Application.StartupPath.
    /// </summary>
    [Apartment(ApartmentState.STA)]
    public class VentanasTest
    {
        /// <summary>
        /// Lets reflection reach private as well as public instance members.
        /// </summary>
        private const BindingFlags Todo = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private static readonly string Salida = TestContext.CurrentContext.TestDirectory;
        private string[] argumentos;

        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        [OneTimeSetUp]
        public void ComoElPrograma()
        {
            // Saves the real arguments before replacing them with the bare program path, so
            // Restaurar can put them back.
            argumentos = Environment.GetCommandLineArgs();
            mono_runtime_set_main_args(1, new[] { Path.Combine(Salida, "CertiFirmaNET.exe") });
        }

        [OneTimeTearDown]
        public void Restaurar()
        {
            mono_runtime_set_main_args(argumentos.Length, argumentos);
        }

        /// <summary>
        /// Exposes the protected startup members of Aplicacion to the tests.
        /// </summary>
        private class App : Aplicacion
        {
            public Form Ventana(string edicion)
            {
                // mono arma AppSettings en cada lectura a partir de la configuración que guarda
                object sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                // Edits the configuration object held in ConfigurationManager's private state, so
                // later AppSettings reads see the chosen edition; Remove comes first because Add
                // on an existing key would fail.
                KeyValueConfigurationCollection ajustes = ((Configuration)Campo(sistema, "cfg")).AppSettings.Settings;
                ajustes.Remove("edicion");
                ajustes.Add("edicion", edicion);
                // OnCreateMainForm assigns MainForm; showing it and pumping messages lets its Load
                // work, such as opening the welcome child, finish.
                OnCreateMainForm();
                MainForm.Show();
                Esperar();
                return MainForm;
            }

            public void Lanzar(params string[] args)
            {
                // Simulates a second launch: the arguments arrive as if from a new process.
                OnStartupNextInstance(new StartupNextInstanceEventArgs(new ReadOnlyCollection<string>(args), true));
                Esperar();
            }
        }

        /// <summary>
        /// Pumps messages for ms milliseconds of wall-clock time, sleeping 10 ms between passes, so
        /// timers and queued UI work run.
        /// </summary>
        private static void Esperar(int ms = 300)
        {
            for (DateTime fin = DateTime.Now.AddMilliseconds(ms); DateTime.Now < fin; Thread.Sleep(10))
                Application.DoEvents();
        }

        /// <summary>
        /// Walks up the base types until one declares the field. If none does, t becomes null and
        /// the next lookup throws.
        /// </summary>
        private static object Campo(object o, string nombre)
        {
            Type t = o.GetType();
            while (t.GetField(nombre, Todo) == null)
                t = t.BaseType;
            return t.GetField(nombre, Todo).GetValue(o);
        }

        private static void Evento(object o, string metodo)
        {
            // Calls the protected handler overload that takes EventArgs, for example OnMouseEnter,
            // with EventArgs.Empty.
            o.GetType().GetMethod(metodo, Todo, null, new[] { typeof(EventArgs) }, null).Invoke(o, new object[] { EventArgs.Empty });
        }

        private static ToolStripItem Elemento(Form ventana, string campo)
        {
            // The named field holds a wrapper whose own Elemento field is the ToolStripItem.
            return (ToolStripItem)Campo(Campo(ventana, campo), "Elemento");
        }

        /// <summary>Corre la acción; atiende y cierra el diálogo modal que abra y lo devuelve (o null).</summary>
        private static Form Modal(Action accion, Action<Form> atender = null)
        {
            // Set by the timer and returned; it stays null when the action opens no modal form.
            Form dialogo = null;
            Timer timer = new Timer { Interval = 100 };
            // A blocking ShowDialog runs its own message loop, so the tick fires while the action
            // is still inside it. Closing the dialog lets the action return.
            timer.Tick += (s, e) =>
            {
                dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialogo == null)
                    return;
                // Stopped first so that atender, which may pump messages itself, does not trigger
                // a second tick on the same dialog.
                timer.Stop();
                atender?.Invoke(dialogo);
                dialogo.Close();
            };
            timer.Start();
            accion();
            // If the action opened nothing modal, no message loop ran during it and the timer is
            // just stopped.
            timer.Stop();
            return dialogo;
        }

        [TestCase("PDF", typeof(ContainerPDF))]
        [TestCase("Basica", typeof(Container))]
        public void CadaEdicionMuestraSuVentanaConLaBienvenida(string edicion, Type tipo)
        {
            using (Form ventana = new App().Ventana(edicion))
            {
                Assert.IsInstanceOf(tipo, ventana);
                // At startup the only MDI child is the welcome screen.
                Assert.IsInstanceOf<frmMain>(ventana.MdiChildren.Single());
            }
        }

        /// <summary>
        /// Each pair is "element field=expected form type name", separated by spaces.
        /// </summary>
        [TestCase("PDF", "rbtnFirmarDocumentos=frmBrowseBatch rbtnFirmarEstamparDocumentos=frmBrowseBatchEstampa RoFirmarDocumentos=frmBrowseBatch " +
            "RoFirmaryEstampar=frmBrowseBatchEstampa rbFirmarPDF=frmBrowseBatchPdf rbtnVerificar=chkSign menuItemFirmarDocumento=frmBrowseBatchPdf " +
            "rbtnVerificarEstampa=chkSignEstampa roVerificarFirmas=chkSign ribbonOrbVerificarEstampa=chkSignEstampa rbAyuda=frmManuales " +
            "rbObManuales=frmManuales roCargarLicencia=CargueLicencia roCondicionesdeuso=frmCondiciones rbCondicionesUso=frmCondiciones")]
        [TestCase("Basica", "rbtnFirmarDocumentos=frmBrowseBatch rbtnVerificar=chkSign RoFirmarDocumentos=frmBrowseBatch roVerificarFirmas=chkSign " +
            "rbManual=frmManuales roManuales=frmManuales roCargarLicencia=CargueLicencia roCondicionesdeuso=frmCondiciones rbCondicionesUso=frmCondiciones")]
        public void CadaBotonYElementoDelOrbeAbreSuPantalla(string edicion, string botones)
        {
            Form ventana = new App().Ventana(edicion);
            foreach (string[] par in botones.Split(' ').Select(b => b.Split('=')))
            {
                Form dialogo = Modal(() => Elemento(ventana, par[0]).PerformClick());
                Esperar();
                // A modal dialog wins; otherwise the screen must be the single MDI child, so
                // opening one screen replaces the previous one.
                Assert.AreEqual(par[1], (dialogo ?? ventana.MdiChildren.Single()).GetType().Name, par[0]);
            }
            // roSalir must close the window and dispose it.
            Elemento(ventana, "roSalir").PerformClick();
            Esperar();
            Assert.IsTrue(ventana.IsDisposed);
        }

        /// <summary>Textos de las ayudas emergentes visibles (ToolTipWindow de mono).</summary>
        private static string[] Ayudas()
        {
            // Reads mono's internal handle table and keeps the visible tooltip windows' texts; the
            // lock holds the table steady while it is enumerated.
            Hashtable ventanas = (Hashtable)typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd").GetField("windows", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (ventanas)
                return ventanas.Keys.Cast<IntPtr>().Select(Control.FromHandle).Where(c => c != null && c.Visible && c.GetType().Name == "ToolTipWindow").Select(c => c.Text).ToArray();
        }

        [Test]
        public void AyudaEmergenteAlDetenerseSobreUnBoton()
        {
            using (Form ventana = new App().Ventana("PDF"))
            {
                ToolStripItem boton = Elemento(ventana, "rbtnFirmarEstamparDocumentos");
                // Un paso rápido no muestra nada: MouseLeave detiene el temporizador
                Evento(boton, "OnMouseEnter");
                Evento(boton, "OnMouseLeave");
                Esperar(700);
                CollectionAssert.DoesNotContain(Ayudas(), "Firmar Estampar");
                // Staying over the button must show it within 700 ms.
                Evento(boton, "OnMouseEnter");
                Esperar(700);
                CollectionAssert.Contains(Ayudas(), "Firmar Estampar");
                // A second button shows its own text while the first was shown.
                Evento(Elemento(ventana, "rbAyuda"), "OnMouseEnter");
                Esperar(700);
                CollectionAssert.Contains(Ayudas(), "Manuales Usuario");
            }
        }

        [TestCase("PDF", "-firmar", typeof(frmBrowseBatch))]
        [TestCase("PDF", "-firmaryestampar", typeof(frmBrowseBatchEstampa))]
        [TestCase("PDF", "-firmarPdf", typeof(frmBrowseBatchPdf))]
        [TestCase("Basica", "-firmarPdf", typeof(frmBrowseBatchPdf))]
        public void ArranqueConArchivoLoMuestraEnSuPantalla(string edicion, string comando, Type pantalla)
        {
            // Fixed temp name; "%PDF" is just enough content for a PDF path.
            string archivo = Path.Combine(Path.GetTempPath(), "arranque.pdf");
            File.WriteAllText(archivo, "%PDF");
            // Launch arguments are the file path then the command, as with a double-click or a
            // shell command.
            mono_runtime_set_main_args(3, new[] { Path.Combine(Salida, "CertiFirmaNET.exe"), archivo, comando });
            try
            {
                using (Form ventana = new App().Ventana(edicion))
                {
                    // The command's screen replaces the welcome as the single child and lists the
                    // file.
                    Form abierta = ventana.MdiChildren.Single();
                    Assert.IsInstanceOf(pantalla, abierta);
                    CollectionAssert.Contains(((ListBox)Campo(abierta, "lstArchivos")).Items, archivo);
                }
            }
            finally
            {
                // Returns to the fixture's bare program path rather than the original arguments.
                mono_runtime_set_main_args(1, new[] { Path.Combine(Salida, "CertiFirmaNET.exe") });
                File.Delete(archivo);
            }
        }

        [TestCase("PDF")]
        [TestCase("Basica")]
        public void SegundoLanzamientoAbreElArchivoEnSuPantalla(string edicion)
        {
            // The space in the name checks that a path with spaces arrives as one argument.
            string archivo = Path.Combine(Path.GetTempPath(), "segundo lanzamiento.txt");
            File.WriteAllText(archivo, "Hola");
            App app = new App();
            using (Form ventana = app.Ventana(edicion))
            {
                // Solo la ruta, sin comando: no abre nada
                ventana.GetType().GetMethod("ProcessParameters").Invoke(ventana, new object[] { app, new[] { archivo } });
                Assert.IsInstanceOf<frmMain>(ventana.MdiChildren.Single());
                app.Lanzar(archivo, "-verificar");
                // -verificar opens chkSign with the path; Single also checks it opened only once.
                Assert.AreEqual(archivo, ventana.MdiChildren.OfType<chkSign>().Single().RutaArchivo);
                app.Lanzar(archivo, "-firmar");
                Assert.AreEqual(archivo, ventana.MdiChildren.OfType<frmBrowseBatch>().Single().RutaArchivo);
            }
        }

        [Test]
        public void ManualesAbreElDocumentoElegido()
        {
            // mono solo abre programas con el shell: el documento de la prueba es uno que deja una marca
            string marca = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string documento = Path.Combine(Salida, "Manuales", "Prueba.exe");
            CompilerResults compilado = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = documento },
                "class M { static void Main() { System.IO.File.WriteAllText(@\"" + marca + "\", \"abierto\"); } }");
            Assert.IsFalse(compilado.Errors.HasErrors);
            object[] manuales = null;
            try
            {
                using (Form ventana = new App().Ventana("PDF"))
                    Modal(() => Elemento(ventana, "rbAyuda").PerformClick(), d =>
                    {
                        ListBox lista = (ListBox)Campo(d, "lstManuales");
                        manuales = lista.Items.Cast<object>().ToArray();
                        lista.SelectedItem = "Prueba.exe";
                        ((Button)Campo(d, "btnAbrir")).PerformClick();
                        // Waits up to about ten seconds, inside the dialog, for the launched
                        // program to leave its marker.
                        for (int i = 0; i < 100 && !File.Exists(marca); i++)
                            Esperar(100);
                    });
                // Order does not matter, but the list must hold exactly these two files.
                CollectionAssert.AreEquivalent(new[] { "Manual de usuario.txt", "Prueba.exe" }, manuales);
                Assert.IsTrue(File.Exists(marca));
            }
            finally
            {
                File.Delete(documento);
                File.Delete(marca);
            }
        }

        [Test]
        public void CondicionesMuestraElTextoInstalado()
        {
            string texto = null;
            using (Form ventana = new App().Ventana("Basica"))
                Modal(() => Elemento(ventana, "rbCondicionesUso").PerformClick(), d => texto = ((TextBox)Campo(d, "txtCondiciones")).Text);
            // Must match the installed Condiciones.txt exactly.
            Assert.AreEqual(File.ReadAllText(Path.Combine(Salida, "Condiciones.txt")), texto);
        }

        [Test]
        public void LicenciasGuardaUnaCopiaYConservaLaYaCargada()
        {
            // Los datos de aplicación (XDG_CONFIG_HOME) van a una carpeta temporal: la licencia del usuario no se toca
            string datos = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Directory.CreateDirectory(datos);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", datos);
            try
            {
                string anterior = Path.Combine(datos, "anterior.lic"), licencia = Path.Combine(datos, "licencia-prueba.lic");
                // Read after the variable is redirected, so the license folder sits under the
                // temporary data folder.
                string copia = Path.Combine(CargueLicencia.CarpetaLicencia, "licencia-prueba.lic");
                File.WriteAllText(anterior, "otra licencia");
                File.WriteAllText(licencia, "licencia de prueba");
                string estado = null;
                // Otra licencia, la nueva que la reemplaza y la ya cargada, elegida en la carpeta de la licencia
                using (Form ventana = new App().Ventana("PDF"))
                    foreach (string elegida in new[] { anterior, licencia, copia })
                        Modal(() => Elemento(ventana, "roCargarLicencia").PerformClick(), d =>
                        {
                            ((TextBox)Campo(d, "txtArchivo")).Text = elegida;
                            ((Button)Campo(d, "btnCargar")).PerformClick();
                            estado = ((Label)Campo(d, "lblEstado")).Text;
                        });
                // The last load, of the copy itself, must still report success.
                Assert.AreEqual("Licencia cargada: licencia-prueba.lic", estado);
                // Only the copy remains: loading the new license replaced the earlier one.
                CollectionAssert.AreEqual(new[] { copia }, Directory.GetFiles(CargueLicencia.CarpetaLicencia));
                // Loading the copy from its own folder kept its contents.
                Assert.AreEqual("licencia de prueba", File.ReadAllText(copia));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
                Directory.Delete(datos, true);
            }
        }
    }
}
