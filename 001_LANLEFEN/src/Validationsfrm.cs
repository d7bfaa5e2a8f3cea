/*
 * Shows a panel where the user ticks validation checks, reads a short description of the selected
 * check, and runs the ticked checks against the active drawing. Validate writes a text report
 * beside the drawing and calls one Validation_Functions routine for each ticked item, passing the
 * progress bar and the report writer. Each routine returns the same nested pair of message,
 * feature total, error count and warning count. A summary footer is then appended, and the file is
 * either passed to PdfWriter or deleted, depending on showreport and the summed errors. The
 * drawing is then quick-saved and regenerated.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using TextPDF;
using Exception = System.Exception;
using static LANLEFEN.Validation_Functions;

namespace LANLEFEN
{
    public partial class Validationsfrm : UserControl
    {
        /// <summary>
        /// When true, the finished report is always passed to PdfWriter with true as the last
        /// argument. When false, a run with zero summed errors deletes the report, and any other
        /// run passes false.
        /// </summary>
        public bool showreport = true;

        public Validationsfrm()
        {
            InitializeComponent();
        }
        private void Validationsfrm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills the description box from the text of the selected item, so these case labels must
        /// match the designer's item strings exactly. An unmatched text leaves the previous
        /// description in place. Any exception is shown in a message box instead of escaping the
        /// handler.
        /// </summary>
        private void ValidateChkbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                switch (ValidateChkbox.SelectedItem.ToString())
                {
                    case "Duplicate Features":
                        textHelp.Text = "Check if duplicate features exist (overlap on top of each other) with in feature class.";
                        break;
                    case "Zero Length Entities":
                        textHelp.Text = "Check if linear features having lessthan are equal to 0.01 length.";
                        break;
                    case "Invalid Features":
                        textHelp.Text = "Check if feature validate its configured validation rule.";
                        break;
                    case "Self-Intersections":
                        textHelp.Text = "Check if self-Intersection found with in feature";
                        break;
                    case "Attribute Validations":
                        textHelp.Text = "Check validate attributes";
                        break;
                    case "Overlap Junctions":
                        textHelp.Text = "Check overlaped junctions";
                        break;



                }

                // The button text doubles as the select-all state. In the Un Select All state, a
                // selection change with fewer selected indices than items resets it, so with six
                // items and one selected (1 < 6) the next click checks everything again.
                if (ValidateChkbox.SelectedIndices.Count < ValidateChkbox.Items.Count && btnSAll.Text == "Un Select All")
                {
                    btnSAll.Text = "Select All";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");

            }
        }
        /// <summary>
        /// Chooses between checking and unchecking every item by reading the button caption, then
        /// flips the caption so the next click does the opposite.
        /// </summary>
        private void btnSAll_Click(object sender, EventArgs e)
        {
            if (btnSAll.Text == "Select All")
            {
                for (int i = 0; i < ValidateChkbox.Items.Count; i++)
                {
                    ValidateChkbox.SetItemChecked(i, true);
                }
                btnSAll.Text = "Un Select All";
            }
            else
            {
                for (int i = 0; i < ValidateChkbox.Items.Count; i++)
                {
                    ValidateChkbox.SetItemChecked(i, false);
                }
                btnSAll.Text = "Select All";
            }
            // Cleared because a single item's description no longer matches a bulk change.
            textHelp.Text = string.Empty;
        }
        private void btnValidate_Click(object sender, EventArgs e)
        {
            try
            {
                // The bar is only shown and given a step of 1 here; its range and advancing are
                // left to the check routines that receive it.
                progressBar1.Visible = true;
                progressBar1.Step = 1;
                Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;


                    // Called before the checked items are read, so whatever it prepares is in
                    // place before any check runs.
                    Validation_Functions.UpdateVisuableChecks();
              

                CheckedListBox.CheckedItemCollection lstValidations = ValidateChkbox.CheckedItems;
                //Filling Report File Information
                string startime = DateTime.Now.ToString();
                // total_fcount sums errors across every check that runs, while total_tcount is
                // overwritten by each check and keeps only the last one's feature total.
                int total_fcount = 0;
                int total_tcount=0;
                // With nothing ticked no report is written, but the save and regen below still
                // run.
                if (lstValidations.Count > 0)
                {

                    string sreportname = "";
                    // A single check names the report after its item text; more than one uses
                    // All_Validations. For example, site.dwg with only Self-Intersections ticked
                    // gives the drawing folder plus site.dwg_Self-Intersections.txt, which becomes
                    // site_Self-Intersections.txt after the replace below.
                    if (lstValidations.Count == 1)
                    {
                        sreportname = lstValidations[0].ToString();
                    }

                    else
                        sreportname = "All_Validations";

                    string sreport = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGPREFIX").ToString()
                        + Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGNAME").ToString() + "_" + sreportname + ".txt";
                    // Replace removes every ".dwg" anywhere in the full path, folder names
                    // included, not only the extension.
                    sreport = sreport.Replace(".dwg", "");
                    // StreamWriter opened this way overwrites any earlier report with the same
                    // name.
                    using (StreamWriter sw = new StreamWriter(sreport))
                    {
                        sw.WriteLine("------------------------------------------------------------------------------------------");
                        sw.WriteLine(" ");
                        int err_count = 0;
                        int warnings_count = 0;
                        string allvalidations = "";

                        foreach (object lstitem in lstValidations)
                        {
                            // The lock is taken and released around each check separately, so the
                            // document stays locked only while that one routine runs.
                            using (DocumentLock docLock = mdiActiveDocument.LockDocument())
                            {
                                switch (lstitem.ToString())
                                {

                                    // Every case unpacks the same shape: Key is the message text,
                                    // Value.Key the feature total, Value.Value.Key the errors and
                                    // Value.Value.Value the warnings. Only errors are added to the
                                    // running total; the other values are replaced, so after
                                    // several checks they hold the last check's numbers.
                                    case "Zero Length Entities":

                                        GC.Collect();
                                        var zerolength = Validation_Functions.CheckZeroLength(progressBar1, sw);
                                        allvalidations = zerolength.Key;
                                        total_tcount = zerolength.Value.Key;
                                        err_count = zerolength.Value.Value.Key;
                                        warnings_count = zerolength.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;
                                    case "Invalid Features":

                                        GC.Collect();
                                        var invalid_Features = Validation_Functions.CheckInvalidFeatures(progressBar1, sw);
                                        allvalidations = invalid_Features.Key;
                                        total_tcount = invalid_Features.Value.Key;
                                        err_count = invalid_Features.Value.Value.Key;
                                        warnings_count = invalid_Features.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;

                                    case "Duplicate Features":
                                        GC.Collect();
                                        // This call is unqualified and resolves through the using
                                        // static import of Validation_Functions.
                                        var dupfeatures = duplicateFeatures(progressBar1, sw);
                                        allvalidations = dupfeatures.Key;
                                        total_tcount = dupfeatures.Value.Key;
                                        err_count = dupfeatures.Value.Value.Key;
                                        warnings_count = dupfeatures.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;
                                    case "Self-Intersections":
                                        GC.Collect();
                                        var SelfInt = CheckSelfInterSections(progressBar1, sw);
                                        allvalidations = SelfInt.Key;
                                        total_tcount = SelfInt.Value.Key;
                                        err_count = SelfInt.Value.Value.Key;
                                        warnings_count = SelfInt.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;
                                    case "Attribute Validations":
                                        GC.Collect();
                                        var atr = CheckAttributes(progressBar1, sw);
                                        allvalidations = atr.Key;
                                        total_tcount = atr.Value.Key;
                                        err_count = atr.Value.Value.Key;
                                        warnings_count = atr.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;
                                    case "Overlap Junctions":
                                        GC.Collect();
                                        var overlapedJunctions = Validation_Functions.CheckOverlapJunctions(progressBar1, sw);
                                        allvalidations = overlapedJunctions.Key;
                                        total_tcount = overlapedJunctions.Value.Key;
                                        err_count = overlapedJunctions.Value.Value.Key;
                                        warnings_count = overlapedJunctions.Value.Value.Value;
                                        total_fcount = total_fcount + err_count;
                                        break;
                                }
                            }

                        }

                        sw.WriteLine(" ");
                        sw.WriteLine("******************************************************************************************");
                        sw.WriteLine("Start Time            : " + startime);
                        sw.WriteLine("User Name             : " + Environment.UserName);
                        // Joins the checked names with " & " and then trims. For "Duplicate
                        // Features" and "Invalid Features" the string " & Duplicate Features &
                        // Invalid Features" loses its leading space and ampersand, leaving "
                        // Duplicate Features & Invalid Features".
                        string SelectedNames = "";
                        foreach (var l in ValidateChkbox.CheckedItems)
                        {
                            if (lstValidations.Count == 1)
                                SelectedNames = l.ToString();
                            else if (lstValidations.Count == 9)
                                SelectedNames = SelectedNames + " & " + l;
                            else
                                SelectedNames = SelectedNames + " & " + l;
                        }
                        SelectedNames = SelectedNames.TrimStart(' ');
                        SelectedNames = SelectedNames.TrimStart(' ');
                        SelectedNames = SelectedNames.TrimStart('&');
                        SelectedNames = SelectedNames.TrimEnd('&');
                        sw.WriteLine("Validation Execued     : " + SelectedNames);
                        // A single check reports its own counts and an error percentage. For
                        // example, 3 errors out of 40 features gives 3 / 40 * 100 = 7.5, written
                        // as "7.5%". Zero errors with zero features prints 0% directly. Several
                        // checks report only the summed error count.
                        if (lstValidations.Count == 1)
                        {
                            {
                                sw.WriteLine("Total Errors Found    : " + err_count.ToString());
                                sw.WriteLine("Total Warnings Found  : " + warnings_count.ToString());
                                sw.WriteLine("Total Features        : " + total_tcount.ToString());
                                if (err_count == 0 && total_tcount == 0)
                                    sw.WriteLine("Error Percent         : 0%");
                                else
                                    sw.WriteLine("Error Percent         : " + Math.Round((Convert.ToDouble(err_count) / Convert.ToDouble(total_tcount)) * 100, 2) + "%");
                            }
                        }
                        else
                        {
                            sw.WriteLine("Total Errors Found    : " + total_fcount.ToString());
                        }
                        sw.WriteLine("End Time              : " + DateTime.Now.ToString());
                        // Closing flushes the text to disk before PdfWriter reads the path; the
                        // enclosing using disposes the writer again, which StreamWriter allows.
                        sw.Close();
                        PdfWriter pdfWriter = new PdfWriter();
                        if (showreport)
                        {
                            pdfWriter.Write(sreport, "", true);

                        }
                        else
                        {
                            // The summed error count decides this, so a run with only warnings
                            // still counts as clean and its report is removed.
                            if (total_fcount == 0)
                            {
                                File.Delete(sreport);
                            }

                            else
                                pdfWriter.Write(sreport, "", false);
                        }

                    }

                }

                // Hidden only on the normal path; the catch below does not hide it.
                progressBar1.Visible = false;

                // The quick-save command is queued to the command line and runs after this handler
                // returns, with the trailing space acting as Enter, whereas Regen runs
                // immediately. Both happen even when no check was ticked.
                mdiActiveDocument.SendStringToExecute("_QSAVE ", false, false, false);
                mdiActiveDocument.Editor.Regen();

            }
            catch (Exception ex)
            {
                // The catch covers the whole handler, including report writing and PDF output, and
                // tags the message with a handler name so the source can be told apart.
                MessageBox.Show(ex.Message + " - btnStart_Click", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);


            }
        }
    }
}
