// Stand-in for the CAD host: the console host that loads the plug-ins, opens drawings and runs the command line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using WinApp = System.Windows.Forms.Application;

namespace AutoCADHost
{
    public static class Host
    {
        static readonly StringBuilder output = new StringBuilder();
        static readonly List<string> pending = new List<string>();   // sent strings and the rest of a typed line: read first
        static readonly Queue<string> lines = new Queue<string>();    // lines given to Run
        static BlockingCollection<string> stdin;                       // standard input, console mode only
        static bool echo = true;
        static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        static readonly List<string> folders = new List<string>();   // the plug-ins' folders
        static readonly List<IExtensionApplication> extensions = new List<IExtensionApplication>();
        static readonly Dictionary<Document, Dictionary<Type, object>> instances = new Dictionary<Document, Dictionary<Type, object>>();

        // Any assembly loaded later (also by a plug-in itself) gets its commands registered, as in the host.
        static Host()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register(e.LoadedAssembly);
            // A plug-in's dependency is taken from a plug-in's folder whatever its version (no binding redirects here).
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = new AssemblyName(e.Name).Name + ".dll";
                return folders.Select(d => Path.Combine(d, file)).Where(File.Exists).Select(Assembly.LoadFrom).FirstOrDefault();
            };
        }

        // Everything written to the command line so far.
        public static string Output => output.ToString();

        public static void Load(string assemblyPath) => Register(Assembly.LoadFrom(Path.GetFullPath(assemblyPath)));

        // Opens a drawing file (null: a new drawing), makes it current and raises DocumentCreated.
        public static Document Open(string path)
        {
            var db = new Database(path == null, false);
            if (path != null) db.ReadDwgFile(Path.GetFullPath(path), FileShare.ReadWrite, true, "");
            return AcApp.DocumentManager.Add(db);
        }

        // Runs the lines of text as typed input (prompts with no input left get Esc); returns what was written meanwhile.
        // A user's action on a window (a click) runs first; the prompts it opens read the lines.
        public static string Run(string text, Action action = null)
        {
            int start = output.Length;
            var l = (text ?? "").Replace("\r\n", "\n").Split('\n').ToList();
            if (l[l.Count - 1] == "") l.RemoveAt(l.Count - 1);
            l.ForEach(lines.Enqueue);
            action?.Invoke();
            Pump();
            return output.ToString(start, output.Length - start);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            WinApp.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            WinApp.ThreadException += (s, e) => Write("\n" + Inner(e.Exception).Message);
            echo = Console.IsInputRedirected;
            foreach (var a in args.Where(IsPlugin))
                try { Load(a); } catch (System.Exception e) { Write("\nCannot load " + a + ": " + Inner(e).Message); }
            string dwg = args.FirstOrDefault(a => !IsPlugin(a));
            try { Open(dwg); } catch (System.Exception e) { Write("\nCannot open " + dwg + ": " + Inner(e).Message); Open(null); }
            stdin = new BlockingCollection<string>();
            new Thread(() => { string s; while ((s = Console.In.ReadLine()) != null) stdin.Add(s); stdin.CompleteAdding(); }) { IsBackground = true }.Start();
            bool busy = false;
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                if (busy) return;   // a command is running (its prompts keep the messages moving)
                busy = true;
                try
                {
                    Pump();
                    if (stdin.IsCompleted && pending.Count == 0) { timer.Stop(); Exit(); }
                }
                finally { busy = false; }
            };
            timer.Start();
            WinApp.Run();
        }

        static bool IsPlugin(string arg) => arg.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);

        static void Exit()
        {
            Write("\n");
            foreach (var x in extensions)
                try { x.Terminate(); } catch (System.Exception) { }
            WinApp.Exit();
        }

        static void Register(Assembly asm)
        {
            string self = typeof(Host).Assembly.GetName().Name;
            lock (scanned)   // assemblies may load on the input thread too
                if (asm.IsDynamic || !scanned.Add(asm) || !asm.GetReferencedAssemblies().Any(n => n.Name == self)) return;
            if (asm.Location != "" && !folders.Contains(Path.GetDirectoryName(asm.Location))) folders.Add(Path.GetDirectoryName(asm.Location));
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // [assembly: CommandClass] limits the search to the classes it names.
            var named = asm.GetCustomAttributes<CommandClassAttribute>().Select(a => a.Type).ToList();
            foreach (var t in named.Count > 0 ? named : types.Where(t => t.IsVisible).ToList())
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    foreach (var a in m.GetCustomAttributes<CommandMethodAttribute>())
                        if (!commands.ContainsKey(a.GlobalName)) commands[a.GlobalName] = m;
            foreach (var t in types.Where(t => t.IsVisible && !t.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(t)))
                try
                {
                    var x = (IExtensionApplication)Activator.CreateInstance(t);
                    extensions.Add(x);
                    x.Initialize();
                }
                catch (System.Exception e) { Write("\n" + t.FullName + ".Initialize: " + Inner(e).Message); }
        }

        static System.Exception Inner(System.Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return e;
        }

        // ---- input ----

        internal static void Write(string s)
        {
            if (string.IsNullOrEmpty(s)) return;
            output.Append(s);
            Console.Write(s);
        }

        static bool AtLineStart => output.Length == 0 || output[output.Length - 1] == '\n';

        // Queues a sent string as typed input: a space or newline acts as Enter; a (lisp expression) stays whole.
        internal static void Send(string text)
        {
            var sb = new StringBuilder();
            int depth = 0;
            foreach (char c in text.Replace("\r", ""))
            {
                if (c == '(') depth++; else if (c == ')' && depth > 0) depth--;
                if ((c == ' ' || c == '\n') && depth == 0) { pending.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            if (sb.Length > 0) pending.Add(sb.ToString());
        }

        // The next input line: sent strings first, then Run's lines, then standard input (messages keep moving while
        // waiting). Null when there is none.
        static string Next(bool wait)
        {
            while (true)
            {
                if (pending.Count > 0) { string s = pending[0]; pending.RemoveAt(0); return s; }
                if (lines.Count > 0) return lines.Dequeue();
                if (stdin == null) return null;
                if (stdin.TryTake(out var line, wait ? 20 : 0)) return line;
                if (!wait || stdin.IsCompleted) return null;
                WinApp.DoEvents();
            }
        }

        static bool IsCancel(string s)
        {
            s = s.Trim();
            return s.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase) || s.StartsWith("(") && s.IndexOf("*Cancel*", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Prints a prompt and returns the answer line; null for Esc (or no input left).
        internal static string Ask(string message)
        {
            if (!AtLineStart && !(message ?? "").StartsWith("\n")) Write("\n");
            Write(message);
            string s = Next(true);
            if (s == null || IsCancel(s)) { Write("*Cancel*"); return null; }
            if (echo) Write(s); else output.Append(s);
            return s;
        }

        static void Pump()
        {
            string line;
            while ((line = Next(false)) != null) Execute(line);
        }

        // ---- commands ----

        static void Execute(string line)
        {
            string t = line.Trim();
            if (t == "" || IsCancel(t)) return;   // Enter and Esc at the command prompt
            int sp = t.StartsWith("(") ? -1 : t.IndexOf(' ');
            if (sp > 0) pending.Insert(0, t.Substring(sp + 1).Trim());   // the rest of the line answers the prompts
            string name = (sp > 0 ? t.Substring(0, sp) : t).TrimStart('_', '.').ToUpperInvariant();
            Write((AtLineStart ? "" : "\n") + "Command: " + name);
            var doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc == null && name != "OPEN") { Write("\nNo drawing is open."); return; }
            Func<bool> body;
            bool plugin = false;
            switch (name)
            {
                case "PLINE": body = () => Pline(doc); break;
                case "QSAVE": body = () => { doc.Database.SaveFile(doc.Database.Filename ?? Path.GetFullPath("Drawing1.dwg")); return true; }; break;
                case "SELECT": body = () => Select(doc); break;
                case "ROTATE": body = () => Rotate(doc); break;
                case "OPEN":
                    body = () => { string f = Ask("Enter name of drawing to open: "); if (f == null) return false; Open(f.Trim().Trim('"')); return true; };
                    break;
                default:
                    if (!commands.TryGetValue(name, out var m)) { Write("\nUnknown command \"" + name + "\".  Press F1 for help."); return; }
                    plugin = true;
                    body = () =>
                    {
                        doc.Editor.ClearImplied();
                        m.Invoke(m.IsStatic ? null : Instance(doc, m.DeclaringType), null);
                        return true;
                    };
                    break;
            }
            bool ok = plugin;   // a plug-in command that throws still ends
            if (doc != null) doc.CommandInProgress = name;
            try { ok = body(); }
            catch (System.Exception e) { Write("\n" + Inner(e).Message); }
            finally { if (doc != null) doc.CommandInProgress = ""; }
            try { doc?.OnCommandEnded(name, !ok); }
            catch (System.Exception e) { Write("\n" + Inner(e).Message); }
        }

        // Instance commands get one object per document.
        static object Instance(Document doc, Type type)
        {
            if (!instances.TryGetValue(doc, out var map)) instances[doc] = map = new Dictionary<Type, object>();
            if (!map.TryGetValue(type, out var o)) map[type] = o = Activator.CreateInstance(type);
            return o;
        }

        // Points until Enter; C closes, U takes back the last point. Esc keeps what was drawn and cancels.
        static bool Pline(Document doc)
        {
            doc.Editor.ClearImplied();
            var pts = new List<Point3d>();
            bool closed = false, cancelled = false;
            while (true)
            {
                string s = Ask(pts.Count == 0 ? "Specify start point: " : "Specify next point or [Close/Undo]: ");
                if (s == null) { cancelled = true; break; }
                s = s.Trim().ToUpperInvariant();
                if (s == "") break;
                if (pts.Count > 0 && "CLOSE".StartsWith(s)) { closed = true; break; }
                if (pts.Count > 0 && "UNDO".StartsWith(s)) { pts.RemoveAt(pts.Count - 1); continue; }
                if (Editor.TryPoint(s, out var p)) pts.Add(p); else Write("\nInvalid point.");
            }
            if (pts.Count > 1)
            {
                var db = doc.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var pl = new Polyline();
                    pl.SetDatabaseDefaults();
                    for (int i = 0; i < pts.Count; i++) pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, 0, 0);
                    pl.Closed = closed && pts.Count > 2;
                    ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(pl);
                    tr.AddNewlyCreatedDBObject(pl, true);
                    tr.Commit();
                }
            }
            return !cancelled;
        }

        // Sets the pick-first selection from handles.
        static bool Select(Document doc)
        {
            string s = Ask("Select objects: ");
            if (s == null) return false;
            var ids = doc.Editor.ReadHandles(s).Distinct().ToArray();
            Write("\n" + ids.Length + " found");
            doc.Editor.SetImpliedSelection(ids);
            doc.Editor.previous = ids.ToList();
            return true;
        }

        // Objects (the pick-first set if any), base point, angle in degrees.
        static bool Rotate(Document doc)
        {
            var ed = doc.Editor;
            var sel = ed.SelectImplied();
            ed.ClearImplied();
            if (sel.Status != PromptStatus.OK) sel = ed.GetSelection(new PromptSelectionOptions());
            if (sel.Status != PromptStatus.OK) return sel.Status != PromptStatus.Cancel;
            ed.previous = sel.Value.GetObjectIds().ToList();   // its objects stay the previous selection
            var bp = ed.GetPoint("Specify base point: ");
            if (bp.Status != PromptStatus.OK) return bp.Status != PromptStatus.Cancel;
            double deg;
            while (true)
            {
                string a = Ask("Specify rotation angle: ");
                if (a == null) return false;
                if (double.TryParse(a.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out deg)) break;
                Write("\nRequires valid numeric angle.");
            }
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var m = Matrix3d.Rotation(deg * Math.PI / 180, Vector3d.ZAxis, bp.Value);
                foreach (var id in sel.Value.GetObjectIds()) ((Entity)tr.GetObject(id, OpenMode.ForWrite)).TransformBy(m);
                tr.Commit();
            }
            return true;
        }
    }
}
