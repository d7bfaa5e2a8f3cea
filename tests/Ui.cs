using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Answers the modal windows that a command opens: each message box is noted and closed with OK, each modal
    /// form is handed to the next handler in turn. A WinForms timer on the test's thread does it while the
    /// command's own modal loop runs.
    /// </summary>
    public static class Ui
    {
        public static readonly List<string> Boxes = new List<string>();
        public static readonly List<string> Captions = new List<string>();
        static readonly Queue<Action<Form>> handlers = new Queue<Action<Form>>();
        static readonly HashSet<Form> seen = new HashSet<Form>();
        static Timer timer;

        /// <summary>The next modal forms, in the order they open, go to these handlers.</summary>
        public static void Answer(params Action<Form>[] next)
        {
            foreach (var h in next) handlers.Enqueue(h);
            if (timer != null) return;
            timer = new Timer { Interval = 30 };
            timer.Tick += (s, e) => Tick();
            timer.Start();
        }

        public static void Reset() { Boxes.Clear(); Captions.Clear(); handlers.Clear(); Answer(); }

        static void Tick()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !f.Visible || !seen.Add(f)) continue;
                // The code leaves its modal forms undisposed; finalized when the run ends, Mono's Form.Dispose lays
                // out the owner off the UI thread and throws, which fails the run.
                GC.SuppressFinalize(f);
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Boxes.Add(text.GetValue(f) as string);
                    Captions.Add(f.Text);
                    f.DialogResult = DialogResult.OK;
                }
                else if (handlers.Count > 0)
                    f.BeginInvoke(handlers.Dequeue(), f);   // from the form's own queue, so a box it opens gets answered
                else
                    f.Close();
            }
        }

        /// <summary>The open window with that title, or null.</summary>
        public static Form Window(string text) => Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.Text == text);

        /// <summary>Clicks a button of a toolbar window, as the user does (its macro runs at the next Host.Run).</summary>
        public static void Click(string toolbar, string button) =>
            Window(toolbar).Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().First(b => b.Text == button).PerformClick();

        /// <summary>The control of that name anywhere on the form.</summary>
        public static T Find<T>(Control parent, string name) where T : Control =>
            (T)parent.Controls.Find(name, true).First();

        /// <summary>Calls a private event handler of a form or control, as its click (or the given event) would.</summary>
        public static void Invoke(object owner, string handler, EventArgs e = null) =>
            owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                 .Invoke(owner, new object[] { owner, e ?? EventArgs.Empty });
    }
}
