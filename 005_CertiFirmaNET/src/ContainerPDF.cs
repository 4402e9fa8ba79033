/*
 * Main MDI window of the signing tool. A ribbon's buttons and orb menu items open one child screen
 * at a time: signing, signing with stamp, PDF signing, signature verification or stamp
 * verification. They also open dialogs for manuals, licences and terms of use, and start the
 * certmgr.exe program. At load the command line supplies a file path and a command, and a 1 ms
 * timer then dispatches to the matching screen, or to the welcome screen when there are no
 * arguments. Each screen opener closes the current children and passes on the path in
 * nombreArchivo, while comando records the mode that ProcessParameters uses to route later
 * requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CertiFirmaNET.Properties;

namespace CertiFirmaNET
{
	public class ContainerPDF : Form
	{
		/// <summary>
		/// Has the same parameter list as ProcessParameters, so that method can be bound to it.
		/// </summary>
		public delegate void ProcessParametersDelegate(object sender, string[] args);

		/// <summary>
		/// The client area hosting the child screens; it is looked up in the constructor and read
		/// by every "already open?" check.
		/// </summary>
		private MdiClient mdi;

		/// <summary>
		/// Startup dispatch timer, created and started in Container_Load.
		/// </summary>
		private Timer timer1;

		/// <summary>
		/// Hover timers, one per ribbon button: 2 Firmar, 3 Verificar, 4 Verificar Estampa, 5
		/// Firmar y Estampar, 6 Firmar PDF, 7 Almacen, 8 Ayuda. Each starts on MouseEnter and stops
		/// on MouseLeave or on its own first tick.
		/// </summary>
		private Timer timer2 = new Timer();
		private Timer timer3 = new Timer();
		private Timer timer4 = new Timer();
		private Timer timer5 = new Timer();
		private Timer timer6 = new Timer();
		private Timer timer7 = new Timer();
		private Timer timer8 = new Timer();

		/// <summary>
		/// Element last hovered, shared by all hover timers, so a tick shows the tooltip of the
		/// button entered most recently.
		/// </summary>
		private object _ob;

		/// <summary>
		/// Path handed to the next screen that opens; null or empty means the screen opens without
		/// a file. The Mask click handlers clear it.
		/// </summary>
		public string nombreArchivo;

		/// <summary>
		/// Mode of the current screen, such as -verificar or -firmar, or null before any;
		/// ProcessParameters branches on it.
		/// </summary>
		private string comando;

		public string[] Args;

		/// <summary>
		/// Files received for signing; recreated empty by each constructor call, appended to by
		/// ProcessParameters, and passed to frmBrowseBatch by firmar.
		/// </summary>
		public static List<string> lstExternFiles;

		private bool bandera = false;

		private RibbonButton rbtnVerificar;

		private RibbonButton rbtnFirmarDocumentos;

		private RibbonButton rbtnFirmarEstamparDocumentos;

		private RibbonPanel rpBotones;

		private RibbonOrbMenuItem RoFirmarDocumentos;

		private RibbonOrbMenuItem RoFirmaryEstampar;

		private RibbonOrbMenuItem roVerificarFirmas;

		private RibbonOrbMenuItem roCargarLicencia;

		private RibbonOrbMenuItem roCondicionesdeuso;

		private RibbonSeparator ribbonSeparator9;

		private RibbonOrbMenuItem roSalir;

		private RibbonOrbRecentItem rorItem;

		private RibbonButton rbCondicionesUso;

		private RibbonOrbMenuItem ribbonOrbMenuItem1;

		private RibbonTab Opciones;

		private RibbonButton rbManual;

		private RibbonButton rbFirmarPDF;

		private RibbonOrbMenuItem menuItemFirmarDocumento;

		private RibbonButton rbtnVerificarEstampa;

		private RibbonOrbMenuItem ribbonOrbVerificarEstampa;

		private RibbonButton rbAyuda;

		private RibbonButton rbAlmacen;

		private RibbonOrbMenuItem rbObManuales;

		private RibbonOrbMenuItem rbObAlmacen;

		private Ribbon ribbon1;

		private IContainer components = null;

		/// <summary>
		/// InitializeComponent must run first: it sets IsMdiContainer, which adds the MdiClient the
		/// loop searches for, and it creates the buttons wired below. Each ribbon button and its
		/// orb menu counterpart share one handler, so both paths behave the same.
		/// </summary>
		public ContainerPDF()
		{
			this.InitializeComponent();
			foreach (Control control in base.Controls)
			{
				if (control is MdiClient)
				{
					this.mdi = (MdiClient)control;
					break;
				}
			}
			ContainerPDF.lstExternFiles = new List<string>();
			// Ribbon clicks go through the Mask handlers, which clear nombreArchivo, so a screen
			// the user starts does not inherit a command-line path.
			this.rbtnFirmarDocumentos.Click += new EventHandler(this.rbtnFirmarDocumentosMask_Click);
			this.rbtnFirmarEstamparDocumentos.Click += new EventHandler(this.rbtnFirmaryEstamparMask_Click);										
			this.rbtnVerificar.Click += new EventHandler(this.rbtnVerificarMask_Click);
			this.rbtnVerificarEstampa.Click += new EventHandler(this.rbtnVerificarEstampaMask_Click);
			this.RoFirmarDocumentos.Click += new EventHandler(this.rbtnFirmarDocumentosMask_Click);
			this.RoFirmaryEstampar.Click += new EventHandler(this.rbtnFirmaryEstamparMask_Click);
			this.rbManual.Click += new EventHandler(this.rbManual_Click);
			this.rbFirmarPDF.Click += new EventHandler(this.rbtnFirmarPdfMask_Click);
			roVerificarFirmas.Click += new EventHandler(this.rbtnVerificarMask_Click);			
			this.roCondicionesdeuso.Click += new EventHandler(roCondicionesdeuso_Click);			
			this.rbCondicionesUso.Click += new EventHandler(roCondicionesdeuso_Click);
			this.roCargarLicencia.Click += new EventHandler(roCargarLicencia_Click);
			this.menuItemFirmarDocumento.Click += new EventHandler(this.rbtnFirmarPdfMask_Click);
			this.ribbonOrbVerificarEstampa.Click += new EventHandler(this.rbtnVerificarEstampaMask_Click);										
			this.roSalir.Click += new EventHandler(roSalir_Click);

			//timer para la pantalla de firmar documentos
			timer2.Interval = 500;
			timer2.Tick += new EventHandler(timer2_Tick);
			rbtnFirmarDocumentos.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbtnFirmarDocumentos_MouseEnter);
			rbtnFirmarDocumentos.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbtnFirmarDocumentos_MouseLeave);

			//timer para la pantalla de verificar firmadas
			timer3.Interval = 500;
			timer3.Tick += new EventHandler(timer3_Tick);
			rbtnVerificar.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbtnVerificar_MouseEnter);
			rbtnVerificar.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbtnVerificar_MouseLeave);

			//timer para la pantalla de verificar Estampa
			timer4.Interval = 500;
			timer4.Tick += new EventHandler(timer4_Tick);
			rbtnVerificarEstampa.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbtnVerificarEstampa_MouseEnter);
			rbtnVerificarEstampa.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbtnVerificarEstampa_MouseLeave);

			//timer para la pantalla de firmar y estampar
			timer5.Interval = 500;
			timer5.Tick += new EventHandler(timer5_Tick);
			rbtnFirmarEstamparDocumentos.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbtnFirmarEstampar_MouseEnter);
			rbtnFirmarEstamparDocumentos.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbtnFirmarEstampar_MouseLeave);

			// Tooltip wiring for Firmar PDF, Almacen and Ayuda follows the same enter/leave
			// pattern as above.
			timer6.Interval = 500;
			timer6.Tick += new EventHandler(timer6_Tick);
			rbFirmarPDF.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbtnFirmarPdf_MouseEnter);
			rbFirmarPDF.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbtnFirmarPdf_MouseLeave);

			timer7.Interval = 500;
			timer7.Tick += new EventHandler(timer7_Tick);
			rbAlmacen.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbAlmacen_MouseEnter);
			rbAlmacen.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbAlmacen_MouseLeave);

			timer8.Interval = 500;
			timer8.Tick += new EventHandler(timer8_Tick);
			rbAyuda.MouseEnter += new System.Windows.Forms.MouseEventHandler(rbAyuda_MouseEnter);
			rbAyuda.MouseLeave += new System.Windows.Forms.MouseEventHandler(rbAyuda_MouseLeave);
		}

		/// <summary>
		/// Routes a new request whose args hold the file path first and the command last, e.g.
		/// {"C:\a.pdf", "-firmar"}, according to the screen now open. If a verification screen is
		/// open and another verification arrives, the user must confirm first. Signing requests add
		/// the path to lstExternFiles before firmar reopens the batch screen. When comando is null,
		/// the command is read from args[1] instead of the last element.
		/// </summary>
		public void ProcessParameters(object sender, string[] args)
		{
			if (comando == "-verificar")
			{
				if (args[args.Length - 1].ToString() == "-verificar")
				{
					DialogResult dialogResult = MessageBox.Show("El sistema solo puede validar un archivo a la vez desea realizar una nueva validación.", "Validación de certificados", MessageBoxButtons.YesNo);
					if (dialogResult.Equals(DialogResult.Yes))
					{
						if (args.Length > 1)
						{
							// Path.GetFullPath resolves a relative path against the current
							// working directory.
							nombreArchivo = Path.GetFullPath(args[0].ToString());
							verificar();
						}
					}
				}
				else if (args[args.Length - 1].ToString() == "-firmar")
				{
					// With a single-element args the path stays empty and no screen opens.
					nombreArchivo = "";
					if (args.Length > 1)
					{
						nombreArchivo = Path.GetFullPath(args[0].ToString());
						lstExternFiles.Add(nombreArchivo);
						firmar();
					}
				}
			}
			else if (comando == "-firmar")
			{
				if (args[args.Length - 1].ToString() == "-verificar")
				{
					if (args.Length > 1)
					{
						nombreArchivo = Path.GetFullPath(args[0].ToString());
						verificar();
					}
				}
				else if (args[args.Length - 1].ToString() == "-firmar" && args.Length > 1)
				{
					nombreArchivo = Path.GetFullPath(args[0].ToString());
					lstExternFiles.Add(nombreArchivo);
					firmar();
				}
			}
			else if (comando == null && args.Length > 1)
			{
				if (args[1].ToString() == "-verificar")
				{
					if (args.Length > 1)
					{
						nombreArchivo = Path.GetFullPath(args[0].ToString());
						verificar();
					}
				}
				else if (args[1].ToString() == "-firmar" && args.Length > 1)
				{
					nombreArchivo = Path.GetFullPath(args[0].ToString());
					lstExternFiles.Add(nombreArchivo);
					firmar();
				}
			}
		}

		private void rbtnFirmarDocumentos_MouseLeave(object sender, EventArgs e)
		{
			timer2.Stop();
		}

		/// <summary>
		/// Remembers the hovered button and starts the 500 ms delay; if MouseLeave stops the timer
		/// first, no tooltip appears.
		/// </summary>
		private void rbtnFirmarDocumentos_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer2.Start();
		}

		private void rbtnVerificarEstampa_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer4.Start();
		}

		private void rbtnFirmarEstampar_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer5.Start();
		}

		private void rbtnFirmarPdf_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer6.Start();
		}

		/// <summary>
		/// The timer stops itself, so one hover gives one tooltip rather than one every 500 ms. The
		/// tooltip is drawn at form point (20, 150), below the 138-pixel-high ribbon, and hides
		/// after 1000 ms.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			timer2.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=20;
			int positiony=150;     			
			// The exact-type check means only a RibbonButton, not a subclass, gets a tooltip.
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		private void rbtnVerificar_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer3.Start();
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 290.
		/// </summary>
		private void timer3_Tick(object sender, EventArgs e)
		{
			timer3.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=290;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 380.
		/// </summary>
		private void timer4_Tick(object sender, EventArgs e)
		{
			timer4.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=380;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 140.
		/// </summary>
		private void timer5_Tick(object sender, EventArgs e)
		{
			timer5.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=140;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 200.
		/// </summary>
		private void timer6_Tick(object sender, EventArgs e)
		{
			timer6.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=200;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 550.
		/// </summary>
		private void timer7_Tick(object sender, EventArgs e)
		{
			timer7.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=550;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}
		private void rbAlmacen_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer7.Start();
		}

		private void rbAlmacen_MouseLeave(object sender, EventArgs e)
		{
			timer7.Stop();
		}

		/// <summary>
		/// Same as timer2_Tick, with x = 400.
		/// </summary>
		private void timer8_Tick(object sender, EventArgs e)
		{
			timer8.Stop();
			if (_ob == null)
			{
				return;
			}
			int positionx=400;
			int positiony=150;
			
			if (_ob.GetType() == typeof(RibbonButton))
			{
				ToolTip toolTip = new ToolTip();
				toolTip.Show(((RibbonButton)_ob).ToolTip, this, positionx, positiony, 1000);
			}
		}

		private void rbAyuda_MouseLeave(object sender, MouseEventArgs e)
		{
			timer8.Stop();
		}
		private void rbAyuda_MouseEnter(object sender, MouseEventArgs e)
		{
			_ob = sender;
			timer8.Start();
		}

		private void rbtnVerificarEstampa_MouseLeave(object sender, EventArgs e)
		{
			timer4.Stop();
		}
		private void rbtnFirmarEstampar_MouseLeave(object sender, EventArgs e)
		{
			timer5.Stop();
		}
		private void rbtnFirmarPdf_MouseLeave(object sender, EventArgs e)
		{
			timer6.Stop();
		}


		/// <summary>
		/// Closing the MDI parent also closes its child screens.
		/// </summary>
		private void roSalir_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		/// <summary>
		/// Starts certmgr.exe from the application's own folder through the shell; Process.Start
		/// throws if the file cannot be found there.
		/// </summary>
		private void abrirAlmacen()
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.Verb = "open";
			startInfo.WindowStyle = ProcessWindowStyle.Normal;
			startInfo.FileName = Application.StartupPath + "\\certmgr.exe";
			startInfo.UseShellExecute = true;
			Process.Start(startInfo);
		}

		/// <summary>
		/// Shown modally without an owner; the container waits until the manuals dialog closes.
		/// </summary>
		private void abrirManual()
		{
			frmManuales frmManuales = new frmManuales();
			frmManuales.ShowDialog();
		}

		private void rbManual_Click(object sender, EventArgs e)
		{
			abrirManual();
		}

		/// <summary>
		/// Setting Owner keeps the terms dialog above this window.
		/// </summary>
		private void roCondicionesdeuso_Click(object sender, EventArgs e)
		{
			frmCondiciones frmCondiciones = new frmCondiciones();
			frmCondiciones.Owner = this;
			frmCondiciones.ShowDialog();
		}

		private void roCargarLicencia_Click(object sender, EventArgs e)
		{
			CargueLicencia cargueLicencia = new CargueLicencia();
			cargueLicencia.ShowDialog();
		}

		private void rbtnVerificar_MouseLeave(object sender, EventArgs e)
		{
			timer3.Stop();
		}

		/// <summary>
		/// Runs once after Load has returned, because the 1 ms timer fires only when messages are
		/// being processed. GetCommandLineArgs()[0] is the executable, so index 1 is the file and
		/// index 2 the command. A file with no command or with an unrecognised one opens no screen;
		/// no arguments at all opens the welcome screen.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Stop();
			if (Environment.GetCommandLineArgs().Length > 1)
			{
				nombreArchivo = Environment.GetCommandLineArgs().GetValue(1).ToString();
				nombreArchivo = Path.GetFullPath(nombreArchivo);
				if (Environment.GetCommandLineArgs().Length > 2)
				{
					comando = Environment.GetCommandLineArgs().GetValue(2).ToString();
				}
				if (comando == "-verificar")
				{
					rbtnVerificar_Click(sender, e);
				}
				if (comando == "-firmar")
				{
					rbtnFirmarDocumentos_Click(sender, e);
				}
				if (comando == "-firmarPdf")
				{
					rbtnFirmarPdf_Click(sender, e);
				}
				if (comando == "-firmaryestampar")
				{
					rbtnFirmaryEstampar_Click(sender, e);
				}
			}
			else
			{
				cmdWelcome_Click(sender, e);
			}
		}

		/// <summary>
		/// Parses the same arguments that timer1_Tick reads again, then starts that timer. The
		/// recent-documents entry is disabled and blanked, so its designer text "Documento1" never
		/// shows.
		/// </summary>
		private void Container_Load(object sender, EventArgs e)
		{
			if (Environment.GetCommandLineArgs().Length > 1)
			{
				nombreArchivo = Environment.GetCommandLineArgs().GetValue(1).ToString();
				nombreArchivo = Path.GetFullPath(nombreArchivo);
				if (Environment.GetCommandLineArgs().Length > 2)
				{
					comando = Environment.GetCommandLineArgs().GetValue(2).ToString();
				}
			}
			timer1 = new Timer();
			timer1.Interval = 1;
			timer1.Tick += new EventHandler(timer1_Tick);
			timer1.Start();
			this.rorItem.Enabled = false;
			this.rorItem.Text = "";
		}

		/// <summary>
		/// Returns on the first frmMain found among the children; otherwise every child is closed
		/// and a new welcome screen is shown.
		/// </summary>
		private void cmdWelcome_Click(object sender, EventArgs e)
		{
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is frmMain))
				{
					continue;
				}
				return;
			}
			CloseMdiForm();
			frmMain frmMain = new frmMain();
			frmMain.MdiParent = this;
			frmMain.Show();
		}

		/// <summary>
		/// A repeated request while frmBrowseBatch is open is ignored and comando is left
		/// unchanged.
		/// </summary>
		private void rbtnFirmarDocumentos_Click(object sender, EventArgs e)
		{
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is frmBrowseBatch))
				{
					continue;
				}
				return;
			}
			comando = "-firmar";
			firmar();
		}

		/// <summary>
		/// Same guard for the signing-with-stamp screen.
		/// </summary>
		private void rbtnFirmaryEstampar_Click(object sender, EventArgs e)
		{
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is frmBrowseBatchEstampa))
				{
					continue;
				}
				return;
			}
			comando = "-firmaryestampar";
			firmaryestampar();
		}

		/// <summary>
		/// Clearing the path makes a ribbon-started screen open empty instead of using the
		/// command-line file.
		/// </summary>
		private void rbtnFirmarDocumentosMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnFirmarDocumentos_Click(sender, e);
		}

		private void rbtnFirmaryEstamparMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnFirmaryEstampar_Click(sender, e);
		}

		private void rbtnFirmarPdfMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnFirmarPdf_Click(sender, e);
		}

		/// <summary>
		/// Closes every child, then opens the batch signing screen. With a path, the screen gets
		/// lstExternFiles and the FIRMAR operation; without one it uses its default constructor.
		/// RutaArchivo receives the path either way, even when it is empty.
		/// </summary>
		private void firmar()
		{
			CloseMdiForm();
			// La pantalla abierta es la de firma, también cuando la abre ProcessParameters
			comando = "-firmar";
			frmBrowseBatch frmBrowseBatch;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign fileToSign = new FileToSign(nombreArchivo);
				frmBrowseBatch = new frmBrowseBatch(ContainerPDF.lstExternFiles, FileToSign.OPERATION.FIRMAR, false);
			}
			else
			{
				frmBrowseBatch = new frmBrowseBatch();
			}
			frmBrowseBatch.MdiParent = this;
			frmBrowseBatch.RutaArchivo = nombreArchivo;
			bandera = true;
			frmBrowseBatch.Show();
		}

		/// <summary>
		/// Same flow for signing with stamp, but the file goes in directly as a FileToSign; comando
		/// is not changed here, because the callers set it.
		/// </summary>
		private void firmaryestampar()
		{
			CloseMdiForm();

			frmBrowseBatchEstampa frmBrowseBatchEstampa;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign fileToSign = new FileToSign(nombreArchivo);
				frmBrowseBatchEstampa = new frmBrowseBatchEstampa(fileToSign);
			}
			else
			{
				frmBrowseBatchEstampa = new frmBrowseBatchEstampa();
			}
			frmBrowseBatchEstampa.MdiParent = this;
			bandera = true;
			frmBrowseBatchEstampa.Show();
		}

		/// <summary>
		/// comando is not set here, so after this screen opens ProcessParameters still routes by
		/// the mode that was set before.
		/// </summary>
		private void rbtnFirmarPdf_Click(object sender, EventArgs e)
		{
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is frmBrowseBatchPdf))
				{
					continue;
				}
				return;
			}
			CloseMdiForm();
			frmBrowseBatchPdf frmBrowseBatchPdf = new frmBrowseBatchPdf();
			frmBrowseBatchPdf.MdiParent = this;
			frmBrowseBatchPdf.RutaArchivo = nombreArchivo;
			frmBrowseBatchPdf.Show();
		}

		/// <summary>
		/// comando is set before the guard, so it changes even when a verification screen is
		/// already open and nothing else happens.
		/// </summary>
		private void rbtnVerificar_Click(object sender, EventArgs e)
		{
			comando = "-verificar";
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is chkSign))
				{
					continue;
				}
				return;
			}
			verificar();
		}

		/// <summary>
		/// Stamp verification reuses the -verificar value, so ProcessParameters treats this screen
		/// like signature verification.
		/// </summary>
		private void rbtnVerificarEstampa_Click(object sender, EventArgs e)
		{
			comando = "-verificar";
			Form[] mdiChildren = mdi.MdiChildren;
			for (int i = 0; i < mdiChildren.Length; i++)
			{
				Form form = mdiChildren[i];
				if (!(form is chkSignEstampa))
				{
					continue;
				}
				return;
			}
			verificarEstampa();
		}

		private void rbtnVerificarMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnVerificar_Click(sender, e);
		}
		private void rbtnVerificarEstampaMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnVerificarEstampa_Click(sender, e);
		}

		/// <summary>
		/// Like verificar, but the FileToSign is built from the path directly and RutaArchivo is
		/// not set.
		/// </summary>
		private void verificarEstampa()
		{
			CloseMdiForm();

			chkSignEstampa chkSignEstampa;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign fileToSign = new FileToSign(nombreArchivo);
				chkSignEstampa = new chkSignEstampa(fileToSign);
			}
			else
			{
				chkSignEstampa = new chkSignEstampa();
			}
			chkSignEstampa.MdiParent = this;
			bandera = true;
			chkSignEstampa.Show();
		}

		/// <summary>
		/// The path goes into FileToSign.FileNameSigned and also into RutaArchivo; when it is
		/// empty, chkSign opens with its default constructor.
		/// </summary>
		private void verificar()
		{
			CloseMdiForm();
			// La pantalla abierta es la de verificación, también cuando la abre ProcessParameters
			comando = "-verificar";
			chkSign chkSign;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign fileToSign = new FileToSign();
				fileToSign.FileNameSigned = nombreArchivo;
				chkSign = new chkSign(fileToSign);
			}
			else
			{
				chkSign = new chkSign();
			}
			chkSign.RutaArchivo = nombreArchivo;
			chkSign.MdiParent = this;
			bandera = true;
			chkSign.Show();
		}
		/// <summary>
		/// MdiChildren returns an array, so closing forms inside the loop does not disturb the
		/// iteration.
		/// </summary>
		private void CloseMdiForm()
		{
			Form[] mdiChildren = mdi.MdiChildren;
			foreach (Form form in mdiChildren)
			{
				form.Close();
			}
		}
		private void rbAyuda_Click(object sender, EventArgs e)
		{
			this.abrirManual();						
		}
		private void rbAlmacen_Click(object sender, EventArgs e)
		{
			this.abrirAlmacen();			
		}
		private void rbObManuales_Click(object sender, EventArgs e)
		{
			this.abrirManual();			
		}
		private void rbObAlmacen_Click(object sender, EventArgs e)
		{
			this.abrirAlmacen();
		}

		/// <summary>
		/// Closes an open orb menu when the window loses activation, so the drop-down is not left
		/// over other windows.
		/// </summary>
		private void ContainerPDF_Deactivate(object sender, EventArgs e)
		{
			if (this.ribbon1.OrbPressed)
				this.ribbon1.OrbDropDown.Close();
		}
		/// <summary>
		/// After the window moves, the drop-down would stay at its old screen position, so it is
		/// closed.
		/// </summary>
		private void ContainerPDF_LocationChanged(object sender, EventArgs e)
		{
			if (this.ribbon1.OrbPressed)
				this.ribbon1.OrbDropDown.Close();
		}
		private void ContainerPDF_MouseCaptureChanged(object sender, EventArgs e)
		{
			if (this.ribbon1.OrbPressed)
				this.ribbon1.OrbDropDown.Close();
		}
		/// <summary>
		/// A click on the ribbon while the orb itself is not selected closes the open drop-down.
		/// </summary>
		private void ribbon1_Click(object sender, EventArgs e)
		{
			if (this.ribbon1.OrbDropDown.Visible && !this.ribbon1.OrbSelected)
				this.ribbon1.OrbDropDown.Close();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the ribbon. The orb drop-down holds its menu items in display order and the quick
		/// access toolbar holds the terms button. The single Opciones tab has one panel with seven
		/// buttons. This method also sets IsMdiContainer, which the constructor needs to find the
		/// MdiClient. It wires the Ayuda, Almacen and orb Manuales/Almacen clicks; the other clicks
		/// are wired in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(CertiFirmaNET.ContainerPDF));
			this.ribbon1 = new Ribbon();
			this.ribbonOrbMenuItem1 = new RibbonOrbMenuItem();
			this.RoFirmarDocumentos = new RibbonOrbMenuItem();
			this.RoFirmaryEstampar = new RibbonOrbMenuItem();
			this.menuItemFirmarDocumento = new RibbonOrbMenuItem();
			this.roVerificarFirmas = new RibbonOrbMenuItem();			
			this.ribbonOrbVerificarEstampa = new RibbonOrbMenuItem();			
			this.roCargarLicencia = new RibbonOrbMenuItem();
			this.rbObManuales = new RibbonOrbMenuItem();
			this.rbObAlmacen = new RibbonOrbMenuItem();
			this.roCondicionesdeuso = new RibbonOrbMenuItem();
			this.ribbonSeparator9 = new RibbonSeparator();
			this.roSalir = new RibbonOrbMenuItem();
			this.rorItem = new RibbonOrbRecentItem();
			this.rbCondicionesUso = new RibbonButton();
			this.Opciones = new RibbonTab();
			this.rpBotones = new RibbonPanel();
			this.rbtnFirmarDocumentos = new RibbonButton();
			this.rbtnFirmarEstamparDocumentos = new RibbonButton();
			this.rbFirmarPDF = new RibbonButton();						
			this.rbtnVerificar = new RibbonButton();
			this.rbtnVerificarEstampa = new RibbonButton();
			this.rbAyuda = new RibbonButton();
			this.rbAlmacen = new RibbonButton();
			this.rbManual = new RibbonButton();
			this.SuspendLayout();
			ribbonOrbMenuItem1.AltKey = null;
			ribbonOrbMenuItem1.DropDownArrowDirection = RibbonArrowDirection.Left;
			ribbonOrbMenuItem1.DropDownArrowSize = new Size(5, 3);
			ribbonOrbMenuItem1.Image = (Image)componentResourceManager.GetObject("ribbonOrbMenuItem1.Image");
			ribbonOrbMenuItem1.SmallImage = (Image)componentResourceManager.GetObject("ribbonOrbMenuItem1.SmallImage");
			ribbonOrbMenuItem1.Style = RibbonButtonStyle.Normal;
			ribbonOrbMenuItem1.Tag = null;
			ribbonOrbMenuItem1.Text = null;
			ribbonOrbMenuItem1.ToolTip = null;
			ribbonOrbMenuItem1.ToolTipImage = null;
			ribbonOrbMenuItem1.ToolTipTitle = null;			
			this.ribbon1.Font = new Font("Segoe UI", 9f);
			this.ribbon1.Location = new Point(0, 0);
			this.ribbon1.Minimized = false;
			this.ribbon1.Name = "ribbon1";			
			this.ribbon1.OrbDropDown.BorderRoundness = 8;
			this.ribbon1.OrbDropDown.Location = new Point(0, 0);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.RoFirmarDocumentos);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.RoFirmaryEstampar);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.menuItemFirmarDocumento);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roVerificarFirmas);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.ribbonOrbVerificarEstampa);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roCargarLicencia);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.rbObManuales);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.rbObAlmacen);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roCondicionesdeuso);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.ribbonSeparator9);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roSalir);
			this.ribbon1.OrbDropDown.Name = "";
			this.ribbon1.OrbDropDown.RecentItems.Add(this.rorItem);
			this.ribbon1.OrbDropDown.Size = new Size(527, 515);
			this.ribbon1.OrbDropDown.TabIndex = 0;
			this.ribbon1.OrbImage = (Image)componentResourceManager.GetObject("ribbon1.OrbImage");
			this.ribbon1.QuickAcessToolbar.AltKey = null;
			this.ribbon1.QuickAcessToolbar.Image = null;
			this.ribbon1.QuickAcessToolbar.Items.Add(this.rbCondicionesUso);
			this.ribbon1.QuickAcessToolbar.Tag = null;
			this.ribbon1.QuickAcessToolbar.Text = "Certifirma ::Firmado y verificación digital de archivos:: Pro V 7.0";
			this.ribbon1.QuickAcessToolbar.ToolTip = null;
			this.ribbon1.QuickAcessToolbar.ToolTipImage = null;
			this.ribbon1.QuickAcessToolbar.ToolTipTitle = null;
			this.ribbon1.Size = new Size(890, 138);
			this.ribbon1.TabIndex = 0;
			this.ribbon1.Tabs.Add(this.Opciones);
			this.ribbon1.TabSpacing = 6;
			this.ribbon1.Text = "ribbon1";
			this.ribbon1.Click += new EventHandler(ribbon1_Click);
			this.RoFirmarDocumentos.AltKey = null;
			this.RoFirmarDocumentos.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.RoFirmarDocumentos.DropDownArrowSize = new Size(5, 3);
			this.RoFirmarDocumentos.Image = (Image)componentResourceManager.GetObject("RoFirmarDocumentos.Image");
			this.RoFirmarDocumentos.SmallImage = (Image)componentResourceManager.GetObject("RoFirmarDocumentos.SmallImage");
			this.RoFirmarDocumentos.Style = RibbonButtonStyle.Normal;
			this.RoFirmarDocumentos.Tag = null;
			this.RoFirmarDocumentos.Text = "Firmar Documento";
			this.RoFirmarDocumentos.ToolTip = null;
			this.RoFirmarDocumentos.ToolTipImage = null;
			this.RoFirmarDocumentos.ToolTipTitle = null;
			this.RoFirmaryEstampar.AltKey = null;
			this.RoFirmaryEstampar.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.RoFirmaryEstampar.DropDownArrowSize = new Size(5, 3);
			this.RoFirmaryEstampar.Image = (Image)componentResourceManager.GetObject("RoFirmaryEstampar.Image");
			this.RoFirmaryEstampar.SmallImage = (Image)componentResourceManager.GetObject("RoFirmaryEstampar.SmallImage");
			this.RoFirmaryEstampar.Style = RibbonButtonStyle.Normal;
			this.RoFirmaryEstampar.Tag = null;
			this.RoFirmaryEstampar.Text = "Firmar y Estampar";
			this.RoFirmaryEstampar.ToolTip = null;
			this.RoFirmaryEstampar.ToolTipImage = null;
			this.RoFirmaryEstampar.ToolTipTitle = null;			
			this.menuItemFirmarDocumento.AltKey = null;
			this.menuItemFirmarDocumento.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.menuItemFirmarDocumento.DropDownArrowSize = new Size(5, 3);
			this.menuItemFirmarDocumento.Image = (Image)componentResourceManager.GetObject("menuItemFirmarDocumento.Image");
			this.menuItemFirmarDocumento.SmallImage = (Image)componentResourceManager.GetObject("menuItemFirmarDocumento.SmallImage");
			this.menuItemFirmarDocumento.Style = RibbonButtonStyle.Normal;
			this.menuItemFirmarDocumento.Tag = null;
			this.menuItemFirmarDocumento.Text = "Firmar PDF";
			this.menuItemFirmarDocumento.ToolTip = null;
			this.menuItemFirmarDocumento.ToolTipImage = null;
			this.menuItemFirmarDocumento.ToolTipTitle = null;
			this.roVerificarFirmas.AltKey = null;
			this.roVerificarFirmas.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.roVerificarFirmas.DropDownArrowSize = new Size(5, 3);
			this.roVerificarFirmas.Image = (Image)componentResourceManager.GetObject("roVerificarFirmas.Image");
			this.roVerificarFirmas.SmallImage = (Image)componentResourceManager.GetObject("roVerificarFirmas.SmallImage");
			this.roVerificarFirmas.Style = RibbonButtonStyle.Normal;
			this.roVerificarFirmas.Tag = null;
			this.roVerificarFirmas.Text = "Verificar Firmas";
			this.roVerificarFirmas.ToolTip = null;
			this.roVerificarFirmas.ToolTipImage = null;
			this.roVerificarFirmas.ToolTipTitle = null;			

			this.ribbonOrbVerificarEstampa.AltKey = null;
			this.ribbonOrbVerificarEstampa.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.ribbonOrbVerificarEstampa.DropDownArrowSize = new Size(5, 3);
			this.ribbonOrbVerificarEstampa.Image = (Image)componentResourceManager.GetObject("ribbonOrbVerificarEstampa.Image");
			this.ribbonOrbVerificarEstampa.SmallImage = (Image)componentResourceManager.GetObject("ribbonOrbVerificarEstampa.SmallImage");
			this.ribbonOrbVerificarEstampa.Style = RibbonButtonStyle.Normal;
			this.ribbonOrbVerificarEstampa.Tag = null;
			this.ribbonOrbVerificarEstampa.Text = "Verificar Estampa";
			this.ribbonOrbVerificarEstampa.ToolTip = null;
			this.ribbonOrbVerificarEstampa.ToolTipImage = null;
			this.ribbonOrbVerificarEstampa.ToolTipTitle = null;						
			this.roCargarLicencia.AltKey = null;
			this.roCargarLicencia.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.roCargarLicencia.DropDownArrowSize = new Size(5, 3);
			this.roCargarLicencia.Image = (Image)componentResourceManager.GetObject("roCargarLicencia.Image");
			this.roCargarLicencia.SmallImage = (Image)componentResourceManager.GetObject("roCargarLicencia.SmallImage");
			this.roCargarLicencia.Style = RibbonButtonStyle.Normal;
			this.roCargarLicencia.Tag = null;
			this.roCargarLicencia.Text = "Licencias";
			this.roCargarLicencia.ToolTip = null;
			this.roCargarLicencia.ToolTipImage = null;
			this.roCargarLicencia.ToolTipTitle = null;
			this.rbObManuales.AltKey = null;
			this.rbObManuales.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.rbObManuales.DropDownArrowSize = new Size(5, 3);
			this.rbObManuales.Image = (Image)componentResourceManager.GetObject("rbObManuales.Image");
			this.rbObManuales.SmallImage = (Image)componentResourceManager.GetObject("rbObManuales.SmallImage");
			this.rbObManuales.Style = RibbonButtonStyle.Normal;
			this.rbObManuales.Tag = null;
			this.rbObManuales.Text = "Manuales";
			this.rbObManuales.ToolTip = null;
			this.rbObManuales.ToolTipImage = null;
			this.rbObManuales.ToolTipTitle = null;
			this.rbObManuales.Click += new EventHandler(this.rbObManuales_Click);
			this.rbObAlmacen.AltKey = null;
			this.rbObAlmacen.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.rbObAlmacen.DropDownArrowSize = new Size(5, 3);
			this.rbObAlmacen.Image = (Image)componentResourceManager.GetObject("rbObAlmacen.Image");
			this.rbObAlmacen.SmallImage = (Image)componentResourceManager.GetObject("rbObAlmacen.SmallImage");
			this.rbObAlmacen.Style = RibbonButtonStyle.Normal;
			this.rbObAlmacen.Tag = null;
			this.rbObAlmacen.Text = "Almacen de certificados";
			this.rbObAlmacen.ToolTip = null;
			this.rbObAlmacen.ToolTipImage = null;
			this.rbObAlmacen.ToolTipTitle = null;
			this.rbObAlmacen.Click += new EventHandler(this.rbObAlmacen_Click);
			this.roCondicionesdeuso.AltKey = null;
			this.roCondicionesdeuso.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.roCondicionesdeuso.DropDownArrowSize = new Size(5, 3);
			this.roCondicionesdeuso.Image = (Image)componentResourceManager.GetObject("roCondicionesdeuso.Image");
			this.roCondicionesdeuso.SmallImage = (Image)componentResourceManager.GetObject("roCondicionesdeuso.SmallImage");
			this.roCondicionesdeuso.Style = RibbonButtonStyle.Normal;
			this.roCondicionesdeuso.Tag = null;
			this.roCondicionesdeuso.Text = "Condiciones de uso";
			this.roCondicionesdeuso.ToolTip = null;
			this.roCondicionesdeuso.ToolTipImage = null;
			this.roCondicionesdeuso.ToolTipTitle = null;
			this.ribbonSeparator9.AltKey = null;
			this.ribbonSeparator9.Image = null;
			this.ribbonSeparator9.Tag = null;
			this.ribbonSeparator9.Text = null;
			this.ribbonSeparator9.ToolTip = null;
			this.ribbonSeparator9.ToolTipImage = null;
			this.ribbonSeparator9.ToolTipTitle = null;
			this.roSalir.AltKey = null;
			this.roSalir.DropDownArrowDirection = RibbonArrowDirection.Left;
			this.roSalir.DropDownArrowSize = new Size(5, 3);
			this.roSalir.Image = (Image)componentResourceManager.GetObject("roSalir.Image");
			this.roSalir.SmallImage = (Image)componentResourceManager.GetObject("roSalir.SmallImage");
			this.roSalir.Style = RibbonButtonStyle.Normal;
			this.roSalir.Tag = null;
			this.roSalir.Text = "Salir";
			this.roSalir.ToolTip = null;
			this.roSalir.ToolTipImage = null;
			this.roSalir.ToolTipTitle = null;
			this.rorItem.AltKey = null;
			this.rorItem.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rorItem.DropDownArrowSize = new Size(5, 3);
			this.rorItem.Image = (Image)componentResourceManager.GetObject("rorItem.Image");
			this.rorItem.SmallImage = (Image)componentResourceManager.GetObject("rorItem.SmallImage");
			this.rorItem.Style = RibbonButtonStyle.Normal;
			this.rorItem.Tag = null;
			this.rorItem.Text = "Documento1";
			this.rorItem.ToolTip = null;
			this.rorItem.ToolTipImage = null;
			this.rorItem.ToolTipTitle = null;			
			this.rbCondicionesUso.AltKey = null;
			this.rbCondicionesUso.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbCondicionesUso.DropDownArrowSize = new Size(5, 3);
			this.rbCondicionesUso.Image = (Image)componentResourceManager.GetObject("rbCondicionesUso.Image");
			this.rbCondicionesUso.MaxSizeMode = RibbonElementSizeMode.Compact;
			this.rbCondicionesUso.SmallImage = (Image)componentResourceManager.GetObject("rbCondicionesUso.SmallImage");
			this.rbCondicionesUso.Style = RibbonButtonStyle.Normal;
			this.rbCondicionesUso.Tag = null;
			this.rbCondicionesUso.Text = "ribbonButton22";
			this.rbCondicionesUso.ToolTip = null;
			this.rbCondicionesUso.ToolTipImage = null;
			this.rbCondicionesUso.ToolTipTitle = null;
			this.Opciones.Panels.Add(this.rpBotones);
			this.Opciones.Tag = null;
			this.Opciones.Text = "Opciones";
			this.rpBotones.Items.Add(this.rbtnFirmarDocumentos);
			this.rpBotones.Items.Add(this.rbtnFirmarEstamparDocumentos);
			this.rpBotones.Items.Add(this.rbFirmarPDF);			
			this.rpBotones.Items.Add(this.rbtnVerificar);
			this.rpBotones.Items.Add(this.rbtnVerificarEstampa);
			this.rpBotones.Items.Add(this.rbAyuda);
			this.rpBotones.Items.Add(this.rbAlmacen);
			this.rpBotones.Tag = null;
			this.rpBotones.Text = "";
			this.rbtnFirmarDocumentos.AltKey = null;
			this.rbtnFirmarDocumentos.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbtnFirmarDocumentos.DropDownArrowSize = new Size(5, 3);
			this.rbtnFirmarDocumentos.Image = (Image)componentResourceManager.GetObject("rbtnFirmarDocumentos.Image");
			this.rbtnFirmarDocumentos.SmallImage = (Image)componentResourceManager.GetObject("rbtnFirmarDocumentos.SmallImage");
			this.rbtnFirmarDocumentos.Style = RibbonButtonStyle.Normal;
			this.rbtnFirmarDocumentos.Tag = null;
			this.rbtnFirmarDocumentos.Text = "Firmar_Documento";
			this.rbtnFirmarDocumentos.ToolTip = "Firmar Documento";
			this.rbtnFirmarDocumentos.ToolTipImage = null;
			this.rbtnFirmarDocumentos.ToolTipTitle = null;
			this.rbtnFirmarEstamparDocumentos.AltKey = null;
			this.rbtnFirmarEstamparDocumentos.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbtnFirmarEstamparDocumentos.DropDownArrowSize = new Size(5, 3);
			this.rbtnFirmarEstamparDocumentos.Image = (Image)componentResourceManager.GetObject("rbtnFirmarEstamparDocumentos.Image");
			this.rbtnFirmarEstamparDocumentos.SmallImage = (Image)componentResourceManager.GetObject("rbtnFirmarEstamparDocumentos.SmallImage");
			this.rbtnFirmarEstamparDocumentos.Style = RibbonButtonStyle.Normal;
			this.rbtnFirmarEstamparDocumentos.Tag = null;
			this.rbtnFirmarEstamparDocumentos.Text = "Firmar_Estampar";
			this.rbtnFirmarEstamparDocumentos.ToolTip = "Firmar Estampar";
			this.rbtnFirmarEstamparDocumentos.ToolTipImage = null;
			this.rbtnFirmarEstamparDocumentos.ToolTipTitle = null;
			this.rbFirmarPDF.AltKey = null;
			this.rbFirmarPDF.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbFirmarPDF.DropDownArrowSize = new Size(5, 3);
			this.rbFirmarPDF.Image = (Image)componentResourceManager.GetObject("rbFirmarPDF.Image");
			this.rbFirmarPDF.SmallImage = (Image)componentResourceManager.GetObject("rbFirmarPDF.SmallImage");
			this.rbFirmarPDF.Style = RibbonButtonStyle.Normal;
			this.rbFirmarPDF.Tag = null;
			this.rbFirmarPDF.Text = "Firmar_PDF asdasdasd";
			this.rbFirmarPDF.ToolTip = "Firmar archivos PDF";
			this.rbFirmarPDF.ToolTipImage = null;
			this.rbFirmarPDF.ToolTipTitle = null;			
			this.rbtnVerificar.AltKey = null;
			this.rbtnVerificar.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbtnVerificar.DropDownArrowSize = new Size(5, 3);
			this.rbtnVerificar.Image = (Image)componentResourceManager.GetObject("rbtnVerificar.Image");
			this.rbtnVerificar.SmallImage = (Image)componentResourceManager.GetObject("rbtnVerificar.SmallImage");
			this.rbtnVerificar.Style = RibbonButtonStyle.Normal;
			this.rbtnVerificar.Tag = null;
			this.rbtnVerificar.Text = "Verificar_Firma dfdsf";
			this.rbtnVerificar.ToolTip = "Vertificar Firmas de Archivos";
			this.rbtnVerificar.ToolTipImage = null;
			this.rbtnVerificar.ToolTipTitle = "Vertificar Firmas de Archivos";
			this.rbtnVerificarEstampa.AltKey = null;
			this.rbtnVerificarEstampa.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbtnVerificarEstampa.DropDownArrowSize = new Size(5, 3);
			this.rbtnVerificarEstampa.Image = (Image)componentResourceManager.GetObject("rbtnVerificarEstampa.Image");
			this.rbtnVerificarEstampa.SmallImage = (Image)componentResourceManager.GetObject("rbtnVerificarEstampa.SmallImage");
			this.rbtnVerificarEstampa.Style = RibbonButtonStyle.Normal;
			this.rbtnVerificarEstampa.Tag = null;
			this.rbtnVerificarEstampa.Text = "Verificar_Estampa asdasdasdasdasd";
			this.rbtnVerificarEstampa.ToolTip = "Verificar archivo estampa";
			this.rbtnVerificarEstampa.ToolTipImage = null;
			this.rbtnVerificarEstampa.ToolTipTitle = null;
			this.rbAyuda.AltKey = null;
			this.rbAyuda.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbAyuda.DropDownArrowSize = new Size(5, 3);
			this.rbAyuda.Image = Resources.manuales_icon;
			this.rbAyuda.SmallImage = (Image)componentResourceManager.GetObject("rbAyuda.SmallImage");
			this.rbAyuda.Style = RibbonButtonStyle.Normal;
			this.rbAyuda.Tag = null;
			this.rbAyuda.Text = "Manuales Arriba";
			this.rbAyuda.ToolTip = "Manuales Usuario";
			this.rbAyuda.ToolTipImage = null;
			this.rbAyuda.ToolTipTitle = null;
			this.rbAyuda.Click += new EventHandler(rbAyuda_Click);
			this.rbAlmacen.AltKey = null;
			this.rbAlmacen.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbAlmacen.DropDownArrowSize = new Size(5, 3);
			this.rbAlmacen.Image = Resources.almacen_icon;
			this.rbAlmacen.SmallImage = (Image)componentResourceManager.GetObject("rbAlmacen.SmallImage");
			this.rbAlmacen.Style = RibbonButtonStyle.Normal;
			this.rbAlmacen.Tag = null;
			this.rbAlmacen.Text = "Almacen";
			this.rbAlmacen.ToolTip = "Almacen Certificados Sistema";
			this.rbAlmacen.ToolTipImage = null;
			this.rbAlmacen.ToolTipTitle = null;
			this.rbAlmacen.Click += new EventHandler(rbAlmacen_Click);
			this.rbManual.AltKey = null;
			this.rbManual.DropDownArrowDirection = RibbonArrowDirection.Down;
			this.rbManual.DropDownArrowSize = new Size(5, 3);
			this.rbManual.Image = (Image)componentResourceManager.GetObject("rbManual.Image");
			this.rbManual.SmallImage = (Image)componentResourceManager.GetObject("rbManual.SmallImage");
			this.rbManual.Style = RibbonButtonStyle.Normal;
			this.rbManual.Tag = null;
			this.rbManual.Text = "Manual arriba";
			this.rbManual.ToolTip = null;
			this.rbManual.ToolTipImage = null;
			this.rbManual.ToolTipTitle = null;
			base.AutoScaleDimensions = new SizeF(6f, 14f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ButtonHighlight;
			base.ClientSize = new Size(890, 657);
			base.Controls.Add(this.ribbon1);
			this.Font = new Font("Modern No. 20", 8.249999f, FontStyle.Regular, GraphicsUnit.Point, 0);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			base.IsMdiContainer = true;
			base.MaximizeBox = false;
			base.Name = "ContainerPDF";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "...:: CertiFirma Pro 7.0.2 ::...";
			this.Deactivate += new EventHandler(this.ContainerPDF_Deactivate);
			base.Load += new EventHandler(this.Container_Load);
			this.LocationChanged += new EventHandler(this.ContainerPDF_LocationChanged);
			this.MouseCaptureChanged += new EventHandler(this.ContainerPDF_MouseCaptureChanged);
			this.ResumeLayout(false);
		}
	}
}
