// Stand-in for the CAD host's managed API (Windows): the palette set as a plain WinForms window.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { Left = 0x1000, Right = 0x2000 }

    public class PaletteSet
    {
        readonly Form form;

        public PaletteSet(string name)
        {
            form = new Form { Text = name, ClientSize = new Size(300, 600), FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(0, 80) };
            // Closing by the user only hides it, as the host's palettes do.
            form.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; form.Hide(); } };
        }

        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            if (form.Text == "") form.Text = name;   // a set without a name shows its palette's name
        }

        public bool Visible { get => form.Visible; set { if (value) form.Show(); else form.Hide(); } }
        public Size Size => form.ClientSize;
        public DockSides Dock { get; set; }
        public DockSides DockEnabled { get; set; }
    }
}
