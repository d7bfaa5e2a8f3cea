// Stand-in for the CAD host's COM automation API: the menu groups and toolbars this plug-in builds, as small WinForms windows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcToolbarDockStatus { acToolbarDockTop = 0, acToolbarFloating = 4 }
}

namespace Autodesk.AutoCAD.Interop
{
    static class Pick
    {
        // An item by index or by name (case-insensitive); null when there is none.
        internal static T Find<T>(List<T> list, object index, Func<T, string> name) where T : class =>
            index is string s ? list.FirstOrDefault(x => string.Equals(name(x), s, StringComparison.OrdinalIgnoreCase))
            : Convert.ToInt32(index) is int i && i >= 0 && i < list.Count ? list[i] : null;
    }

    public class AcadApplication
    {
        internal static readonly AcadApplication Instance = new AcadApplication();
        AcadApplication() { }
        public AcadMenuGroups MenuGroups { get; } = new AcadMenuGroups();

        public void ZoomExtents() => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.ZoomExtents();
    }

    public class AcadMenuGroups
    {
        readonly List<AcadMenuGroup> groups = new List<AcadMenuGroup> { new AcadMenuGroup("ACAD") };
        internal AcadMenuGroups() { }
        /// <summary>
        /// An unknown name or an out-of-range index gives null here, whereas the host's COM Item
        /// raises an error instead.
        /// </summary>
        public AcadMenuGroup Item(object Index) => Pick.Find(groups, Index, g => g.Name);
    }

    public class AcadMenuGroup
    {
        internal AcadMenuGroup(string name) { Name = name; }
        public string Name { get; }
        public AcadToolbars Toolbars { get; } = new AcadToolbars();
    }

    public class AcadToolbars
    {
        internal readonly List<AcadToolbar> items = new List<AcadToolbar>();
        internal AcadToolbars() { }

        public AcadToolbar Item(object Index) => Pick.Find(items, Index, t => t.Name);

        public AcadToolbar Add(string ToolbarName)
        {
            var t = new AcadToolbar(this, ToolbarName);
            items.Add(t);
            return t;
        }
    }

    // A small window holding one button per item, in rows as wide as the screen, sized to show them all;
    // a click sends the item's macro to the active drawing.
    public class AcadToolbar
    {
        readonly AcadToolbars owner;
        readonly List<AcadToolbarItem> items = new List<AcadToolbarItem>();
        internal readonly Form form;
        internal readonly ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Fill, ImageScalingSize = new Size(16, 16), LayoutStyle = ToolStripLayoutStyle.Flow };

        internal AcadToolbar(AcadToolbars owner, string name)
        {
            this.owner = owner;
            Name = name;
            form = new Form { Text = name, FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(40, 30) };
            form.Controls.Add(strip);
            strip.Layout += (s, e) => form.ClientSize = strip.GetPreferredSize(new Size(Screen.PrimaryScreen.WorkingArea.Width - (form.Width - form.ClientSize.Width), 0));
            form.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; form.Hide(); } };
            form.Show();
        }

        public string Name { get; }
        public int Count => items.Count;
        public AcToolbarDockStatus DockStatus { get; private set; } = AcToolbarDockStatus.acToolbarFloating;

        public AcadToolbarItem Item(object Index) => Pick.Find(items, Index, t => t.Name);

        public AcadToolbarItem AddToolbarButton(object Index, string Name, string HelpString, string Macro, object FlyoutButton = null)
        {
            int i = Math.Max(0, Math.Min(items.Count, Convert.ToInt32(Index)));
            var item = new AcadToolbarItem(Name, HelpString, Macro);
            items.Insert(i, item);
            strip.Items.Insert(i, item.button);
            return item;
        }

        /// <summary>
        /// Only records the side and leaves the window where it is, whereas the host's Dock docks
        /// the toolbar at that side.
        /// </summary>
        public void Dock(AcToolbarDockStatus Side) => DockStatus = Side;

        public void Delete()
        {
            owner.items.Remove(this);
            form.Dispose();
        }
    }

    public class AcadToolbarItem
    {
        string small, large;
        internal readonly ToolStripButton button;

        internal AcadToolbarItem(string name, string help, string macro)
        {
            Name = name;
            Macro = macro;
            button = new ToolStripButton(name) { ToolTipText = help, DisplayStyle = ToolStripItemDisplayStyle.Text };
            button.Click += (s, e) => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(Macro, true, false, true);
        }

        public string Name { get; }
        public string Macro { get; }
        public string HelpString { get => button.ToolTipText; set => button.ToolTipText = value; }

        public void GetBitmaps(out string SmallIconName, out string LargeIconName) { SmallIconName = small; LargeIconName = large; }

        // Shows the small bitmap beside the button's name (read through a stream so the file stays free).
        public void SetBitmaps(string SmallIconName, string LargeIconName)
        {
            small = SmallIconName; large = LargeIconName;
            try
            {
                using (var fs = File.OpenRead(SmallIconName))
                using (var img = Image.FromStream(fs))
                    button.Image = new Bitmap(img);
                button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            }
            catch (Exception)
            {
                button.Image = null;
                button.DisplayStyle = ToolStripItemDisplayStyle.Text;
            }
        }
    }
}
