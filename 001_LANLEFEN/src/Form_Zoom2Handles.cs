/*
 * Implements a borderless, topmost form that takes entity handles typed as hexadecimal text and
 * moves the AutoCAD view to them. Zoom2Handles picks a mode by separator. Text containing a comma
 * is stepped through one entity at a time with Next/Previous keywords. Otherwise, entries
 * separated by | are merged into one bounding box, highlighted, zoomed with
 * commandFunctions.ZoomWin and optionally outlined with temporary vectors. The Zoom button and
 * Enter in the text box run the same check, call Zoom2Handles with the outline on, and then close
 * the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace LANLEFEN
{
    public class Form_Zoom2Handles : System.Windows.Forms.Form
    {
        private Button btnExit;
        private TextBox txtBxhandles;
        private Label label1;
        private GroupBox groupBox1;
        private Button btnZoom;
        private System.ComponentModel.Container components = null;

        public Form_Zoom2Handles()
        {
            InitializeComponent();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnZoom_Click(object sender, EventArgs e)
        {
            // Whitespace-only input is rejected here, and Zoom2Handles also returns early on it.
            if (txtBxhandles.Text.Trim() == "")
            {
                MessageBox.Show("No Handles Entered", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Zoom2Handles(txtBxhandles.Text, true);
                Close();
            }
        }

        private void Form_Zoom2Handles_Load(object sender, EventArgs e)
        {
        }

        /*
         * Navigates to the extent of the entity(ies)
         */

        #region Zoom to Handles

        /// <summary>
        /// Zoom to entities of the given handles (Single or Multiple). 
        /// </summary>
        /// <param name="handles">Handles of the entities to zoom, separated by |.</param>
        /// <param name="drawExtentBoundary">true (Draw a rectangle around the map which also includes all selected entities).</param>
        public static void Zoom2Handles(string handles, bool drawExtentBoundary)
        {
            handles = handles.Trim();
            if (handles.Length == 0) return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor Ed = doc.Editor;
            Database Db = doc.Database;

            // One transaction covers every lookup and is passed to the one-by-one path, so all
            // entities opened there share it.
            Transaction tr = Db.TransactionManager.StartTransaction();
            using (tr)
            {
                // The start values act as markers: any real extents replace them, so min_x still
                // equal to 1e20 afterwards means no entity contributed.
                double min_x = 1e20;
                double min_y = 1e20;
                double max_x = -1e20;
                double max_y = -1e20;
                string[] ArrayHandle;
                // A comma anywhere sends the whole string to the step-through mode, which splits
                // only on commas.
                if(handles.Contains(",") == true)
                {
                    Zoom2HandlesOnebyOne(tr, Db, Ed, handles);
                }
                else
                {
                    ArrayHandle = handles.Split("|" .ToCharArray());                
                foreach (string FR in ArrayHandle)
                {
                    
                    try
                    {
                        // Each entry is parsed as base 16; for example "2F" becomes handle 47.
                        // Text that is not hexadecimal throws and is handled by the catch below.
                        Handle hn = new Handle(Convert.ToInt64(FR.Trim(), 16));
                        ObjectId outputId = Db.GetObjectId(false, hn, 0);
                        
                        DBObject obj = tr.GetObject(outputId, OpenMode.ForRead);

                        if (obj is Entity)
                        {
                                Entity ent = (Entity)obj;

                                // Extents are merged into one box; for example, boxes (0,0)-(10,5)
                                // and (20,-3)-(25,4) give (0,-3)-(25,5).
                                Extents3d ExtentLayout = ent.GeometricExtents;

                                if (ExtentLayout.MinPoint.X < min_x) min_x = ExtentLayout.MinPoint.X;

                                // Min Y
                                if (ExtentLayout.MinPoint.Y < min_y) min_y = ExtentLayout.MinPoint.Y;

                                // Max X
                                if (ExtentLayout.MaxPoint.X > max_x) max_x = ExtentLayout.MaxPoint.X;

                                // Max Y
                                if (ExtentLayout.MaxPoint.Y > max_y) max_y = ExtentLayout.MaxPoint.Y;

                                ent.Highlight();
                        }
                        else
                        {
                            // Objects that are not entities are reported in a dialog, and the loop
                            // continues with the next handle.
                            MessageBox.Show("No Entity Is Found With Handle: " + FR, "VALVANIX Toolbar");                              
                        }
                    }
                        catch
                    {
                        // Parse and lookup failures are written to the command line, and the loop
                        // moves on to the next handle.
                        Ed.WriteMessage("No entity is found with handle [" + FR + "]");
                    }
                }

                // The view is changed only when at least one entity contributed extents.
                if (min_x != 1e20)
                {
                    Point3d point_1 = new Point3d(min_x, min_y, 0);
                    Point3d point_2 = new Point3d(max_x, max_y, 0);

                    commandFunctions.ZoomWin(Ed, point_1, point_2);

                    // DrawVector draws temporary graphics, highlighted by the final true, which
                    // are not saved in the drawing and disappear on a redraw.
                    if (drawExtentBoundary)
                    {
                        Point3d point_3 = new Point3d(point_2.X, point_1.Y, 0);
                        Point3d point_4 = new Point3d(point_1.X, point_2.Y, 0);

                        Autodesk.AutoCAD.Colors.Color Clr = doc.Database.Cecolor;

                        Ed.DrawVector(point_1, point_3, (int)Clr.ColorIndex, true);
                        Ed.DrawVector(point_3, point_2, (int)Clr.ColorIndex, true);
                        Ed.DrawVector(point_2, point_4, (int)Clr.ColorIndex, true);
                        Ed.DrawVector(point_4, point_1, (int)Clr.ColorIndex, true);
                    }
                }
                }
                // Nothing is modified, so the commit only ends the transaction, including the
                // objects the one-by-one path opened.
                tr.Commit();
            }
        }

        /// <summary>
        /// Steps through comma-separated handles, zooming to each one and prompting for Next, the
        /// default, or Previous before moving on.
        /// </summary>
        public static void Zoom2HandlesOnebyOne(Autodesk.AutoCAD.DatabaseServices.Transaction tr, Database db, Editor ed, string handleStr)
        {
            
            string[] AryHandle = handleStr.Split(",".ToCharArray());
            PromptKeywordOptions pyKeyOpt =
                new PromptKeywordOptions("");
            pyKeyOpt.Message = "\nEnter an option";
            pyKeyOpt.Keywords.Add("Next");
            pyKeyOpt.Keywords.Add("Previous");
            pyKeyOpt.Keywords.Default = "Next";
            // AllowNone lets a bare Enter return status None; like Esc or any other non-OK status,
            // it advances to the next handle.
            pyKeyOpt.AllowNone = true;

            for (int j = 0; j < AryHandle.Length; j++)
            {
                ed.WriteMessage("\n Current Handle : " + AryHandle[j].ToString());
                try
                {
                    // A handle that cannot be parsed or found, or that belongs to a non-entity
                    // (which fails the cast), throws and is shown in a dialog, and the loop
                    // continues.
                    Entity ent = GetEntityFrHandle(db, tr, AryHandle[j]);
                    if (ent != null)
                    {
                        Zoom2Entity(ent, ed);
                        PromptResult pyKeyRes = ed.GetKeywords(pyKeyOpt);
                        if(pyKeyRes.Status == PromptStatus.OK)
                        {
                        if (pyKeyRes.StringResult == "Previous")
                        {
                            if (j > 0)
                            {
                                // Subtracting 2 offsets the loop's j++, so the next pass shows the
                                // previous handle; for example, j = 3 becomes 1 and then 2.
                                j = j - 2;
                            }
                            else
                                MessageBox.Show("No Previous Entity Exists", "VALVANIX Toolbar");
                        }
     
                        }
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.Message, "VALVANIX Toolbar");
                }
            
            }
        }
        #region Object Specific Functions
        /// <summary> Get Entity From Handle </summary>
        public static Entity GetEntityFrHandle(Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.Transaction tr, string handle)
        {
            // Parses the handle as hexadecimal, opens the object for read in the caller's
            // transaction and casts it; an object that is not an entity throws
            // InvalidCastException.
            Entity rEnt = null;
            Handle hn = new Handle(Convert.ToInt64(handle.Trim(), 16));
            ObjectId outputId = db.GetObjectId(false, hn, 0);
            DBObject obj = tr.GetObject(outputId, OpenMode.ForRead);
            rEnt = (Entity)obj;
            return rEnt;
        }
        /// <summary>
        /// Centres the current view on the entity's extents and sizes it to their width and height;
        /// for example, extents (0,0)-(10,4) give centre (5,2), width 10 and height 4.
        /// </summary>
        public static void Zoom2Entity(Entity Ent, Editor ED)
        {
            // Identify the Current Extents
            Extents3d ExtentLayout = Ent.GeometricExtents;

            // Set Zoom Point            
            ViewTableRecord vDest = ED.GetCurrentView();

            vDest.CenterPoint = new Point2d((ExtentLayout.MinPoint.X + ExtentLayout.MaxPoint.X) / 2,
            (ExtentLayout.MinPoint.Y + ExtentLayout.MaxPoint.Y) / 2);
            vDest.Height = Math.Abs(ExtentLayout.MaxPoint.Y - ExtentLayout.MinPoint.Y);
            vDest.Width = Math.Abs(ExtentLayout.MaxPoint.X - ExtentLayout.MinPoint.X);

            // Proceed to Change the View
            ED.SetCurrentView(vDest);

            // Free the resources used
            vDest.Dispose();
        }
        #endregion

        #endregion
        #region ExtensionsStuff
        /// <summary>
        /// Handles ENTER
        /// 
        /// Call Function !! 
        ///      Zoom2Handles( hand les,  true);
        /// </summary>
        private void txtBxhandles_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            // Enter in the text box repeats the Zoom button's check and action, then closes the
            // form.
            if (e.KeyCode == Keys.Enter)
            {
                if (txtBxhandles.Text.Trim() == "")
                {
                    MessageBox.Show("No Handles Entered", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Zoom2Handles(txtBxhandles.Text, true);
                    Close();
                }
            }

        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when Dispose is called explicitly, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnExit = new System.Windows.Forms.Button();
            this.txtBxhandles = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnZoom = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(100)))), ((int)(((byte)(107)))));
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExit.ForeColor = System.Drawing.Color.White;
            this.btnExit.Location = new System.Drawing.Point(11, 67);
            this.btnExit.Margin = new System.Windows.Forms.Padding(4);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(100, 30);
            this.btnExit.TabIndex = 2;
            this.btnExit.Text = "Cancel";
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // txtBxhandles
            // 
            this.txtBxhandles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtBxhandles.Location = new System.Drawing.Point(11, 38);
            this.txtBxhandles.Margin = new System.Windows.Forms.Padding(4);
            this.txtBxhandles.Name = "txtBxhandles";
            this.txtBxhandles.Size = new System.Drawing.Size(208, 25);
            this.txtBxhandles.TabIndex = 0;
            this.txtBxhandles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBxhandles_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 19);
            this.label1.TabIndex = 2;
            this.label1.Text = "Enter Handle";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnZoom);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnExit);
            this.groupBox1.Controls.Add(this.txtBxhandles);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(7, 5);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(231, 110);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // btnZoom
            // 
            this.btnZoom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(101)))), ((int)(((byte)(34)))));
            this.btnZoom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnZoom.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnZoom.ForeColor = System.Drawing.Color.White;
            this.btnZoom.Location = new System.Drawing.Point(119, 67);
            this.btnZoom.Margin = new System.Windows.Forms.Padding(4);
            this.btnZoom.Name = "btnZoom";
            this.btnZoom.Size = new System.Drawing.Size(100, 30);
            this.btnZoom.TabIndex = 1;
            this.btnZoom.Text = "Zoom";
            this.btnZoom.UseVisualStyleBackColor = false;
            this.btnZoom.Click += new System.EventHandler(this.btnZoom_Click);
            // 
            // Form_Zoom2Handles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(246, 126);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Zoom2Handles";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Text = "Navigate to Feature";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form_Zoom2Handles_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
