// Stand-in de la cinta estilo Office (Ribbon) que usan Container y ContainerPDF: solo los miembros
// que llaman, dibujados de forma sencilla con dos ToolStrip (orbe, barra de acceso rápido y botones).
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
	public enum RibbonArrowDirection { Down, Left }

	public enum RibbonButtonStyle { Normal }

	public enum RibbonElementSizeMode { Compact, Large, AutoSize }

	/// <summary>
	/// Cinta anclada arriba: una fila con el orbe (menú desplegable) y la barra de acceso rápido,
	/// y debajo un botón de texto por cada botón de los paneles de sus pestañas.
	/// </summary>
	public class Ribbon : Control
	{
		private readonly ToolStrip barraSuperior = new ToolStrip();
		private readonly ToolStrip barraBotones = new ToolStrip();
		private readonly ToolStripDropDownButton orbe = new ToolStripDropDownButton("Menú");

		public RibbonOrbDropDown OrbDropDown { get; } = new RibbonOrbDropDown();
		public RibbonQuickAccessToolbar QuickAcessToolbar { get; } = new RibbonQuickAccessToolbar();
		public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
		public bool Minimized { get; set; }
		public int TabSpacing { get; set; }
		public Image OrbImage { get { return orbe.Image; } set { orbe.Image = value; } }

		/// <summary>El menú del orbe está abierto.</summary>
		public bool OrbPressed { get { return OrbDropDown.Visible; } }

		/// <summary>El puntero está sobre el orbe.</summary>
		public bool OrbSelected { get { return orbe.Selected; } }

		public Ribbon()
		{
			Dock = DockStyle.Top;
			orbe.DropDown = OrbDropDown;
			barraSuperior.GripStyle = barraBotones.GripStyle = ToolStripGripStyle.Hidden;
			barraSuperior.ShowItemToolTips = barraBotones.ShowItemToolTips = false;
			barraSuperior.Dock = DockStyle.Top;
			barraBotones.Dock = DockStyle.Fill;
			barraBotones.LayoutStyle = ToolStripLayoutStyle.Flow;
			barraBotones.Click += (s, e) => OnClick(e);
			Controls.Add(barraBotones);
			Controls.Add(barraSuperior);
		}

		/// <summary>
		/// Los elementos se colocan al crear el control, cuando el diseñador ya llenó pestañas,
		/// paneles y menús; sus textos y estados siguen ligados a cada elemento.
		/// </summary>
		protected override void OnCreateControl()
		{
			barraSuperior.Items.Add(orbe);
			foreach (RibbonItem item in QuickAcessToolbar.Items)
				barraSuperior.Items.Add(item.Elemento);
			barraSuperior.Items.Add(QuickAcessToolbar.Elemento);
			foreach (RibbonItem item in OrbDropDown.MenuItems)
				OrbDropDown.Items.Add(item.Elemento);
			if (OrbDropDown.RecentItems.Count > 0)
				OrbDropDown.Items.Add(new ToolStripSeparator());
			foreach (RibbonItem item in OrbDropDown.RecentItems)
				OrbDropDown.Items.Add(item.Elemento);
			foreach (RibbonTab tab in Tabs)
				foreach (RibbonPanel panel in tab.Panels)
					foreach (RibbonItem item in panel.Items)
					{
						item.Elemento.DisplayStyle = ToolStripItemDisplayStyle.Text;
						barraBotones.Items.Add(item.Elemento);
					}
			base.OnCreateControl();
		}
	}

	/// <summary>Menú desplegable del orbe: elementos de menú y documentos recientes.</summary>
	public class RibbonOrbDropDown : ToolStripDropDownMenu
	{
		public int BorderRoundness { get; set; }
		public List<RibbonItem> MenuItems { get; } = new List<RibbonItem>();
		public List<RibbonItem> RecentItems { get; } = new List<RibbonItem>();
	}

	public class RibbonTab
	{
		public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
		public object Tag { get; set; }
		public string Text { get; set; }
	}

	public class RibbonPanel
	{
		public List<RibbonItem> Items { get; } = new List<RibbonItem>();
		public object Tag { get; set; }
		public string Text { get; set; }
	}
}
