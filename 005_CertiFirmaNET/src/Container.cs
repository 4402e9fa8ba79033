/*
 * Hosts the program's main MDI window, whose ribbon and orb menu open a signing screen or a
 * signature-checking screen, or the manuals, licence, terms-of-use dialogs and the external
 * certmgr.exe. A file path and command arrive from the command line, which Load reads and a
 * one-millisecond timer acts on, or from ProcessParameters when the program is launched again.
 * Both paths reach firmar or verificar through the shared fields nombreArchivo and comando and the
 * static list lstExternFiles. Each screen opener closes every open child screen before showing its
 * own. Ribbon buttons show a delayed tooltip through a per-button timer and the shared _ob field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace CertiFirmaNET
{
	public class Container : System.Windows.Forms.Form
	{
		/// <summary>
		/// Client area that holds the child screens; the constructor finds it, and every "already
		/// open" check and CloseMdiForm read its MdiChildren.
		/// </summary>
		private System.Windows.Forms.MdiClient mdi;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Element the mouse last entered; the tooltip timers read it when they fire.
		/// </summary>
		private object _ob; 
		/// <summary>
		/// Path of the file the next screen should load; an empty string or null opens the screen
		/// with no file.
		/// </summary>
		public string nombreArchivo;
		/// <summary>
		/// Mode of the screen now open ("-verificar", "-firmar", "-firmaryestampar"), or null
		/// before any screen opens; ProcessParameters branches on it.
		/// </summary>
		private string comando; 
		/// <summary>
		/// timer2 to timer7 each delay the tooltip of one ribbon button, so hovers over different
		/// buttons do not share a countdown.
		/// </summary>
		System.Windows.Forms.Timer timer2 = new System.Windows.Forms.Timer();
		System.Windows.Forms.Timer timer3 = new System.Windows.Forms.Timer();
		System.Windows.Forms.Timer timer4 = new System.Windows.Forms.Timer();
		System.Windows.Forms.Timer timer5 = new System.Windows.Forms.Timer();
		System.Windows.Forms.Timer timer6 = new System.Windows.Forms.Timer();
		System.Windows.Forms.Timer timer7 = new System.Windows.Forms.Timer();
		public string[] Args;
		private bool bandera = false;
		/// <summary>
		/// Paths handed to the signing screen; static, but the constructor replaces it with a new
		/// empty list.
		/// </summary>
		public static List<string> lstExternFiles;

		
		public delegate void ProcessParametersDelegate(object sender, string[] args);
		private System.Windows.Forms.RibbonOrbMenuItem ribbonOrbMenuItem1;
		private System.Windows.Forms.Ribbon ribbon1;
		private System.Windows.Forms.RibbonTab Opciones;
		private System.Windows.Forms.RibbonButton rbtnVerificar;
		private System.Windows.Forms.RibbonButton rbtnFirmarDocumentos;
		private System.Windows.Forms.RibbonPanel rpBotones;
		private System.Windows.Forms.RibbonOrbMenuItem RoFirmarDocumentos;
		private System.Windows.Forms.RibbonOrbMenuItem roVerificarFirmas;
		private System.Windows.Forms.RibbonOrbMenuItem roCargarLicencia;
		private System.Windows.Forms.RibbonOrbMenuItem roAlmacen;
		private System.Windows.Forms.RibbonButton rbAlmacen;
		private System.Windows.Forms.RibbonOrbMenuItem roCondicionesdeuso;
		private System.Windows.Forms.RibbonSeparator ribbonSeparator9;
		private System.Windows.Forms.RibbonOrbMenuItem roSalir;
		private System.Windows.Forms.RibbonOrbRecentItem rorItem;
		private System.Windows.Forms.RibbonButton rbCondicionesUso;
		private System.Windows.Forms.RibbonButton rbManual;
		private System.Windows.Forms.RibbonOrbMenuItem menuItemFirmarDocumento;
		private System.Windows.Forms.RibbonSeparator ribbonSeparator1;
		private System.Windows.Forms.RibbonOrbMenuItem roManuales;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// The MdiClient is only added to Controls once InitializeComponent sets IsMdiContainer, so
		/// the search must come after that call; if none is found, mdi stays null.
		/// </summary>
		public Container()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			foreach(System.Windows.Forms.Control control in this.Controls)            
			{
				if ( control is System.Windows.Forms.MdiClient )
				{
					mdi = (System.Windows.Forms.MdiClient)control;
					break;
				}
			}
			lstExternFiles = new List<string> ();

			// Ribbon buttons and orb items share handlers, and clicks go through the Mask
			// handlers, which clear nombreArchivo so a menu click opens an empty screen rather
			// than reusing a file from the command line.
			rbtnFirmarDocumentos.Click += new EventHandler(this.rbtnFirmarDocumentosMask_Click);
				rbtnVerificar.Click += new EventHandler(this.rbtnVerificarMask_Click);
				RoFirmarDocumentos.Click += new EventHandler(this.rbtnFirmarDocumentosMask_Click);
				rbManual.Click += new EventHandler(this.rbManual_Click);
				roCargarLicencia.Click += new EventHandler(this.roCargarLicencia_Click);
				roAlmacen.Click += new EventHandler(this.rbAlmacen_Click);
				rbAlmacen.Click += new EventHandler(this.rbAlmacen_Click);
				roManuales.Click += new EventHandler(this.rbManual_Click);
				roVerificarFirmas.Click += new EventHandler(this.rbtnVerificarMask_Click);
				roCondicionesdeuso.Click += new EventHandler(this.roCondicionesdeuso_Click);
				rbCondicionesUso.Click += new EventHandler(this.roCondicionesdeuso_Click);
				roSalir.Click += new EventHandler(this.roSalir_Click);
				
				// A 500 ms hover delay: MouseEnter starts the timer, and MouseLeave stops it
				// before it fires, so a brief pass over a button shows no tooltip.
				timer2.Interval = 500;
				timer2.Tick += new System.EventHandler(this.timer2_Tick);
				rbtnFirmarDocumentos.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.rbtnFirmarDocumentos_MouseEnter);
				rbtnFirmarDocumentos.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.rbtnFirmarDocumentos_MouseLeave);
		
				timer3.Interval = 500;
				timer3.Tick += new System.EventHandler(this.timer3_Tick);
				rbtnVerificar.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.rbtnVerificar_MouseEnter);
				rbtnVerificar.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.rbtnVerificar_MouseLeave);
			
				timer7.Interval = 500;
				timer7.Tick += new System.EventHandler(this.timer7_Tick);
				rbAlmacen.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.rbAlmacen_MouseEnter);
				rbAlmacen.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.rbAlmacen_MouseLeave);
		}

		private void launchFirmar()
		{
		}

		/// <summary>
		/// Processes a sequence of parameters passed in from another instance of the application
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="args">String array of parameters</param>
		public void ProcessParameters(object sender, string[] args )
		{ 
			// Routes a file sent from a second launch. args[0] is the file path and args[1] the
			// command; args with fewer than two items are not routed. comando holds the mode of the
			// screen now open, and null means no screen has been opened since startup.
			if(args.Length < 2)
				return;
			// Example: a signing screen is open (comando "-firmar") and a launch sends
			// {"C:\a.pdf", "-verificar"}; the second branch resolves the path and opens the
			// checking screen. If comando holds any other value, nothing happens.
			if(comando == "-verificar")
			{	
				if(args[1].ToString() == "-verificar") 
				{ 
					// Only a second check while a check is open asks first; answering No leaves
					// the current screen and nombreArchivo unchanged.
					DialogResult result = MessageBox.Show(@"El sistema solo puede validar un archivo a la vez desea realizar una nueva validación." , "Validación de certificados",  MessageBoxButtons.YesNo);
					if(result.Equals(DialogResult.Yes))
						//Process the parameters
						if( args.Length > 1 ) 
						{ 
			                nombreArchivo = Path.GetFullPath (args[0].ToString());
							verificar();
                        } 
				}
				else
				{
					if(args[1].ToString() == "-firmar")
					{ 
						nombreArchivo = "";
						//Process the parameters
						if( args.Length > 1 ) 
						{ 
							nombreArchivo = Path.GetFullPath (args[0].ToString());
							// The path is appended and the list is not cleared here, so each later
							// "-firmar" launch adds one more file to the list that firmar hands to
							// the signing screen.
							lstExternFiles.Add (nombreArchivo);
							firmar();
						} 
					}					
				}
			}
			else
			{
				if(comando == "-firmar")
				{	
					if(args[1].ToString() == "-verificar")
					{ 
						//Process the parameters
						if( args.Length > 1 ) 
						{ 
							nombreArchivo = Path.GetFullPath (args[0].ToString());
							verificar();
						} 
					}
					else
					{
						if(args[1].ToString() == "-firmar")
						{ 
							//Process the parameters
							if( args.Length > 1 ) 
							{ 
								nombreArchivo = Path.GetFullPath (args[0].ToString());
								lstExternFiles.Add (nombreArchivo);
								firmar();
							} 
						}					
					}
				}
				else
				{
						if(comando == null)
						{	
							if(args[1].ToString() == "-verificar")
							{ 
								//Process the parameters
								if( args.Length > 1 ) 
								{ 
									nombreArchivo = Path.GetFullPath (args[0].ToString());
									verificar();
								}
							}
							else
							{
								if(args[1].ToString() == "-firmar")
								{ 
									//Process the parameters
									if( args.Length > 1 ) 
									{ 
										nombreArchivo = Path.GetFullPath (args[0].ToString());
										lstExternFiles.Add (nombreArchivo);
										firmar();
									} 
								}					
							}
						}			
				}
			}
		}

		/// <summary>
		/// mouse cursor sale del boton
		/// </summary>
		private void rbtnFirmarDocumentos_MouseLeave(object sender, EventArgs e)
		{
			timer2.Stop();
		}
		private void rbtnFirmarDocumentos_MouseEnter(object sender, EventArgs e)
		{
			// The sender is saved now because the tick handler has no access to the hovered
			// element.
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
		/// mouse cursor se situa en el boton
		/// </summary>
		private void rbAlmacen_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer7.Start();

		}		
		
		/// <summary>
		/// Each tick handler is one-shot: it stops its timer first, then shows the saved button's
		/// ToolTip text at a fixed client offset for 1000 ms; only the X offset differs between
		/// buttons.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			timer2.Stop();
			if (_ob == null) return;
			
			int spacingX = 10;
			int spacingY = 150;
			// The exact type comparison means elements of derived types, such as orb menu items,
			// show no tooltip.
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this, spacingX, spacingY , 1000);
			}
		}

		/// <summary>
		/// mouse cursor se situa en el boton
		/// </summary>
		private void rbtnVerificar_MouseEnter(object sender, EventArgs e)
		{
			_ob = sender;
			timer3.Start();
		}
		
		/// <summary>
		/// Eventos a realizarse cuando se ejecute el timer3 Tick. 
		/// </summary>
		private void timer3_Tick(object sender, EventArgs e)
		{
			timer3.Stop();
			if (_ob == null) return;
			
			int spacingX = 90;
			int spacingY = 150;
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this,spacingX,spacingY,1000);
			}
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el timer4 Tick. 
		/// </summary>
		private void timer4_Tick(object sender, EventArgs e)
		{
			timer4.Stop();
			
			if (_ob == null) return;
			
			int spacingX = 380;
			int spacingY = 150;
			
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this,spacingX, spacingY, 1000);
			}
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el timer5 Tick. 
		/// </summary>
		private void timer5_Tick(object sender, EventArgs e)
		{
			timer5.Stop();
			if (_ob == null) return;

			int spacingX = 140;
			int spacingY = 150;
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this, spacingX, spacingY,1000);
			}
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el timer6 Tick. 
		/// </summary>
		private void timer6_Tick(object sender, EventArgs e)
		{
			timer6.Stop();
			if (_ob == null) return;
			
			int spacingX = 200;
			int spacingY = 150;
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this, spacingX, spacingY,1000);
			}
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el timer7 Tick. 
		/// </summary>
		private void timer7_Tick(object sender, EventArgs e)
		{
			timer7.Stop();
			if (_ob == null) return;
			
			int spacingX = 250;
			int spacingY = 150;
			
			if( _ob.GetType() == typeof(RibbonButton) )
			{
				ToolTip tt = new ToolTip();
				tt.Show(((RibbonButton)_ob).ToolTip, this,spacingX,spacingY,1000);
			}
		}

		/// <summary>
		/// mouse cursor sale del boton
		/// </summary>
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

		private void roSalir_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void rbManual_Click(object sender, EventArgs e)
		{
			frmManuales ofrmManuales = new frmManuales();
			ofrmManuales.ShowDialog();
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el clickdel meno cargar licencia. 
		/// </summary>
		private void roCargarLicencia_Click(object sender, EventArgs e)
		{
			CargueLicencia oFrmLicencia = new CargueLicencia();
			oFrmLicencia.ShowDialog();
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el click del menu Almacen. 
		/// </summary>
		private void rbAlmacen_Click(object sender, EventArgs e)
		{
			// Opens certmgr.exe from the program's own folder through the shell; if the file is
			// absent, Process.Start throws and the exception is not handled here.
			System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
			psi.Verb = "open";
			psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			psi.FileName = Application.StartupPath + "\\certmgr.exe";
			psi.UseShellExecute = true;
			System.Diagnostics.Process.Start(psi);
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el click del menu condiciones de uso. 
		/// </summary>
		private void roCondicionesdeuso_Click(object sender, EventArgs e)
		{
			frmCondiciones nCondiciones = new frmCondiciones();
			nCondiciones.Owner = this;
			nCondiciones.ShowDialog();
		}

		/// <summary>
		/// mouse cursor sale del boton
		/// </summary>
		private void rbtnVerificar_MouseLeave(object sender, EventArgs e)
		{
			timer3.Stop();
		}
		
		/// <summary>
		/// mouse cursor sale del boton
		/// </summary>
		private void rbAlmacen_MouseLeave(object sender, EventArgs e)
		{
			timer7.Stop();
		}

		/// <summary>
		/// Runs once, after Load has returned and the message loop delivers the first tick, so the
		/// child screen opens inside a parent form that is already up.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Stop();
			// Example: arguments {exe, "doc.pdf", "-firmar"} give the full path of doc.pdf
			// resolved against the current directory, add it to lstExternFiles and open the
			// signing screen. With only a file and no command, comando keeps its startup value of
			// null, and none of the branches below opens a screen.
			if(Environment.GetCommandLineArgs().Length > 1) 
			{
               
				nombreArchivo = Environment.GetCommandLineArgs().GetValue(1).ToString();
				nombreArchivo = Path.GetFullPath (nombreArchivo);
				if(Environment.GetCommandLineArgs().Length > 2)
				{
					comando = Environment.GetCommandLineArgs().GetValue(2).ToString();
				}	
				if (comando == "-verificar")
					rbtnVerificar_Click(sender,e);
				if (comando == "-firmar")
				{
					if (!"".Equals(nombreArchivo))
					{
						lstExternFiles.Add (nombreArchivo);
					}
					rbtnFirmarDocumentos_Click(sender,e);
				}
				if (comando == "-firmarPdf")
					rbtnFirmarPdf_Click(sender,e);
				if (comando == "-firmaryestampar")
					rbtnFirmaryEstampar_Click(sender,e);
			}
			else
				cmdWelcome_Click(sender,e);
		}

		/// <summary>
		/// Reads the same arguments as timer1_Tick so that comando is already set before the first
		/// tick; the actual screen choice is left to the timer.
		/// </summary>
		private void Container_Load(object sender, EventArgs e)
		{
			if(Environment.GetCommandLineArgs().Length > 1) 
			{
				nombreArchivo = Environment.GetCommandLineArgs().GetValue(1).ToString();
				nombreArchivo = Path.GetFullPath (nombreArchivo);
				if(Environment.GetCommandLineArgs().Length > 2)
				{
					comando = Environment.GetCommandLineArgs().GetValue(2).ToString();
				}
			}
			timer1 = new System.Windows.Forms.Timer ();
			timer1.Interval = 1;
			timer1.Tick += new System.EventHandler(this.timer1_Tick);
			timer1.Start();
			// Hides the recent-item entry, whose designer text is a placeholder.
			rorItem.Enabled = false;	
			rorItem.Text = "";
		}

		/// <summary>
		/// Shown when the program starts without arguments; if a welcome screen is already open, it
		/// is kept rather than replaced.
		/// </summary>
		private void cmdWelcome_Click(object sender, EventArgs e)
		{
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is frmMain)
				{
					return;
				}

			CloseMdiForm();
			frmMain frmWelcome = new frmMain();
			frmWelcome.MdiParent = this;
			frmWelcome.Show();
		}
		/// <summary>
		/// Eventos ealizarse cuando se ejecuta el evento click del boton firmar documentos
		/// </summary>
		
		private void rbtnFirmarDocumentos_Click(object sender, EventArgs e)
		{
			// A click while a signing screen is open does nothing, so any files already loaded
			// there are kept.
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is frmBrowseBatch)
				{
					return;
				}
			comando = "-firmar";			
			firmar();
		}
		
		private void rbtnFirmaryEstampar_Click(object sender, EventArgs e)
		{
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is frmBrowseBatchEstampa)
				{
					return;
				}			
			comando = "-firmaryestampar";		
			firmaryestampar();		
		}

		/// <summary>
		/// evento click del boton firmar documentos
		/// </summary>
		private void rbtnFirmarDocumentosMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnFirmarDocumentos_Click(sender,e);
		}
		private void rbtnFirmaryEstamparMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnFirmaryEstampar_Click(sender,e);
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el Botón firmar documentos
		/// </summary>
		private void firmar()
		{
			// Closes every child screen before opening the signing screen. With a path, the screen
			// gets the whole lstExternFiles list in FIRMAR mode, so files from earlier launches
			// come too; without one, it opens empty.
			CloseMdiForm();
			// La pantalla abierta es la de firma, también cuando la abre ProcessParameters
			comando = "-firmar";

			frmBrowseBatch frmChild = null;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign oFile = new FileToSign(nombreArchivo);
				frmChild = new frmBrowseBatch(lstExternFiles,FileToSign.OPERATION.FIRMAR, false);
			}
			else
			{
				frmChild = new frmBrowseBatch();
			}
			frmChild.MdiParent = this;
			// RutaArchivo is set on both branches, so it may be empty.
			frmChild.RutaArchivo = nombreArchivo;
			bandera = true;
			frmChild.Show();
		}

		private void firmaryestampar()
		{
			CloseMdiForm();
			frmBrowseBatchEstampa frmChild = null;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign oFile = new FileToSign(nombreArchivo);
				frmChild = new frmBrowseBatchEstampa(oFile);
			}
			else
			{
				frmChild = new frmBrowseBatchEstampa();
			}
			frmChild.MdiParent = this;
			bandera = true;
			frmChild.Show();
		}

		private void rbtnFirmarPdf_Click(object sender, EventArgs e)
		{
			// Unlike the other openers, this one does not set comando, so ProcessParameters keeps
			// treating a later launch by the previous mode.
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is frmBrowseBatchPdf)
				{
					return;
				}
			CloseMdiForm();
			frmBrowseBatchPdf frmChild = new frmBrowseBatchPdf();
			frmChild.MdiParent = this;		
			frmChild.RutaArchivo = nombreArchivo;
			frmChild.Show();
		}

		/// <summary>
		/// Eventos a realizarse cuando se ejecute el evento click del boton verificar firmas
		/// </summary>
		private void rbtnVerificar_Click(object sender, EventArgs e)
		{
			// comando is set before the open-screen check, so it reads "-verificar" even when an
			// existing checking screen is kept.
			comando = "-verificar";	
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is chkSign)
				{
					return;
				}
			verificar();
		}

		private void rbtnVerificarEstampa_Click(object sender, EventArgs e)
		{
			comando = "-verificar";	
			foreach (Form childForm in mdi.MdiChildren)
				if (childForm is chkSignEstampa)
				{
					return;
				}

			verificarEstampa();
		}

		/// <summary>
		/// evento click del boton verificar firmas
		/// </summary>
		private void rbtnVerificarMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnVerificar_Click(sender,e);
		}
		private void rbtnVerificarEstampaMask_Click(object sender, EventArgs e)
		{
			nombreArchivo = "";
			rbtnVerificarEstampa_Click(sender,e);
		}

		/// <summary>
		/// eventos a realizarse cuando se ejecute el metodo verificar firmas
		/// </summary>
		private void verificarEstampa()
		{
			CloseMdiForm();
			chkSignEstampa frmChild = null;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign oFile = new FileToSign(nombreArchivo);
				frmChild = new chkSignEstampa(oFile);
			}
			else
			{
				frmChild = new chkSignEstampa();
			}
			frmChild.MdiParent = this;
			bandera = true;
			frmChild.Show();
		}

		/// <summary>
		/// The file reaches chkSign through FileNameSigned on an empty FileToSign, while the
		/// stamping openers pass the path to the FileToSign constructor.
		/// </summary>
		private void verificar()
		{
			CloseMdiForm();
			// La pantalla abierta es la de verificación, también cuando la abre ProcessParameters
			comando = "-verificar";
			chkSign frmChild = null;
			if (nombreArchivo != null && !"".Equals(nombreArchivo))
			{
				FileToSign oFile = new FileToSign();
				oFile.FileNameSigned = nombreArchivo;
				frmChild = new chkSign(oFile);
			}
			else
			{
				frmChild = new chkSign();
			}
			frmChild.RutaArchivo = nombreArchivo;
			frmChild.MdiParent = this;
			bandera = true;
			frmChild.Show();
		}

		/// <summary>
		/// eventos a realizarse cuando se ejecute el evento de cerrar formulario MDI
		/// </summary>
		private void CloseMdiForm()
		{
			foreach (Form mdiForm in mdi.MdiChildren)
				mdiForm.Close();
		}

		/// <summary>
		/// The orb drop-down floats apart from the form, so it is closed when the window loses
		/// focus, moves or loses mouse capture, and is not left hanging in place.
		/// </summary>
		private void Container_Deactivate(object sender, EventArgs e)
		{
			if (ribbon1.OrbPressed) ribbon1.OrbDropDown.Close();
		}

		private void Container_LocationChanged(object sender, EventArgs e)
		{
			if (ribbon1.OrbPressed) ribbon1.OrbDropDown.Close();
		}

		private void Container_MouseCaptureChanged(object sender, EventArgs e)
		{
			if (ribbon1.OrbPressed) ribbon1.OrbDropDown.Close();
		}

		/// <summary>
		/// A click on the ribbon closes an open orb drop-down unless the click was on the orb
		/// itself.
		/// </summary>
		private void ribbon1_Click(object sender, EventArgs e)
		{
			if (ribbon1.OrbDropDown.Visible && !ribbon1.OrbSelected) ribbon1.OrbDropDown.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not when called from a
			// finalizer, and the base form is disposed in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Container));
			this.ribbonOrbMenuItem1 = new System.Windows.Forms.RibbonOrbMenuItem();
			this.ribbon1 = new System.Windows.Forms.Ribbon();
			this.RoFirmarDocumentos = new System.Windows.Forms.RibbonOrbMenuItem();
			this.roVerificarFirmas = new System.Windows.Forms.RibbonOrbMenuItem();
			this.roManuales = new System.Windows.Forms.RibbonOrbMenuItem();
			this.roCargarLicencia = new System.Windows.Forms.RibbonOrbMenuItem();
			this.roAlmacen = new System.Windows.Forms.RibbonOrbMenuItem();
			this.roCondicionesdeuso = new System.Windows.Forms.RibbonOrbMenuItem();
			this.ribbonSeparator9 = new System.Windows.Forms.RibbonSeparator();
			this.roSalir = new System.Windows.Forms.RibbonOrbMenuItem();
			this.rorItem = new System.Windows.Forms.RibbonOrbRecentItem();
			this.rbCondicionesUso = new System.Windows.Forms.RibbonButton();
			this.Opciones = new System.Windows.Forms.RibbonTab();
			this.rpBotones = new System.Windows.Forms.RibbonPanel();
			this.rbtnFirmarDocumentos = new System.Windows.Forms.RibbonButton();
			this.rbtnVerificar = new System.Windows.Forms.RibbonButton();
			this.rbManual = new System.Windows.Forms.RibbonButton();
			this.ribbonSeparator1 = new System.Windows.Forms.RibbonSeparator();
			this.rbAlmacen = new System.Windows.Forms.RibbonButton();
			this.SuspendLayout();
			// 
			// ribbonOrbMenuItem1
			// 
			this.ribbonOrbMenuItem1.AltKey = null;
			this.ribbonOrbMenuItem1.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.ribbonOrbMenuItem1.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.ribbonOrbMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItem1.Image")));
			this.ribbonOrbMenuItem1.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribbonOrbMenuItem1.SmallImage")));
			this.ribbonOrbMenuItem1.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.ribbonOrbMenuItem1.Tag = null;
			this.ribbonOrbMenuItem1.Text = null;
			this.ribbonOrbMenuItem1.ToolTip = null;
			this.ribbonOrbMenuItem1.ToolTipImage = null;
			this.ribbonOrbMenuItem1.ToolTipTitle = null;
			// 
			// ribbon1
			// 
			this.ribbon1.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.ribbon1.Location = new System.Drawing.Point(0, 0);
			this.ribbon1.Minimized = false;
			this.ribbon1.Name = "ribbon1";
			// 
			// 
			// 
			this.ribbon1.OrbDropDown.BorderRoundness = 8;
			this.ribbon1.OrbDropDown.Location = new System.Drawing.Point(0, 0);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.RoFirmarDocumentos);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roVerificarFirmas);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roManuales);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roCargarLicencia);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roAlmacen);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roCondicionesdeuso);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.ribbonSeparator9);
			this.ribbon1.OrbDropDown.MenuItems.Add(this.roSalir);
			this.ribbon1.OrbDropDown.Name = "";
			this.ribbon1.OrbDropDown.RecentItems.Add(this.rorItem);
			this.ribbon1.OrbDropDown.Size = new System.Drawing.Size(527, 383);
			this.ribbon1.OrbDropDown.TabIndex = 0;
			this.ribbon1.OrbImage = ((System.Drawing.Image)(resources.GetObject("ribbon1.OrbImage")));
			this.ribbon1.QuickAcessToolbar.AltKey = null;
			this.ribbon1.QuickAcessToolbar.Image = null;
			this.ribbon1.QuickAcessToolbar.Items.Add(this.rbCondicionesUso);
			this.ribbon1.QuickAcessToolbar.Tag = null;
			this.ribbon1.QuickAcessToolbar.Text = "Certifirma ::Firmado y verificación digital de archivos:: Pro V 7.0";
			this.ribbon1.QuickAcessToolbar.ToolTip = null;
			this.ribbon1.QuickAcessToolbar.ToolTipImage = null;
			this.ribbon1.QuickAcessToolbar.ToolTipTitle = null;
			this.ribbon1.Size = new System.Drawing.Size(890, 138);
			this.ribbon1.TabIndex = 0;
			this.ribbon1.Tabs.Add(this.Opciones);
			this.ribbon1.TabSpacing = 6;
			this.ribbon1.Text = "ribbon1";
			this.ribbon1.Click += new System.EventHandler(this.ribbon1_Click);
			// 
			// RoFirmarDocumentos
			// 
			this.RoFirmarDocumentos.AltKey = null;
			this.RoFirmarDocumentos.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.RoFirmarDocumentos.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.RoFirmarDocumentos.Image = ((System.Drawing.Image)(resources.GetObject("RoFirmarDocumentos.Image")));
			this.RoFirmarDocumentos.SmallImage = ((System.Drawing.Image)(resources.GetObject("RoFirmarDocumentos.SmallImage")));
			this.RoFirmarDocumentos.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.RoFirmarDocumentos.Tag = null;
			this.RoFirmarDocumentos.Text = "Firmar Documento";
			this.RoFirmarDocumentos.ToolTip = null;
			this.RoFirmarDocumentos.ToolTipImage = null;
			this.RoFirmarDocumentos.ToolTipTitle = null;
			// 
			// roVerificarFirmas
			// 
			this.roVerificarFirmas.AltKey = null;
			this.roVerificarFirmas.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roVerificarFirmas.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roVerificarFirmas.Image = ((System.Drawing.Image)(resources.GetObject("roVerificarFirmas.Image")));
			this.roVerificarFirmas.SmallImage = ((System.Drawing.Image)(resources.GetObject("roVerificarFirmas.SmallImage")));
			this.roVerificarFirmas.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roVerificarFirmas.Tag = null;
			this.roVerificarFirmas.Text = "Verificar Firmas";
			this.roVerificarFirmas.ToolTip = null;
			this.roVerificarFirmas.ToolTipImage = null;
			this.roVerificarFirmas.ToolTipTitle = null;
			// 
			// roManuales
			// 
			this.roManuales.AltKey = null;
			this.roManuales.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roManuales.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roManuales.Image = ((System.Drawing.Image)(resources.GetObject("roManuales.Image")));
			this.roManuales.SmallImage = ((System.Drawing.Image)(resources.GetObject("roManuales.SmallImage")));
			this.roManuales.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roManuales.Tag = null;
			this.roManuales.Text = "Manuales";
			this.roManuales.ToolTip = null;
			this.roManuales.ToolTipImage = null;
			this.roManuales.ToolTipTitle = null;
			// 
			// roCargarLicencia
			// 
			this.roCargarLicencia.AltKey = null;
			this.roCargarLicencia.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roCargarLicencia.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roCargarLicencia.Image = ((System.Drawing.Image)(resources.GetObject("roCargarLicencia.Image")));
			this.roCargarLicencia.SmallImage = ((System.Drawing.Image)(resources.GetObject("roCargarLicencia.SmallImage")));
			this.roCargarLicencia.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roCargarLicencia.Tag = null;
			this.roCargarLicencia.Text = "Licencias";
			this.roCargarLicencia.ToolTip = null;
			this.roCargarLicencia.ToolTipImage = null;
			this.roCargarLicencia.ToolTipTitle = null;
			// 
			// roAlmacen
			// 
			this.roAlmacen.AltKey = null;
			this.roAlmacen.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roAlmacen.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roAlmacen.Image = ((System.Drawing.Image)(resources.GetObject("roAlmacen.Image")));
			this.roAlmacen.SmallImage = ((System.Drawing.Image)(resources.GetObject("roAlmacen.SmallImage")));
			this.roAlmacen.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roAlmacen.Tag = null;
			this.roAlmacen.Text = "Almacen de certificados";
			this.roAlmacen.ToolTip = null;
			this.roAlmacen.ToolTipImage = null;
			this.roAlmacen.ToolTipTitle = null;
			// 
			// roCondicionesdeuso
			// 
			this.roCondicionesdeuso.AltKey = null;
			this.roCondicionesdeuso.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roCondicionesdeuso.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roCondicionesdeuso.Image = ((System.Drawing.Image)(resources.GetObject("roCondicionesdeuso.Image")));
			this.roCondicionesdeuso.SmallImage = ((System.Drawing.Image)(resources.GetObject("roCondicionesdeuso.SmallImage")));
			this.roCondicionesdeuso.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roCondicionesdeuso.Tag = null;
			this.roCondicionesdeuso.Text = "Condiciones de uso";
			this.roCondicionesdeuso.ToolTip = null;
			this.roCondicionesdeuso.ToolTipImage = null;
			this.roCondicionesdeuso.ToolTipTitle = null;
			// 
			// ribbonSeparator9
			// 
			this.ribbonSeparator9.AltKey = null;
			this.ribbonSeparator9.Image = null;
			this.ribbonSeparator9.Tag = null;
			this.ribbonSeparator9.Text = null;
			this.ribbonSeparator9.ToolTip = null;
			this.ribbonSeparator9.ToolTipImage = null;
			this.ribbonSeparator9.ToolTipTitle = null;
			// 
			// roSalir
			// 
			this.roSalir.AltKey = null;
			this.roSalir.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Down;
			this.roSalir.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.roSalir.Image = ((System.Drawing.Image)(resources.GetObject("roSalir.Image")));
			this.roSalir.SmallImage = ((System.Drawing.Image)(resources.GetObject("roSalir.SmallImage")));
			this.roSalir.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.roSalir.Tag = null;
			this.roSalir.Text = "Salir";
			this.roSalir.ToolTip = null;
			this.roSalir.ToolTipImage = null;
			this.roSalir.ToolTipTitle = null;
			// 
			// rorItem
			// 
			this.rorItem.AltKey = null;
			this.rorItem.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rorItem.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rorItem.Image = ((System.Drawing.Image)(resources.GetObject("rorItem.Image")));
			this.rorItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rorItem.SmallImage")));
			this.rorItem.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rorItem.Tag = null;
			this.rorItem.Text = "Documento1";
			this.rorItem.ToolTip = null;
			this.rorItem.ToolTipImage = null;
			this.rorItem.ToolTipTitle = null;
			// 
			// rbCondicionesUso
			// 
			this.rbCondicionesUso.AltKey = null;
			this.rbCondicionesUso.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rbCondicionesUso.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rbCondicionesUso.Image = ((System.Drawing.Image)(resources.GetObject("rbCondicionesUso.Image")));
			this.rbCondicionesUso.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
			this.rbCondicionesUso.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbCondicionesUso.SmallImage")));
			this.rbCondicionesUso.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rbCondicionesUso.Tag = null;
			this.rbCondicionesUso.Text = "ribbonButton22";
			this.rbCondicionesUso.ToolTip = null;
			this.rbCondicionesUso.ToolTipImage = null;
			this.rbCondicionesUso.ToolTipTitle = null;
			// 
			// Opciones
			// 
			this.Opciones.Panels.Add(this.rpBotones);
			this.Opciones.Tag = null;
			this.Opciones.Text = "Opciones";
			// 
			// rpBotones
			// 
			this.rpBotones.Items.Add(this.rbtnFirmarDocumentos);
			this.rpBotones.Items.Add(this.rbtnVerificar);
			this.rpBotones.Items.Add(this.rbManual);
			this.rpBotones.Items.Add(this.rbAlmacen);
			this.rpBotones.Tag = null;
			this.rpBotones.Text = "";
			// 
			// rbtnFirmarDocumentos
			// 
			this.rbtnFirmarDocumentos.AltKey = null;
			this.rbtnFirmarDocumentos.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rbtnFirmarDocumentos.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rbtnFirmarDocumentos.Image = ((System.Drawing.Image)(resources.GetObject("rbtnFirmarDocumentos.Image")));
			this.rbtnFirmarDocumentos.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtnFirmarDocumentos.SmallImage")));
			this.rbtnFirmarDocumentos.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rbtnFirmarDocumentos.Tag = null;
			this.rbtnFirmarDocumentos.Text = "Firmar_Documento";
			this.rbtnFirmarDocumentos.ToolTip = "Firmar Documento";
			this.rbtnFirmarDocumentos.ToolTipImage = null;
			this.rbtnFirmarDocumentos.ToolTipTitle = null;
			// 
			// rbtnVerificar
			// 
			this.rbtnVerificar.AltKey = null;
			this.rbtnVerificar.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rbtnVerificar.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rbtnVerificar.Image = ((System.Drawing.Image)(resources.GetObject("rbtnVerificar.Image")));
			this.rbtnVerificar.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtnVerificar.SmallImage")));
			this.rbtnVerificar.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rbtnVerificar.Tag = null;
			this.rbtnVerificar.Text = "Verificar_Firma dfdsf";
			this.rbtnVerificar.ToolTip = "Vertificar Firmas de Archivos";
			this.rbtnVerificar.ToolTipImage = null;
			this.rbtnVerificar.ToolTipTitle = "Vertificar Firmas de Archivos";
			// 
			// rbManual
			// 
			this.rbManual.AltKey = null;
			this.rbManual.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rbManual.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rbManual.DropDownItems.Add(this.ribbonSeparator1);
			this.rbManual.Image = ((System.Drawing.Image)(resources.GetObject("rbManual.Image")));
			this.rbManual.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.AutoSize;
			this.rbManual.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.AutoSize;
			this.rbManual.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbManual.SmallImage")));
			this.rbManual.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rbManual.Tag = null;
			this.rbManual.Text = "Manuales arriba";
			this.rbManual.ToolTip = null;
			this.rbManual.ToolTipImage = null;
			this.rbManual.ToolTipTitle = null;
			// 
			// ribbonSeparator1
			// 
			this.ribbonSeparator1.AltKey = null;
			this.ribbonSeparator1.Image = null;
			this.ribbonSeparator1.Tag = null;
			this.ribbonSeparator1.Text = null;
			this.ribbonSeparator1.ToolTip = null;
			this.ribbonSeparator1.ToolTipImage = null;
			this.ribbonSeparator1.ToolTipTitle = null;
			// 
			// rbAlmacen
			// 
			this.rbAlmacen.AltKey = null;
			this.rbAlmacen.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
			this.rbAlmacen.DropDownArrowSize = new System.Drawing.Size(5, 3);
			this.rbAlmacen.Image = ((System.Drawing.Image)(resources.GetObject("rbAlmacen.Image")));
			this.rbAlmacen.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.AutoSize;
			this.rbAlmacen.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.AutoSize;
			this.rbAlmacen.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbAlmacen.SmallImage")));
			this.rbAlmacen.Style = System.Windows.Forms.RibbonButtonStyle.Normal;
			this.rbAlmacen.Tag = null;
			this.rbAlmacen.Text = "Almacen";
			this.rbAlmacen.ToolTip = null;
			this.rbAlmacen.ToolTipImage = null;
			this.rbAlmacen.ToolTipTitle = null;
			// 
			// Container
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.ClientSize = new System.Drawing.Size(890, 657);
			this.Controls.Add(this.ribbon1);
			this.Font = new System.Drawing.Font("Modern No. 20", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Name = "Container";
			this.Text = "...:: CertiFirma 7.0.2 - Firmado y verificación digital de archivos ::...";
			this.Deactivate += new System.EventHandler(this.Container_Deactivate);
			this.Load += new System.EventHandler(this.Container_Load);
			this.LocationChanged += new System.EventHandler(this.Container_LocationChanged);
			this.MouseCaptureChanged += new System.EventHandler(this.Container_MouseCaptureChanged);
			this.ResumeLayout(false);

		}
		#endregion
		
	}
}
