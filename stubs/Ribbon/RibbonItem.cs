// Stand-in de los elementos de la cinta estilo Office (botones, elementos del orbe, separadores y
// barra de acceso rápido): solo los miembros que usan Container y ContainerPDF. Cada elemento se
// muestra con un ToolStripItem y lanza Click, MouseEnter y MouseLeave con el elemento como sender.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
	public abstract class RibbonItem
	{
		internal readonly ToolStripItem Elemento;

		protected RibbonItem(ToolStripItem elemento)
		{
			Elemento = elemento;
			elemento.Click += (s, e) => Click?.Invoke(this, e);
			elemento.MouseEnter += (s, e) => MouseEnter?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
			elemento.MouseLeave += (s, e) => MouseLeave?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
		}

		public event EventHandler Click;
		public event MouseEventHandler MouseEnter;
		public event MouseEventHandler MouseLeave;

		public string Text { get { return Elemento.Text; } set { Elemento.Text = value; } }
		public Image Image { get { return Elemento.Image; } set { Elemento.Image = value; } }
		public bool Enabled { get { return Elemento.Enabled; } set { Elemento.Enabled = value; } }
		public string AltKey { get; set; }
		public object Tag { get; set; }
		public string ToolTip { get; set; }
		public Image ToolTipImage { get; set; }
		public string ToolTipTitle { get; set; }
	}

	public class RibbonButton : RibbonItem
	{
		public RibbonButton() : this(new ToolStripButton()) { }

		protected RibbonButton(ToolStripItem elemento) : base(elemento) { }

		public RibbonArrowDirection DropDownArrowDirection { get; set; }
		public Size DropDownArrowSize { get; set; }
		public List<RibbonItem> DropDownItems { get; } = new List<RibbonItem>();
		public Image SmallImage { get; set; }
		public RibbonButtonStyle Style { get; set; }
		public RibbonElementSizeMode MaxSizeMode { get; set; }
		public RibbonElementSizeMode MinSizeMode { get; set; }
	}

	public class RibbonOrbMenuItem : RibbonButton
	{
		public RibbonOrbMenuItem() : base(new ToolStripMenuItem()) { }
	}

	public class RibbonOrbRecentItem : RibbonButton
	{
		public RibbonOrbRecentItem() : base(new ToolStripMenuItem()) { }
	}

	public class RibbonSeparator : RibbonItem
	{
		public RibbonSeparator() : base(new ToolStripSeparator()) { }
	}

	/// <summary>Barra de acceso rápido: sus botones y su texto, que se muestra como título.</summary>
	public class RibbonQuickAccessToolbar : RibbonItem
	{
		public RibbonQuickAccessToolbar() : base(new ToolStripLabel()) { }

		public List<RibbonItem> Items { get; } = new List<RibbonItem>();
	}
}
