/*
 * Shows a two-column grid of field names and values so the user can fill in attributes for a newly
 * drawn AutoCAD entity or edit the ones stored in an existing entity's extension-dictionary
 * Xrecords. Static tables loaded once from the configuration workbook supply per-layer settings,
 * data types and domains, where each domain entry is "code@text". Load branches on _editMode: new
 * mode fills the grid from workbook defaults through LoadAttributes, and edit mode reads the
 * selected entity's Xrecords through LoadEditArrributes. Submit runs ValidateData, turns domain
 * texts back into codes with CodedVal, and writes "FieldName|Value" strings through
 * commandFunctions before ChangeEntColor styles the entity. The current layer (CLAYER) serves as
 * the table name in every handler, and _recordsubmitted, set just before Close, tells
 * FrmXrecord_FormClosed whether a new entity must be deleted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using WinF = System.Windows.Forms;
using Drg = System.Drawing;
using AcWinF = System.Windows.Forms;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using LANLEFEN;

namespace LANLEFEN
{
    public class FrmXrecord : Form
    {


        #region "FeatureClass"

        /// <summary>
        /// Key that OpenFeatureDatasetDictionary looks up in the drawing's named object dictionary,
        /// and creates there when the dictionary is opened for write.
        /// </summary>
        private static string FC_DictName = "ESRI_FEATURES";
        /// <summary>
        /// Key of the attribute dictionary inside a feature class dictionary. LoadEditArrributes
        /// skips an extension-dictionary entry carrying the same literal text, so that entry is
        /// never read as a field list.
        /// </summary>
        private static string FC_Attr = "ESRI_Attributes";
        /// <summary>
        /// Static, so its value is shared by every instance of the form. Cancel and close set it
        /// false when a new entity is deleted or an edit ends without submitting. Nothing in this
        /// class sets it back to true.
        /// </summary>
        public static bool ChkBlkRef = true;

        /// <summary>
        /// Evaluated once, when the type is first used, so it keeps the document that was active at
        /// that moment even after the user switches documents.
        /// </summary>
        public static Document doc = AcadApp.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// Read once at type initialization, so it does not follow later layer changes. ShowMarks
        /// uses it, while the instance handlers read CLAYER again on every call.
        /// </summary>
        public static string CurLay = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));
        /// <summary>
        /// Layer name to a list of layer settings. Entry [0] is compared with POLYLINE and POLYGON,
        /// [2] names the key field, and [3], [4], [6] and [7] are the '|' lists that ChangeEntColor
        /// uses. An exception while reading the workbook here surfaces as a type initialization
        /// failure the first time the class is touched.
        /// </summary>
        public static Dictionary<string, List<string>> DicLayInfo = commandFunctions.DicLayerInfo(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
        /// <summary>
        /// Raw domain table from the workbook. In this class it is used only as an input to
        /// DicDoms.
        /// </summary>
        public static Dictionary<string, List<string>> DicDominInfo = commandFunctions.DicDomins(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
        /// <summary>
        /// Layer to field to list. Entry [0] is the type (STRING, INTEGER, DOUBLE or DATE), [1] the
        /// maximum length for strings, [2] a domain marker that must be empty for placeholders and
        /// the date picker, and entries from [3] onward are per-stage mandatory flags that
        /// DicMandatFlds extracts.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<string>>> DicDataType = commandFunctions.DataTypeVal(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");

        /// <summary>
        /// Layer to field to list of "code@text" entries. Every consumer splits each entry on '@'
        /// and takes the code from the left and the display text from the right; for example,
        /// "1@Main" stores "1" and shows "Main".
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<string>>> DicDoms = commandFunctions.DicForDomians(DicDataType, DicDominInfo);

        /// <summary>
        /// Set once by the constructor. When false, the form fills attributes for the entity named
        /// by DicFieldInfo.entobjectid; when true, it edits commandFunctions.Selenty.
        /// </summary>
        bool _editMode = false;
        /// <summary>
        /// Filled on load in edit mode and read again by Submit, so the write goes to the entity
        /// whose Xrecords were shown.
        /// </summary>
        ObjectId SelObj = ObjectId.Null;

        // Xrecord dictionaries:
        // Layer, Xrecordinfo-[FieldName|FieldValue]
        Dictionary<string, List<string>> XrecList = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);



         /// <summary>
         /// Table name to default "FieldName|Value" items, reloaded from the workbook on every
         /// Load. Submit writes the Xrecord only when this map holds the current table.
         /// </summary>
         Dictionary<string,List<string>> DicFInfo=new Dictionary<string, List<string>>();

        #endregion

        /// <summary>
        /// Becomes true only after a successful submit, just before Close. FrmXrecord_FormClosed
        /// reads it to decide whether a new entity is deleted.
        /// </summary>
        bool _recordsubmitted = false;

        /// <summary>
        /// Set by the cancel and close handlers to match _recordsubmitted, so the code that opened
        /// the form can tell afterwards whether a record was written.
        /// </summary>
        public bool _CheckForReplaceBlk
        { get; set; }

        /// <summary>
        /// The mode has to be fixed here, before the Load event fires, because FrmXrecordLoad
        /// branches on it.
        /// </summary>
        public FrmXrecord(bool editMode)
        {
            _editMode = editMode;
            InitializeComponent();
        }



        /// <summary>
        /// At most one date picker overlays the grid at a time: each cell click removes and
        /// disposes the previous picker before it creates a new one.
        /// </summary>
        DateTimePicker _dtp = null;


        /// <summary>
        /// Runs once when the form is shown and fills the grid for either a new entity or the
        /// edited one. Nothing happens when no document is active.
        /// </summary>
        private void FrmXrecordLoad(object sender, EventArgs e)
        {
            DicFieldInfo dic = new DicFieldInfo();
            ObjectId selObjId = dic.entobjectid;
            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;

            if (mydoc != null)
            {
                // The current layer name is taken as the table name, so a new feature's fields are
                // the defaults listed for the layer it is drawn on.
                string Curtable = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));

                // The defaults are re-read from the workbook on every load, so edits to the
                // workbook appear without reloading the static tables.
                DicFInfo = DicFieldInfo.DicFieldValues(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");

                if (_editMode == false)
                {

                    // A case-insensitive empty map stands in when the layer has no domains. Every
                    // field then stays a plain text cell.
                    Dictionary<string, List<string>> DicDomains = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                    if (DicDoms.ContainsKey(Curtable))
                    {
                        DicDomains = DicDoms[Curtable];
                    }
                    // DicFInfo is passed in as LoadAttributes' XrecList parameter, so the rows
                    // come from the workbook's default list for this table.
                    LoadAttributes(Curtable, DicFInfo, DicDomains);
                }
                else
                {

                    // Edit mode depends on commandFunctions.Selenty having been set before the
                    // form was shown. Its id is kept in SelObj for Submit.
                    Entity en = commandFunctions.Selenty;
                    SelObj = en.ObjectId;
                    // Only layers that have a data-type table count as standard. Any other layer
                    // gets the message and the form closes.
                    if (DicDataType.ContainsKey(en.Layer)==true)
                    {

                        if (DicDoms.ContainsKey(en.Layer))
                        {
                            Dictionary<string, List<string>> DicDomain = DicDoms[en.Layer];
                            LoadEditArrributes(en.Layer, DicDomain, en);

                        }
                        else
                        {

                            // A layer with data types but no domains still loads, with an empty
                            // domain map, so every value shows as text.
                            Dictionary<string, List<string>> DicDomain = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                            LoadEditArrributes(en.Layer, DicDomain, en);

                        }
                    }
                    else
                    {
                        // Closing from inside Load still raises FrmXrecord_FormClosed. In edit
                        // mode that handler deletes nothing.
                        MessageBox.Show("Selected entity layer is not standard VALVANIX GIS layer.", "VALVANIX Toolbar");
                        this.Close();
                        if (mydoc.Editor != null)
                        {
                            try
                            {
                                // Any error from the regeneration is swallowed so it cannot escape
                                // the Load handler.
                                mydoc.Editor.Regen();
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }
                }


            }
        }

        /// <summary>
        /// Reads every Xrecord in the entity's extension dictionary into XrecList, keyed by
        /// dictionary entry name, with each TypedValue kept as a "FieldName|Value" string. Only the
        /// entry whose key equals the entity's layer fills the grid. An entity with no extension
        /// dictionary gets the workbook defaults through LoadAttributesForBlank instead. Domain
        /// fields become combo cells showing the text for the stored code, and the key, submission,
        /// drawing, revision and angle rows are locked.
        /// </summary>
        private void LoadEditArrributes(string TableName, Dictionary<string, List<string>> DicDominsInfo, Entity ent)
        {
            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;

            DGVEditAttributes.Rows.Clear();
            DGVEditAttributes.EditMode = DataGridViewEditMode.EditOnEnter;
            DGVEditAttributes.RowsDefaultCellStyle.BackColor = System.Drawing.Color.LightCyan;
            DGVEditAttributes.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Beige;

            DGVEditAttributes.Columns[0].DefaultCellStyle.WrapMode = DataGridViewTriState.True;

            // Cleared first so entries from an earlier load do not mix with this entity's data.
            XrecList.Clear();



            DBObject obj = ent;
            // The value is ObjectId.Null when the entity has no extension dictionary. That case
            // skips the read and takes the defaults path below.
            ObjectId extdictId = obj.ExtensionDictionary;

            if (extdictId != ObjectId.Null)
            {

                // The transaction only opens objects for read. It is committed after the scan.
                using (Transaction t = mydoc.TransactionManager.StartTransaction())
                {

                    using (DBDictionary dict =
                        t.GetObject(extdictId, OpenMode.ForRead) as DBDictionary)
                    {
                        DbDictionaryEnumerator enumerator = dict.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            DBDictionaryEntry DBentry = enumerator.Current;


                            // Every entry other than the skipped one is cast to Xrecord, so an
                            // entry of any other object type makes the cast throw.
                            if (DBentry.Key == "ESRI_Attributes")
                                continue;
                            Xrecord newXR = (Xrecord)t.GetObject(DBentry.Value, OpenMode.ForRead);

                            ResultBuffer rb = newXR.Data;

                            int ij = 0;

                            // An entry with no data hands the entries gathered so far to
                            // LoadAttributes. The rows it adds are cleared again after the scan.
                            if (rb == null)
                            {
                               LoadAttributes(TableName, XrecList, DicDominsInfo);
                            }
                            else
                            {




                                // Each value is converted to text and appended under the entry's
                                // key in stored order. For example, an entry "PIPES" holding
                                // "SUBTYPECD|1" and "DIAMETER|8" yields XrecList["PIPES"] =
                                // ["SUBTYPECD|1", "DIAMETER|8"].
                                foreach (TypedValue tv in rb)
                                {



                                    if (!XrecList.ContainsKey(DBentry.Key))
                                    {
                                        XrecList.Add(DBentry.Key, new List<string> { Convert.ToString(tv.Value) });
                                    }
                                    else
                                    {
                                        XrecList[DBentry.Key].Add(Convert.ToString(tv.Value));

                                    }




                                }

                            }


                        }
                        // Nothing was changed, so committing only ends the read transaction.
                        t.Commit();
                    }
                }
            }


            // Without an extension dictionary the defaults path runs for either geometry kind. A
            // layer missing from DicLayInfo falls through to the code below with nothing to show.
            if (extdictId == ObjectId.Null)
            {
                if (DicLayInfo.ContainsKey(ent.Layer))
                {

                    List<string> LayInfo = DicLayInfo[ent.Layer];
                    if ((LayInfo[0]).ToUpper() == "POLYLINE" || (LayInfo[0]).ToUpper() == "POLYGON")
                    {

                        LoadAttributesForBlank(ent.Layer, DicFInfo, DicDominsInfo);
                        return;

                    }
                    else 
                    {
                        LoadAttributesForBlank(ent.Layer, DicFInfo, DicDominsInfo);
                        return;

                    }

                }

            }

            // Removes any rows that LoadAttributes added during the scan, so only the layer's own
            // Xrecord is displayed.
            DGVEditAttributes.Rows.Clear();



            // XrecList compares keys without regard to case, so an entry named "pipes" matches the
            // layer "PIPES". Entries under any other key are read but not shown.
            if (XrecList.ContainsKey(ent.Layer))
            {

                 // Maps each stage name to the status text this table uses for it. It is used
                 // below to decide whether STATUSINDICATOR stays editable.
                 var statususer= DicFieldInfo.DicSatusValues(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx",TableName);
                List<string> XrecInfo = XrecList[ent.Layer];

                // These layer settings come from User_SyroRios.ExcelPath, not from the
                // workbook behind the static tables. Entry [2] names the layer's key field. lf
                // stays empty when the layer is not listed, which reads as no key field.
                Dictionary<string, List<string>> DicLayConfigInfo = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);

                List<string> lf = new List<string>();

                if (DicLayConfigInfo.ContainsKey(ent.Layer))
                {
                    lf = DicLayConfigInfo[ent.Layer];
                }
                // Each item must contain '|', or indexing the split's second part throws. Text
                // after a second '|' is dropped: "A|B|C" shows field "A" with value "B".
                foreach (string xrItem in XrecInfo)
                {


                    int n = DGVEditAttributes.Rows.Add();

                    DGVEditAttributes.Rows[n].Cells[0].Value = xrItem.Split('|')[0];
                    DGVEditAttributes.Rows[n].Cells[1].Value = xrItem.Split('|')[1];

                    var nodval = xrItem.Split('|')[1];
                    // Submit stores "-9999" for blank numeric fields, so the marker is shown again
                    // as an empty cell.
                    if (nodval == "-9999")
                    {
                        DGVEditAttributes.Rows[n].Cells[1].Value = "";
                    }
                   


                    string Fieldname = xrItem.Split('|')[0].Replace("|", "");

                    if (DicDominsInfo.ContainsKey(Fieldname))
                    {
                        var vals = DicDominsInfo[xrItem.Split('|')[0]];


                        // The combo cell replaces the text cell in column 1. Its items are the
                        // domain display texts, not the codes.
                        DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                        // With "1@Main" and "2@Service", a stored "2" shows "Service". If two
                        // entries share a code, the last one wins.
                        int matchIndex = -1;
                        for (int i = 0; i < vals.Count; i++)
                        {
                            // Splitting with a count of 2 keeps a text that contains '@' whole:
                            // "3@A@B" gives code "3" and text "A@B".
                            cell.Items.Add((vals[i].Split(new string[] { "@" },2,StringSplitOptions.None))[1]);

                            if (vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[0] == xrItem.Split('|')[1])
                            {
                                matchIndex = i;
                            }
                        }

                        // After this assignment the combo cell is what the value lines below set,
                        // so its value must be one of its items or an added one.
                        DGVEditAttributes[1, n] = cell;


                        // Only a real stored code is turned into a text; blank and "-9999" show an
                        // empty choice. A code missing from the domain, such as "7", is listed and
                        // shown as stored, so a submit keeps it.
                        if (xrItem.Split('|')[1] != string.Empty && xrItem.Split('|')[1] != "-9999")
                        {
                            if (matchIndex < 0)
                                cell.Items.Add(xrItem.Split('|')[1]);
                            DGVEditAttributes[1, n].Value = matchIndex < 0 ? xrItem.Split('|')[1] : vals[matchIndex].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1];
                        }
                        else {
                            DGVEditAttributes[1, n].Value = "";
                        }
                        


                        // Entry [2] of the layer settings names the key field. When it is empty,
                        // SUBTYPECD is the field that gets locked.
                        if (string.IsNullOrEmpty(lf.ElementAtOrDefault(2)))
                        {
                            if (Fieldname.ToUpper() == "SUBTYPECD")
                            {
                                DGVEditAttributes.Rows[n].ReadOnly = true;
                            }                               
                            
                        }
                        else
                        {
                            if (Fieldname.ToUpper() == lf[2].ToUpper())
                            {
                                DGVEditAttributes.Rows[n].ReadOnly = true;
                            }
                        }


                        // This lock, like the key-field and status locks above, applies only when
                        // the field has a domain, because it sits inside the domain branch.
                        if (Fieldname.ToUpper() == "SUBMISSIONTYPE")
                        {

                            DGVEditAttributes.Rows[n].ReadOnly = true;
                        }

                        // STATUSINDICATOR is locked when the current stage,
                        // User_SyroRios.SelectLfStatus, maps to a non-empty status for this
                        // table.
                        if (Fieldname.ToUpper() == "STATUSINDICATOR")
                        {

                            if (statususer.Count > 0)
                            {
                                if (statususer.ContainsKey(User_SyroRios.SelectLfStatus))
                                {
                                    var SelStatus = statususer[User_SyroRios.SelectLfStatus];
                                    if (!string.IsNullOrEmpty(SelStatus))
                                    {
                                        DGVEditAttributes.Rows[n].ReadOnly = true;
                                    }
                                }
                            }
                           
                        }

                    }

                    // These three locks apply whether or not the field has a domain, so stored
                    // drawing number, revision number and angle can be seen but not changed here.
                    if (Fieldname.ToUpper() == "DRAWINGNUMBER")
                    {
                        DGVEditAttributes.Rows[n].ReadOnly = true;
                    }

                    if (Fieldname.ToUpper() == "REVISIONNUMBER")
                    {
                        DGVEditAttributes.Rows[n].ReadOnly = true;
                    }

                    if (Fieldname.ToUpper() == "ANGLE")
                    {

                        DGVEditAttributes.Rows[n].ReadOnly = true;
                    }
                    
                }

            }

            // Later handlers read CLAYER as the table name, so the entity's layer is passed to
            // SetLayerCurrent to make validation and submit work on the edited entity's table.
            commandFunctions.SetLayerCurrent(ent.Layer);
        }
        /// <summary>
        /// Fills the grid for a new entity. The XrecList parameter hides the field of the same name
        /// and holds "FieldName|DefaultValue" entries keyed by table name. Several rows are preset
        /// from User_SyroRios and locked.
        /// </summary>
        public void LoadAttributes(string TableName, Dictionary<string, List<string>> XrecList, Dictionary<string, List<string>> DicDominsInfo)
        {
            // Any exception is shown in an error box and loading stops, which can leave the grid
            // partly filled.
            try
            {
                Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;

                DGVEditAttributes.Rows.Clear();
                DGVEditAttributes.EditMode = DataGridViewEditMode.EditOnEnter;
                DGVEditAttributes.RowsDefaultCellStyle.BackColor = System.Drawing.Color.LightCyan;
                DGVEditAttributes.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Beige;

                DGVEditAttributes.Columns[0].DefaultCellStyle.WrapMode = DataGridViewTriState.True;


                // A table with no default list leaves the grid empty.
                if (XrecList.ContainsKey(TableName))
                {
                    DicFieldInfo anObj = new DicFieldInfo();
                    ObjectId objid = anObj.entobjectid;


                    Dictionary<string, List<string>> DicLayConfigInfo = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);

                    List<string> lf = new List<string>();

                    if (DicLayConfigInfo.ContainsKey(TableName))
                    {
                        lf = DicLayConfigInfo[TableName];
                    }

                    // Stage-to-status map for this table, used below to preset and lock
                    // STATUSINDICATOR.
                    var statususer= DicFieldInfo.DicSatusValues(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx",TableName);
                    List<string> XrecInfo = XrecList[TableName];
                    



                    foreach (string xrItem in XrecInfo)
                    {


                        int n = DGVEditAttributes.Rows.Add();

                        DGVEditAttributes.Rows[n].Cells[0].Value = xrItem.Split('|')[0];
                        // The workbook default is shown first. Domain and special-field branches
                        // below replace it.
                        DGVEditAttributes.Rows[n].Cells[1].Value = xrItem.Split('|')[1];


                        string Fieldname = xrItem.Split('|')[0].Replace("|", "");

                        if (DicDominsInfo.ContainsKey(Fieldname))
                        {
                            var vals = DicDominsInfo[xrItem.Split('|')[0]];


                            // The new combo cell starts with no value, so a domain field shows
                            // empty unless a branch below sets one of its texts.
                            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                            for (int i = 0; i < vals.Count; i++)
                            {

                                cell.Items.Add(vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1]);
                            }

                            DGVEditAttributes[1, n] = cell;

                            // With no key field configured, SUBTYPECD is preset from
                            // User_SyroRios.NodeInfo by matching domain texts exactly. For
                            // example, NodeInfo "Main" with entry "1@Main" shows "Main" and locks
                            // the row; with no match the row stays empty and editable.
                            if (string.IsNullOrEmpty(lf.ElementAtOrDefault(2)))
                            {
                                if (Fieldname.ToUpper() == "SUBTYPECD")
                                {
                                    var defval = User_SyroRios.NodeInfo;

                                    for (int i = 0; i < vals.Count; i++)
                                    {
                                        if (vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1] == defval)
                                        {
                                            DGVEditAttributes[1, n].Value = vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1];
                                            DGVEditAttributes.Rows[n].ReadOnly = true;
                                        }

                                    }

                                }

                            }
                            else
                            {
                                // With a key field configured, SUBTYPECD only gets the first
                                // domain entry's text and stays editable. The key field itself is
                                // matched against NodeInfo and locked on a match.
                                if (Fieldname.ToUpper() == "SUBTYPECD")
                                {
                                    DGVEditAttributes[1, n].Value = DicDominsInfo[Fieldname].FirstOrDefault().Split(new string[] { "@" }, 2, StringSplitOptions.None)[1];

                                }

                                if (Fieldname.ToUpper() == lf[2].ToUpper())
                                {
                                    var defval = User_SyroRios.NodeInfo;

                                    for (int i = 0; i < vals.Count; i++)
                                    {
                                        if (vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1] == defval)
                                        {
                                            DGVEditAttributes[1, n].Value = vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1];
                                            DGVEditAttributes.Rows[n].ReadOnly = true;
                                        }
                                    }
                                }
                            }
                        }

                        // Set from the current stage whether or not the field has a domain, and
                        // locked, so the stage in ValidateData comes from
                        // User_SyroRios.SelectLfStatus.
                        if (Fieldname.ToUpper() == "SUBMISSIONTYPE")
                        {
                            DGVEditAttributes[1, n].Value = User_SyroRios.SelectLfStatus;
                            DGVEditAttributes.Rows[n].ReadOnly = true;
                        }

                        // The status is preset and locked only when the table maps the current
                        // stage to a non-empty status. Otherwise the default stays and the row
                        // remains editable.
                        if (Fieldname.ToUpper() == "STATUSINDICATOR")
                        {
                            if (statususer.Count>0)
                            {


                                if (statususer.ContainsKey(User_SyroRios.SelectLfStatus))
                                {
                                    var SelStatus = statususer[User_SyroRios.SelectLfStatus];
                                    if (!string.IsNullOrEmpty(SelStatus))
                                    {
                                        DGVEditAttributes[1, n].Value = SelStatus;
                                       
                                        DGVEditAttributes.Rows[n].ReadOnly = true;
                                    }
                                }

                            }

                        }

                        // Drawing and revision numbers come from the shared selections and are
                        // locked, so they cannot differ from the current drawing's values.
                        if (Fieldname.ToUpper() == "DRAWINGNUMBER")
                        {
                            DGVEditAttributes[1, n].Value = User_SyroRios.SelectDwgNum;
                            DGVEditAttributes.Rows[n].ReadOnly = true;
                        }

                        if (Fieldname.ToUpper() == "REVISIONNUMBER")
                        {
                            DGVEditAttributes[1, n].Value = User_SyroRios.SelectRevnum;
                            DGVEditAttributes.Rows[n].ReadOnly = true;
                        }

                        if (Fieldname.ToUpper() == "ANGLE")
                        {

                            // BlockAng is in radians and is shown in degrees rounded to 4 places.
                            // For example, 0.5 rad × 57.29578… = 28.64789 shows as 28.6479, and
                            // π/2 shows as 90.
                            double bang = User_SyroRios.BlockAng;

                            DGVEditAttributes[1, n].Value = Math.Round(bang * (180 / Math.PI), 4);
                            DGVEditAttributes.Rows[n].ReadOnly = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the grid from workbook defaults for an existing entity that has no extension
        /// dictionary. Unlike LoadAttributes, SUBTYPECD is always matched against NodeInfo without
        /// checking for a key field, SUBMISSIONTYPE is preset only when it has a domain, and ANGLE,
        /// DRAWINGNUMBER and REVISIONNUMBER are filled but left editable. It ends by calling
        /// SetLayerCurrent with the table so later handlers see this layer in CLAYER.
        /// </summary>
        public void LoadAttributesForBlank(string TableName, Dictionary<string, List<string>> XrecList, Dictionary<string, List<string>> DicDominsInfo)
        {
            try
            {
                Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;

                DGVEditAttributes.Rows.Clear();
                DGVEditAttributes.EditMode = DataGridViewEditMode.EditOnEnter;
                DGVEditAttributes.RowsDefaultCellStyle.BackColor = System.Drawing.Color.LightCyan;
                DGVEditAttributes.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Beige;

                DGVEditAttributes.Columns[0].DefaultCellStyle.WrapMode = DataGridViewTriState.True;


                // A table missing from the default list leaves the grid empty, but the layer is
                // still passed to SetLayerCurrent.
                if (XrecList.ContainsKey(TableName))
                {

                    List<string> XrecInfo = XrecList[TableName];

                    foreach (string xrItem in XrecInfo)
                    {


                        int n = DGVEditAttributes.Rows.Add();

                        DGVEditAttributes.Rows[n].Cells[0].Value = xrItem.Split('|')[0];
                        DGVEditAttributes.Rows[n].Cells[1].Value = xrItem.Split('|')[1];


                        string Fieldname = xrItem.Split('|')[0].Replace("|", "");

                        if (DicDominsInfo.ContainsKey(Fieldname))
                        {
                            var vals = DicDominsInfo[xrItem.Split('|')[0]];


                            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                            for (int i = 0; i < vals.Count; i++)
                            {

                                // This split has no count, so a text containing '@' is cut at its
                                // second '@': "3@A@B" lists "A" here, whereas the value matching
                                // below compares "A@B".
                                cell.Items.Add(vals[i].Split('@')[1]);
                            }

                            DGVEditAttributes[1, n] = cell;

                            // The row is locked only when NodeInfo equals one of the domain texts
                            // exactly, and the last matching entry sets the value.
                            if (Fieldname.ToUpper() == "SUBTYPECD")
                            {
                                var defval = User_SyroRios.NodeInfo;

                                for (int i = 0; i < vals.Count; i++)
                                {
                                    if (vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1] == defval)
                                    {
                                        DGVEditAttributes[1, n].Value = vals[i].Split(new string[] { "@" }, 2, StringSplitOptions.None)[1];
                                        DGVEditAttributes.Rows[n].ReadOnly = true;
                                    }
                                }

                            }

                            // Because this test sits inside the domain branch, a SUBMISSIONTYPE
                            // field without a domain keeps its workbook default.
                            if (Fieldname.ToUpper() == "SUBMISSIONTYPE")
                            {
                                DGVEditAttributes[1, n].Value = User_SyroRios.SelectLfStatus;
                                DGVEditAttributes.Rows[n].ReadOnly = true;
                            }
                        }

                        // Rounded to whole degrees with .NET's default midpoint-to-even rule: 0.5
                        // rad gives 28.6479, which shows as 29, and 28.5 would show as 28.
                        if (Fieldname.ToUpper() == "ANGLE")
                        {
                            double bang = User_SyroRios.BlockAng;
                            DGVEditAttributes[1, n].Value = Math.Round(bang * (180 / Math.PI), 0);

                        }

                        if (Fieldname.ToUpper() == "DRAWINGNUMBER")
                        {
                            DGVEditAttributes[1, n].Value = User_SyroRios.SelectDwgNum;

                        }

                        if (Fieldname.ToUpper() == "REVISIONNUMBER")
                        {
                            DGVEditAttributes[1, n].Value = User_SyroRios.SelectRevnum;

                        }
                    }
                }

                // Called only after the rows are built. If building throws, the catch skips it and
                // CLAYER keeps its previous layer.
                commandFunctions.SetLayerCurrent(TableName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        public static List<string> IsDomins(string FieldName, string ExcelPath)
        {


            List<string> DicvagVals = new List<string>();

            try
            {



            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }

            return DicvagVals;

        }



        /// <summary>
        /// In new mode the entity made for the form is deleted, unless User_SyroRios.selectObj
        /// is valid and differs from it. In that case only the picked entity's layer and colour are
        /// restored.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;

            if (_editMode == false)
            {
                // A fresh DicFieldInfo exposes through entobjectid the entity created for this
                // form.
                DicFieldInfo anObj = new DicFieldInfo();
                ObjectId objid = anObj.entobjectid;
                // When a different valid entity was picked, the created entity is left in place
                // and only the picked one is restored.
                if (objid != User_SyroRios.selectObj && User_SyroRios.selectObj.IsValid)
                {

                    Entity Blkent = commandFunctions.ObjectIdToDbObject(mydoc, objid) as Entity;


                    if (User_SyroRios.SelectEnt != null)
                    {
                        // The restore uses the layer and colour index saved earlier in
                        // User_SyroRios. The close handler instead uses the entity's current layer
                        // and colour.
                        commandFunctions.ChangeEntityLayerColor(mydoc, User_SyroRios.SelectEnt.ObjectId, User_SyroRios.SelectEntLay, User_SyroRios.SelectEntint);
                    }

                    // Close raises FrmXrecord_FormClosed. With _recordsubmitted false, that
                    // handler evaluates the same condition again.
                    this.Close();
                    return;

                }

                // The created entity is removed, and ChkBlkRef is lowered so shared code can see
                // that no entity remains.
                commandFunctions.DelEnt(objid, mydoc);

                ChkBlkRef = false;
            }
            // An edit cancelled before any submit also lowers the shared flag.
            if (_editMode == true && _recordsubmitted == false)
            {
                ChkBlkRef = false;
            }
          

            this.Close();
            // Mirrors _recordsubmitted into the public property after closing, so the opener can
            // read the outcome.
            if (_recordsubmitted == true)
                _CheckForReplaceBlk = true;
            else
                _CheckForReplaceBlk = false;


        }

        /// <summary>
        /// Runs on every close, including those started by Cancel and Submit. A new entity is
        /// deleted unless _recordsubmitted is true or a different valid
        /// User_SyroRios.selectObj exists; in the latter case that entity's layer and colour
        /// are restored.
        /// </summary>
        private void FrmXrecord_FormClosed(object sender, FormClosedEventArgs e)
        {

            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;
            // Only an unsubmitted new entity is handled. Edit mode and a successful submit fall
            // straight through to the flag update.
            if (_editMode == false && _recordsubmitted == false)
            {
                DicFieldInfo anObj = new DicFieldInfo();
                ObjectId objid = anObj.entobjectid;
                if (objid != User_SyroRios.selectObj && User_SyroRios.selectObj.IsValid)
                {

                    Entity Blkent = commandFunctions.ObjectIdToDbObject(mydoc, objid) as Entity;


                    if (User_SyroRios.SelectEnt != null)
                    {
                        // The picked entity's current layer and colour index are passed back to
                        // it. The cancel handler uses the saved values instead.
                        commandFunctions.ChangeEntityLayerColor(mydoc, User_SyroRios.SelectEnt.ObjectId, User_SyroRios.SelectEnt.Layer, User_SyroRios.SelectEnt.ColorIndex);
                    }

                    this.Close();
                    return;

                }

                // Deletes the created entity, using the same id lookup as the cancel handler.
                commandFunctions.DelEnt(objid, mydoc);

                ChkBlkRef = false;
            }

            // Sets the public flag from _recordsubmitted, the same way the cancel handler does.
            this.Close();
            if (_recordsubmitted == true)
                _CheckForReplaceBlk = true;
            else
                _CheckForReplaceBlk = false;
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;
            // The table is the current layer. In edit mode LoadEditArrributes made the entity's
            // layer current, so this matches the edited entity.
            String Curtable = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));

            // When validation fails, the form stays open and the failing cells keep the ErrorText
            // that ValidateData set.
            bool boolval = ValidateData();

            if (boolval == false)
            {
                MessageBox.Show("Fill mandatory attributes and then submit", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            }
            else
            {

                DicFieldInfo anObj = new DicFieldInfo();
                ObjectId objid = anObj.entobjectid;
                
                // Unless _IsreplaceBlkcheck is set, a non-null User_SyroRios.selectObj is
                // used in place of the form's entobjectid.
                if (User_SyroRios.selectObj != ObjectId.Null && User_SyroRios._IsreplaceBlkcheck == false)
                {
                    objid = User_SyroRios.selectObj;         
                }


                // An empty layer name skips every write, yet the record is still marked submitted
                // and the form closes.
                if (Curtable != string.Empty)
                {
                    // Every database change below is made while holding the document lock, because
                    // it runs from a form event rather than from inside a command.
                    using (mydoc.LockDocument())
                    {
                     
                       // Same fallback as on load: a table without domains uses an empty map, so
                       // CodedVal returns empty and raw texts are stored.
                       Dictionary<string, List<string>> DicDomains = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                        if (DicDoms.ContainsKey(Curtable))
                        {
                            DicDomains = DicDoms[Curtable];
                        }
                        Dictionary<string, string> dics = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        List<string> DicDomainvals = new List<string>();
                        for (int i = 0; i < DGVEditAttributes.Rows.Count; i++)
                        {

                            string fildname = Convert.ToString(DGVEditAttributes.Rows[i].Cells[0].Value);
                            string fieldval = Convert.ToString(DGVEditAttributes.Rows[i].Cells[1].Value);
                            // A blank INTEGER or DOUBLE field is stored as "-9999", the marker
                            // LoadEditArrributes turns back into an empty cell. Blank STRING and
                            // DATE fields stay blank.
                            if (fieldval == "")
                            {
                                bool blstring =CheckIntOrDouble(Curtable, fildname, DicDataType);


                                if (blstring == true)
                                {
                                    fieldval = "-9999";

                                }
                            }


                            // The display text is mapped back to its code: "Main" with entry
                            // "1@Main" stores "SUBTYPECD|1". Text with no matching entry, such as
                            // "8" for DIAMETER, is stored as typed, and "-9999" is always stored
                            // raw.
                            string DomainValue = CodedVal(fildname, DicDomains, fieldval);
                            if (DomainValue != string.Empty && fieldval!="-9999")
                            {
                                DicDomainvals.Add(fildname + "|" + DomainValue);
                            }
                            else
                            {
                                DicDomainvals.Add(fildname + "|" + fieldval);

                            }

                            if (!dics.ContainsKey(fildname))
                                dics.Add(fildname, fieldval);

                        }
                        // Edit mode writes to SelObj, the entity shown on load. New mode writes to
                        // objid chosen above.
                        if (_editMode)
                        {
                            DBObject dBObject = commandFunctions.ObjectIdToDbObject(mydoc,SelObj);
                            if (dBObject != null)
                            {


                                ObjectId extdictId = dBObject.ExtensionDictionary;

                                Entity _Ent = (Entity)dBObject;

                                // The Xrecord list is passed to AddXRecord only when the workbook
                                // lists defaults for this table. SetOldXrecord and ChangeEntColor
                                // run in either case.
                                if (DicFInfo.ContainsKey(Curtable))
                                {
                                    commandFunctions.AddXRecord(_Ent, Curtable, DicDomainvals, true, DxfCode.Text);

                                }

                                commandFunctions.SetOldXrecord(_Ent, mydoc, Curtable, DicDataType);

                                this.ChangeEntColor(_Ent, Curtable);
                            }
                        }
                        else
                        {
                            DBObject dBObject = commandFunctions.ObjectIdToDbObject(mydoc,objid);
                            if (dBObject != null)
                            {


                                ObjectId extdictId = dBObject.ExtensionDictionary;

                                Entity _Ent = (Entity)dBObject;

                                if (DicFInfo.ContainsKey(Curtable))
                                {
                                    commandFunctions.AddXRecord(_Ent, Curtable, DicDomainvals, true, DxfCode.Text);

                                }

                                // Called after AddXRecord, so it sees the Xrecord just written for
                                // this table.
                                commandFunctions.SetOldXrecord(_Ent, mydoc, Curtable, DicDataType);

                                this.ChangeEntColor(_Ent, Curtable);
                            }
                        }
                    }

                }
                // Set before Close so FrmXrecord_FormClosed sees a submitted record and does not
                // delete the new entity.
                _recordsubmitted = true;
                this.Close();
            }

        }



        /// <summary>
        /// True only when the layer's data-type table gives the field a type of DOUBLE or INTEGER,
        /// compared without regard to case. An unknown layer or field gives false, and Submit then
        /// keeps a blank value blank.
        /// </summary>
        public static bool CheckIntOrDouble(string LayName, string fiedName, Dictionary<string, Dictionary<string, List<string>>> DicLayInfoForDtype)
        {

            bool blnchk = false;
            try
            {
                if (DicLayInfoForDtype.ContainsKey(LayName))
                {
                    var allFitements = DicLayInfoForDtype[LayName];

                    if (allFitements.ContainsKey(fiedName))
                    {
                        var lstVals = allFitements[fiedName].ToList();
                        // Entry [0] of the field's list is the data type. An empty list makes this
                        // index throw, which the catch shows, and false is returned.
                        if (lstVals[0].ToUpper() == "DOUBLE" || lstVals[0].ToUpper() == "INTEGER")

                            blnchk = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return blnchk;
        }




        /// <summary>
        /// Turns a domain display text back into its code. It returns an empty string when the
        /// field name is empty, the domain map is empty, the field has no domain or no text
        /// matches, and callers treat empty as "not a domain value".
        /// </summary>
        public static string CodedVal(string Fieldname, Dictionary<string, List<string>> DomainVals, string StrVal)
        {
            string StrCodedVal = string.Empty;


            try
            {
                // A blank field name or an empty domain map returns empty without scanning.
                if (Fieldname != string.Empty && DomainVals.Count > 0)
                {
                    if (DomainVals.ContainsKey(Fieldname))
                    {
                        var Allvals = DomainVals[Fieldname];
                        for (int j = 0; j < Allvals.Count; j++)
                        {

                            string[] dval = Allvals[j].Split(new string[] { "@" }, 2, StringSplitOptions.None);

                            // The comparison is case-sensitive and the loop does not stop, so with
                            // "1@Main" and "2@Main" the text "Main" yields "2", the last match.
                            if (dval[1] == StrVal)
                            {
                                StrCodedVal = dval[0];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return StrCodedVal;
        }



        /// <summary>
        /// Checks every grid row against the current layer's data types and returns false on the
        /// first kind of failure while still marking every failing cell with ErrorText. Filled
        /// values are checked for type and length, and blank values are checked against the
        /// mandatory flags for the stage chosen in SUBMISSIONTYPE. Any exception also yields false.
        /// </summary>
        private bool ValidateData()
        {
            string Curtable = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));

            bool boolReturnValue = true;

            try
            {

                // A layer without a data-type table only gets a message: boolReturnValue stays
                // true, so Submit goes on to write.
                if (DicDataType.ContainsKey(Curtable))
                {
                    // Field name to the flag columns taken from entry [3] onward of each field's
                    // data-type list.
                    Dictionary<string, List<string>> DicMandFields = DicMandatFlds(Curtable, DicDataType);

                    // The stage names whose positions are used below as indexes into each field's
                    // flag list, so both must share the same column order.
                    var SingHeaderVal = commandFunctions.ReadHeaderForLfCyclr();

                    string LfCycleVal = string.Empty;
                    // The first SUBMISSIONTYPE row supplies the stage. A grid without that row
                    // leaves the stage empty, which switches the mandatory checks off.
                    for (int i = 0; i < DGVEditAttributes.Rows.Count; i++)
                    {
                        string fildname = Convert.ToString(DGVEditAttributes.Rows[i].Cells[0].Value);
                        string fieldval = Convert.ToString(DGVEditAttributes.Rows[i].Cells[1].Value);

                        if (fildname.ToUpper() == "SUBMISSIONTYPE")
                        {
                            LfCycleVal = fieldval;
                            break;
                        }

                    }



                    Dictionary<string, List<string>> DicDomains = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
                    if (DicDoms.ContainsKey(Curtable))
                    {
                        DicDomains = DicDoms[Curtable];
                    }
                    Dictionary<string, List<string>> DicFields = new Dictionary<string, List<string>>();
                    if (DicDataType.ContainsKey(Curtable))
                    {
                        DicFields = DicDataType[Curtable];
                    }

                    // A table without a SUBMISSIONTYPE domain makes this lookup throw; the catch
                    // shows the message and returns false. Each entry is reduced to its
                    // upper-cased display text for the stage test below.
                    var DomVal = DicDomains["SUBMISSIONTYPE"].Select(x => x.Split(new string[] { "@" }, StringSplitOptions.None)[1].ToUpper()).ToList();

                    // Grid fields missing from the table's data types are collected and reported
                    // in a message, but they do not make validation fail.
                    List<string> incorrectfields = new List<string>();
                    for (int i = 0; i < DGVEditAttributes.Rows.Count; i++)
                    {
                        string fildname = Convert.ToString(DGVEditAttributes.Rows[i].Cells[0].Value);
                        string fieldval = Convert.ToString(DGVEditAttributes.Rows[i].Cells[1].Value);

                        if (DicFields.ContainsKey(fildname))
                        {
                            var datVals = DicFields[fildname];
                            // Entry [1] is parsed as the length only for STRING fields. A
                            // non-numeric entry throws, is caught, and makes validation return
                            // false.
                            string dataType = datVals[0];
                            int lenVal = 0;
                            if (dataType.ToUpper() == "STRING")
                            {
                                lenVal = Convert.ToInt32(datVals[1]);
                            }
                            string defVal = Convert.ToString(datVals[2]);
                            // Blank values skip the type and length checks entirely; only the
                            // mandatory check below can reject them.
                            if (fieldval != "" || fieldval != string.Empty)
                            {
                                if (dataType.ToUpper() == "INTEGER")
                                {
                                    // A domain text is first mapped to its code and the code is
                                    // parsed. Without a match the typed text is parsed. For
                                    // example, "Main" maps to "1" and passes, "12" typed into a
                                    // field without a domain passes, and "abc" fails.
                                    var domval = CodedVal(fildname, DicDomains, fieldval);

                                    if (domval != string.Empty || domval != "")
                                    {
                                        var inval = int.TryParse(domval, out _);
                                        if (!inval)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter integer value";
                                            boolReturnValue = false;
                                        }
                                    }
                                    else
                                    {
                                        var inval = int.TryParse(fieldval, out _);
                                        if (!inval)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter integer value";
                                            boolReturnValue = false;
                                        }

                                    }



                                }

                                // The same two-way check for decimals; double.TryParse follows the
                                // current culture's number format.
                                if (dataType.ToUpper() == "DOUBLE")
                                {

                                    var domval = CodedVal(fildname, DicDomains, fieldval);
                                    if (domval != string.Empty || domval != "")
                                    {
                                        var inval = double.TryParse(domval, out _);
                                        if (!inval)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter Decimal value";
                                            boolReturnValue = false;
                                        }

                                    }
                                    else
                                    {
                                        var inval = double.TryParse(fieldval, out _);
                                        if (!inval)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter Decimal value";
                                            boolReturnValue = false;
                                        }

                                    }



                                }
                                if (dataType.ToUpper() == "DATE")
                                {
                                    // A domain value's code is checked with DateTime.TryParse
                                    // under the current culture. Typed dates face only the pattern
                                    // check below.
                                    var domval = CodedVal(fildname, DicDomains, fieldval);

                                    if (domval != string.Empty || domval != "")
                                    {
                                        if (DateTime.TryParse(domval, out DateTime date) == false)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter Date value(MM/DD/YYYY)";
                                            boolReturnValue = false;

                                        }
                                    }
                                    else
                                    {
                                        // Typed dates are checked by pattern alone;
                                        // DateTime.TryParse is used only for domain codes. The
                                        // whole text must be MM/DD/YYYY with a year from 1900 to
                                        // 2099.
                                        string strRegex = @"^((0[1-9]|1[0-2])\/((0|1)[0-9]|2[0-9]|3[0-1])\/((19|20)\d\d))$";

                                        // The pattern checks digits only: a day of 30 passes for
                                        // any month, while a single-digit month or day fails
                                        // because both need two digits.
                                        bool mtchval = Regex.IsMatch(fieldval, strRegex);

                                        if (mtchval == false)
                                        {

                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Enter Date value(MM/DD/YYYY)";
                                            boolReturnValue = false;

                                        }


                                    }



                                }
                                // The length limit applies to the code for domain fields and to
                                // the typed text otherwise. With a limit of 10, an 11-character
                                // value fails.
                                if (dataType.ToUpper() == "STRING")
                                {

                                    var domval = CodedVal(fildname, DicDomains, fieldval);
                                    if (domval != string.Empty || domval != "")
                                    {
                                        if (lenVal < domval.Length)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Field Value Length is exceed";
                                            boolReturnValue = false;
                                        }

                                    }
                                    else
                                    {
                                        if (lenVal < fieldval.Length)
                                        {
                                            DGVEditAttributes.Rows[i].Cells[1].ErrorText = "    Field Value Length is exceed";
                                            boolReturnValue = false;
                                        }

                                    }
                                }
                            }

                            // Mandatory flags apply only when the chosen stage, upper-cased, is
                            // one of the SUBMISSIONTYPE domain texts. An empty or unlisted stage
                            // skips this check.
                            if (DomVal.Contains(LfCycleVal.ToUpper()))
                            {

                                if (DicMandFields.ContainsKey(fildname))
                                {
                                    var compval = DicMandFields[fildname];

                                    // The stage's position among the header names picks the flag.
                                    // For example, headers [STAGEA, STAGEB] with flags ["N", "Y"]
                                    // and stage "stageb" give index 1, so "Y" makes a blank value
                                    // fail.
                                    var val = SingHeaderVal.FindIndex(t => t.Equals(LfCycleVal.ToUpper(), StringComparison.OrdinalIgnoreCase));

                                    if (val > -1)
                                    {
                                        // Flags of "Y" or "YES", in any case, make the field
                                        // mandatory. A field with fewer flags than headers makes
                                        // this index throw, which the catch turns into false.
                                        if (compval[val].ToUpper() == "Y" || compval[val].ToUpper() == "YES")
                                        {

                                            if (fieldval == "" || fieldval == string.Empty)
                                            {
                                                DGVEditAttributes.Rows[i].Cells[1].ErrorText = "   Field Should not blank";
                                                boolReturnValue = false;
                                            }


                                        }
                                    }
                                }


                            }


                        }
                        else
                        {

                            incorrectfields.Add(fildname);

                        }

                    }



                    // One message lists every unknown field, worded differently for one or for
                    // several fields.
                    if (incorrectfields.Count > 0)
                    {
                        if (incorrectfields.Count > 1)
                        {

                            MessageBox.Show(incorrectfields.Count + " invalid attributes found-Attribute don't exist in VALVANIX layers, the attributes are:\n" + string.Join(", ", incorrectfields), "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        }
                        else
                        {
                            MessageBox.Show("Invalid attribute '" + incorrectfields[0] + "' found-Attribute doesn't exist in VALVANIX layers", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                    }

                }
                else
                {
                    // This branch shows the message without changing the result, so true is still
                    // returned.
                    MessageBox.Show("Invalid layer found (Layer doesn't exist in VALVANIX standard layers)", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                }
            }
            catch (Exception ex)
            {
                // Any exception, including missing domains or bad configuration entries, is shown
                // and counts as a validation failure.
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                boolReturnValue = false;
            }

            return boolReturnValue;
        }


        /// <summary>
        /// Returns, for each field of the layer, its data-type entries from index 3 onward. For
        /// example, ["STRING", "50", "", "Y", "N"] yields ["Y", "N"]. A field with three or fewer
        /// entries gets an empty list, and an unknown layer gives an empty map.
        /// </summary>
        public static Dictionary<string, List<string>> DicMandatFlds(string layName, Dictionary<string, Dictionary<string, List<string>>> DicDataTypVals)
        {
            Dictionary<string, List<string>> Final_dictionary = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {

                if (DicDataTypVals.ContainsKey(layName))
                {
                    Dictionary<string, List<string>> DataTypeVals = DicDataTypVals[layName];

                    foreach (string itm in DataTypeVals.Keys)
                    {
                        List<string> line_arr = new List<string>();
                        if (!Final_dictionary.ContainsKey(itm))
                        {
                            List<string> field_val = DataTypeVals[itm];
                            // Index 3 is the first flag column, because entries 0 to 2 hold the
                            // type, length and domain marker.
                            for (int val = 3; val < field_val.Count; val++)
                            {
                                line_arr.Add(field_val[val]);
                            }
                            Final_dictionary.Add(itm, line_arr);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return Final_dictionary;
        }

        /// <summary>
        /// Returns field name to data type (entry [0]) for one layer, case-insensitively. An
        /// unknown layer gives an empty map, and a field with an empty list throws inside the try,
        /// is shown, and stops the build.
        /// </summary>
        public static Dictionary<string, string> DicFlds(string layName, Dictionary<string, Dictionary<string, List<string>>> DicDataTypVals)
        {
            Dictionary<string, string> Final_dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            try
            {

                if (DicDataTypVals.ContainsKey(layName))
                {
                    Dictionary<string, List<string>> DataTypeVals = DicDataTypVals[layName];

                    foreach (string itm in DataTypeVals.Keys)
                    {

                        if (!Final_dictionary.ContainsKey(itm))
                        {
                            List<string> field_val = DataTypeVals[itm];
                            Final_dictionary.Add(itm, field_val[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return Final_dictionary;
        }


        /// <summary>
        /// Builds layer to a one-field map from a flat table: each value list [field, a, b] becomes
        /// { field: [a, b] }. For example, "L1" → ["DIAM", "DOUBLE", ""] gives L1 → { DIAM:
        /// ["DOUBLE", ""] }. A list shorter than three entries throws, is shown, and the map built
        /// so far is returned.
        /// </summary>
        private static Dictionary<string, Dictionary<string, List<string>>> DataTypeVal(Dictionary<string, List<string>> DicMap)
        {

            Dictionary<string, Dictionary<string, List<string>>> Final_dictionary = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.InvariantCultureIgnoreCase);

            try
            {
                if (DicMap.Count > 0)
                {
                    foreach (string itm in DicMap.Keys)
                    {

                        Dictionary<string, List<string>> _dictionary = new Dictionary<string, List<string>>();
                        List<string> valueslist = new List<string>();
                        List<string> field_val = DicMap[itm];
                        // Keys of the source map are already unique, so each layer gets exactly
                        // one inner entry.
                        if (!Final_dictionary.ContainsKey(itm))
                        {
                            valueslist.Add(field_val[1]);
                            valueslist.Add(field_val[2]);
                            if (!_dictionary.ContainsKey(field_val[0]))
                            {
                                _dictionary.Add(field_val[0], valueslist);
                            }
                            Final_dictionary.Add(itm, _dictionary);

                        }
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return Final_dictionary;

        }


        /// <summary>
        /// Clears the edited row's error, then re-runs the full validation so ErrorText is set
        /// again on every failing cell. Its message boxes for unknown fields or layers can
        /// therefore appear after each edit.
        /// </summary>
        private void DGVEditAttributes_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DGVEditAttributes.Rows[e.RowIndex].Cells[1].ErrorText = "";

            // The result is ignored; this call is made only for its cell marks.
            bool bechk = ValidateData();

            // A null value is replaced with an empty string, so later reads and the placeholder
            // painting see "" rather than null.
            if (((DataGridView)sender).CurrentCell.Value == null)
            {
                ((DataGridView)sender).CurrentCell.Value = "";
            }
            this.Refresh();
            
        }



        /// <summary>
        /// Opens the dictionary stored under FC_DictName in the named object dictionary. GetAt
        /// throws when the key is missing, and in write mode the catch creates the dictionary,
        /// registers it with the transaction and opens it again. In read mode a missing key returns
        /// null. The named object dictionary is opened with the same mode, which is what lets SetAt
        /// add to it.
        /// </summary>
        private static DBDictionary OpenFeatureDatasetDictionary(Database db, Transaction t, OpenMode mode)
        {
            DBDictionary fd, nod;

            //FeatureLinked Data Dictionary Stored in Named Object Dictionary
            nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                //Featutre Dataset Dictionary sored in ESRI_FEATURES
                fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                return fd;
            }
            catch
            {
                // Only write mode creates the missing dictionary. AddNewlyCreatedDBObject must
                // follow SetAt so the transaction owns the new object.
                if (mode == OpenMode.ForWrite)
                {
                    fd = new DBDictionary();
                    nod.SetAt(FC_DictName, fd);
                    t.AddNewlyCreatedDBObject(fd, true);

                    fd = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);

                    return fd;
                }
            }
            return null;
        }

        /// <summary>
        /// One level below the dataset dictionary: opens or creates the entry named after the
        /// feature class. In read mode a missing dataset dictionary comes back null, so fd.GetAt
        /// throws, the catch is entered, and null is returned.
        /// </summary>
        private static DBDictionary OpenFeatureClassDictionary(Database db, string name, Transaction t, OpenMode mode)
        {
            // The dataset dictionary is opened with the same mode, so write mode creates the whole
            // chain as needed.
            DBDictionary fd = OpenFeatureDatasetDictionary(db, t, mode);
            try
            {
                DBDictionary fc = (DBDictionary)t.GetObject(fd.GetAt(name), mode, false);
                return fc;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary fc = new DBDictionary();
                    fd.SetAt(name, fc);
                    t.AddNewlyCreatedDBObject(fc, true);

                    fc = (DBDictionary)t.GetObject(fd.GetAt(name), mode, false);
                    return fc;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the third level, the FC_Attr dictionary under the feature class. The three Open
        /// methods must run in this dataset, class, attribute order because each one calls the
        /// previous one.
        /// </summary>
        private static DBDictionary OpenFeatureClassAttributeDictionary(Database db, string name, Transaction t, OpenMode mode)
        {
            DBDictionary fc = OpenFeatureClassDictionary(db, name, t, mode);
            try
            {
                DBDictionary fcAttr = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                return fcAttr;
            }
            catch
            {
                if (mode == OpenMode.ForWrite)
                {
                    DBDictionary fcAttr = new DBDictionary();
                    fc.SetAt(FC_Attr, fcAttr);
                    t.AddNewlyCreatedDBObject(fcAttr, true);

                    fcAttr = (DBDictionary)t.GetObject(fc.GetAt(FC_Attr), mode, false);
                    return fcAttr;
                }
            }

            return null;
        }



        /// <summary>
        /// Draws grey hint text in empty value cells of fields that have no domain marker, so the
        /// stored value stays "". Column 0 records the field's type and marker in the static
        /// fields, and column 1 of the same row then reads them, which relies on a row's name cell
        /// being painted before its value cell.
        /// </summary>
        private void DGVEditAttributes_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                String Curtable = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));
                if (DicDataType.ContainsKey(Curtable))
                {
                    Dictionary<string, List<string>> DicFields = DicDataType[Curtable];

                    if (e.RowIndex < 0 || e.ColumnIndex < 0)
                        return;


                    if (e.ColumnIndex != 0 && e.ColumnIndex != 1)
                        return;



                    // The name cell updates ChkDataType and DomStrChk. A name missing from the
                    // data types leaves the previous row's values in place.
                    if (e.ColumnIndex == 0)
                    {
                        if (DicFields.ContainsKey(Convert.ToString(e.Value)))
                        {
                            List<string> datVals = DicFields[Convert.ToString(e.Value)];
                            ChkDataType = datVals[0];
                            DomStrChk = datVals[2];

                        }

                    }



                    // A non-empty DomStrChk (entry [2]) means the field has a domain marker, so no
                    // hint text is drawn.
                    if (e.Value == (object)"" && DomStrChk == "")
                    {
                        e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground |
                                              DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground);

                        if (ChkDataType.ToUpper() == "STRING")
                        {

                            TextRenderer.DrawText(e.Graphics, "Enter Character Value", e.CellStyle.Font, e.CellBounds, SystemColors.GrayText, TextFormatFlags.Default);
                        }

                        if (ChkDataType.ToUpper() == "INTEGER")
                        {

                            TextRenderer.DrawText(e.Graphics, "Enter Integer Value", e.CellStyle.Font, e.CellBounds, SystemColors.GrayText, TextFormatFlags.Default);
                        }

                        if (ChkDataType.ToUpper() == "DOUBLE")
                        {

                            TextRenderer.DrawText(e.Graphics, "Enter Decimal Value", e.CellStyle.Font, e.CellBounds, SystemColors.GrayText, TextFormatFlags.Default);
                        }

                        if (ChkDataType.ToUpper() == "DATE")
                        {

                            TextRenderer.DrawText(e.Graphics, "Enter Date Value [MM/DD/YYYY]", e.CellStyle.Font, e.CellBounds, SystemColors.GrayText, TextFormatFlags.Default);
                        }
                        // Setting Handled stops the grid's own painting, so the background parts
                        // painted above and the hint text remain.
                        e.Handled = true;
                    }



                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }

        }


        /// <summary>
        /// Applies the layer's configured colour, linetype and lineweight. Entries of val are
        /// '|'-separated lists matched by position: [3] values compared with the subtype
        /// (User_SyroRios.NodeInfo, or in edit mode the key field's text), [4] colour indices, [6]
        /// linetype names, [7] lineweights.
        /// </summary>
        private void ChangeEntColor(Entity ChEnt, string laye)
        {
            Document mydoc = AcadApp.DocumentManager.MdiActiveDocument;
            try
            {
                // Called before any linetype name is looked up below.
                Commands.LoadLinetypes();

                if (DicLayInfo.ContainsKey(laye))
                {
                    using (Transaction tr = mydoc.TransactionManager.StartTransaction())
                    {

                        // Linetype changes go through _Ent, opened for write in this transaction.
                        // Colour and lineweight go through ChEnt and the commandFunctions helpers.
                        Entity _Ent = tr.GetObject(ChEnt.ObjectId, OpenMode.ForWrite) as Entity;


                        var val = DicLayInfo[laye];
                        string selectval = User_SyroRios.NodeInfo;
                        // In edit mode the feature's own subtype is compared: the text of its key
                        // field row ([2], or SUBTYPECD when none is named), not the palette's node.
                        if (_editMode)
                            selectval = DGVEditAttributes.Rows.Cast<DataGridViewRow>().Where(r => Convert.ToString(r.Cells[0].Value).ToUpper() == (val[2] != "" ? val[2] : "SUBTYPECD").ToUpper())
                                .Select(r => Convert.ToString(r.Cells[1].Value)).FirstOrDefault() ?? "";
                        //color
                        if (val[3] != "" && val[4] != "")
                        {
                            // The subtype list and colour list are matched by position. For
                            // example, val[3] "1|2|3" and val[4] "10|30|50" with subtype "2" give
                            // colour index 30; the comparison ignores case.
                            string[] domvals = val[3].Split(new string[] { "|" }, StringSplitOptions.None);
                            string[] colvals = val[4].Split(new string[] { "|" }, StringSplitOptions.None);
                            if (domvals.Length == colvals.Length)
                            {
                                for (int i = 0; i < domvals.Length; i++)
                                {
                                    if (selectval.ToUpper() == domvals[i].ToUpper())
                                    {
                                        // Index 256 sets the entity colour to ByLayer, and the
                                        // configured index goes to ChangeEntityLayerColor together
                                        // with the layer.
                                        ChEnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256);
                                        commandFunctions.ChangeEntityLayerColor(mydoc, ChEnt.ObjectId, laye, Convert.ToInt32(colvals[i]));
                                    }
                                }
                            }
                            else if (colvals.Length == 1)
                            {
                                ChEnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256);
                                commandFunctions.ChangeEntityLayerColor(mydoc, ChEnt.ObjectId, laye, Convert.ToInt32(colvals[0]));
                            }
                            else if (domvals.Length != colvals.Length && colvals.Length != 1)
                            {
                                // Returning here skips Commit, so any change made through _Ent in
                                // this transaction is discarded when it is disposed.
                                MessageBox.Show("Colors count not match please check in configuration", "VALVANIX Toolbar");
                                return;
                            }
                        }
                        else if (val[3] == "")
                        {
                            ChEnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 256);
                            string colvals = val[4].Split(new string[] { "|" }, StringSplitOptions.None)[0];
                            commandFunctions.ChangeEntityLayerColor(mydoc, ChEnt.ObjectId, laye, Convert.ToInt32(colvals));


                            string ltypenam = val[6].Split(new string[] { "|" }, StringSplitOptions.None)[0];
                            var ltypeobj = commandFunctions.LineTypeObjId(ltypenam, mydoc.Database);
                            ObjectId linetypeId;
                            bool chk = false;
                            linetypeId = mydoc.Database.ByLayerLinetype;
                            _Ent.LinetypeId = linetypeId;

                            _Ent.LinetypeId = ltypeobj; 

                            var lwhitval = val[7].Split(new string[] { "|" }, StringSplitOptions.None)[0];
                            ChEnt.LineWeight = LineWeight.ByLayer;

                          // The configured lineweight text is converted by
                          // User_SyroRios.GetAcadLineWeight before it is passed on with the
                          // entity's colour index.
                          commandFunctions.ChangeWidthColor(ChEnt.ObjectId, ChEnt.ColorIndex, User_SyroRios.GetAcadLineWeight(lwhitval));
                        }


                        // Per-subtype linetype and lineweight are applied only to Polyline
                        // entities. Lists whose counts differ and whose count is not 1 are skipped
                        // without a message.
                        if (ChEnt is Polyline)
                        {
                            if (val[3] != "" && val[6] != "")
                            {
                                string[] domvals = val[3].Split(new string[] { "|" }, StringSplitOptions.None);
                                string[] domltval = val[6].Split(new string[] { "|" }, StringSplitOptions.None);

                                if (domvals.Length == domltval.Length)
                                {
                                    for (int i = 0; i < domvals.Length; i++)
                                    {
                                        if (selectval.ToUpper() == domvals[i].ToUpper())
                                        {
                                            var ltypenam = domltval[i];
                                            var ltypeobj = commandFunctions.LineTypeObjId(ltypenam, mydoc.Database);
                                            ObjectId linetypeId;
                                            bool chk = false;
                                            linetypeId = mydoc.Database.ByLayerLinetype;
                                            _Ent.LinetypeId = linetypeId;

                                            _Ent.LinetypeId = ltypeobj;


                                        }
                                    }
                                }
                                else if (domltval.Length == 1)
                                {

                                    var ltypenam = domltval[0];
                                    var ltypeobj = commandFunctions.LineTypeObjId(ltypenam, mydoc.Database);
                                    ObjectId linetypeId;
                                    bool chk = false;
                                    linetypeId = mydoc.Database.ByLayerLinetype;
                                    _Ent.LinetypeId = linetypeId;

                                    _Ent.LinetypeId = ltypeobj;

                                }

                            }


                            // Same positional match as for colours: with val[3] "1|2" and val[7]
                            // "0.25|0.50", subtype "1" gets the "0.25" entry.
                            if (val[3] != "" && val[7] != "")
                            {
                                string[] domvals = val[3].Split(new string[] { "|" }, StringSplitOptions.None);
                                string[] domwlval = val[7].Split(new string[] { "|" }, StringSplitOptions.None);

                                if (domvals.Length == domwlval.Length)
                                {
                                    for (int i = 0; i < domvals.Length; i++)
                                    {
                                        if (selectval.ToUpper() == domvals[i].ToUpper())
                                        {
                                            ChEnt.LineWeight = LineWeight.ByLayer;


                                            commandFunctions.ChangeWidthColor(ChEnt.ObjectId, ChEnt.ColorIndex, User_SyroRios.GetAcadLineWeight(domwlval[i]));

                                        }
                                    }
                                }
                                else if (domwlval.Length == 1)
                                {
                                    ChEnt.LineWeight = LineWeight.ByLayer;
                                    commandFunctions.ChangeWidthColor(ChEnt.ObjectId, ChEnt.ColorIndex, User_SyroRios.GetAcadLineWeight(domwlval[0]));
                                }

                            }
                        }





                        // Commit makes the linetype changes on _Ent permanent.
                        tr.Commit();
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Puts a date picker over a clicked value cell of a DATE field with an empty domain
        /// marker. Each click first removes and disposes the previous picker. The picker is pre-set
        /// from the cell's MM/dd/yyyy text before its handlers are attached, so pre-setting does
        /// not write back into the cell.
        /// </summary>
        private void DGVEditAttributes_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            this.Refresh();
            String Curtable = Convert.ToString(AcadApp.GetSystemVariable("CLAYER"));

            if (DicDataType.ContainsKey(Curtable))
            {


                Dictionary<string, List<string>> DicFields = DicDataType[Curtable];

                try
                {
                    // Removal errors are ignored so a stale picker cannot block the next click.
                    if (_dtp != null)
                    {
                        try
                        {
                            DGVEditAttributes.Controls.Remove(_dtp);
                            _dtp.Dispose();
                            _dtp = null;
                        }
                        catch
                        {
                        }
                    }
                    // A picker is created for every value-column click, but it is added to the
                    // grid only for date fields. Otherwise it is held until the next click
                    // disposes it.
                    if (e.ColumnIndex == 1 && e.RowIndex != -1)
                    {

                        _dtp = new DateTimePicker();
                        _dtp.CustomFormat = "MM/dd/yyyy";
           _dtp.Format = DateTimePickerFormat.Custom;
                        _dtp.Tag = e.RowIndex;
                        string chkval = Convert.ToString(DGVEditAttributes[0, e.RowIndex].Value);
                    // The same static ChkDataType and DomStrChk fields that painting uses are
                    // overwritten here for the clicked row.
                    if (DicFields.ContainsKey(chkval))
                        {
                            List<string> datVals = DicFields[chkval];
                            ChkDataType = datVals[0];
                            DomStrChk = datVals[2];


                            // Fields with a domain marker keep their combo or text cell and get no
                            // picker.
                            if (ChkDataType.ToUpper() == "DATE" && DomStrChk == "")
                            {
                                if (DGVEditAttributes[e.ColumnIndex, e.RowIndex].Value != null)
                                {
                                    string strdatw = DGVEditAttributes[e.ColumnIndex, e.RowIndex].Value.ToString();

                                    string[] datelst = strdatw.Split('/');
                                    if (datelst.Length == 3)
                                    {
                                        try
                                        {
                                            // The text is read as month/day/year: "03/07/…" gives
                                            // month 3 and day 7.
                                            int day = int.Parse(datelst[1]);
                                            int month = int.Parse(datelst[0]);
                                            int year = int.Parse(datelst[2]);

                                            // An impossible or non-numeric date throws and is
                                            // ignored, leaving the picker at its default, the
                                            // current date.
                                            _dtp.Value = new DateTime(year, month, day);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }


                                // The picker is sized and placed exactly over the cell's display
                                // rectangle, so it covers the cell's editor.
                                DGVEditAttributes.Controls.Add(_dtp);
                                Rectangle oRectangle = DGVEditAttributes.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                                _dtp.Size = new Size(oRectangle.Width, oRectangle.Height);
                                _dtp.Location = new Point(oRectangle.X, oRectangle.Y);
                                // CloseUp hides the picker, and ValueChanged copies its text into
                                // the current cell.
                                _dtp.CloseUp += new EventHandler(oDateTimePicker_CloseUp);
                                _dtp.ValueChanged += new EventHandler(dateTimePickerOnTextChange);
                                _dtp.Visible = true;
                                _dtp.BringToFront();
                                DGVEditAttributes[e.ColumnIndex, e.RowIndex].ErrorText = "";
                            }
                        }

                    }






                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        /// <summary>
        /// Writes the picker text, in the MM/dd/yyyy format set on it, into the current cell, which
        /// is the one clicked, and into its open editor, so ending the edit keeps it.
        /// </summary>
        private void dateTimePickerOnTextChange(object sender, EventArgs e)
        {
            DGVEditAttributes.CurrentCell.Value =
                (sender as DateTimePicker).Text.ToString();
            DGVEditAttributes.RefreshEdit();
        }

        /// <summary>
        /// Only hides the picker. It stays in the grid's controls until the next cell click removes
        /// and disposes it.
        /// </summary>
        private void oDateTimePicker_CloseUp(object sender, EventArgs e)
        {
            (sender as DateTimePicker).Visible = false;
        }


        private void DGVEditAttributes_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Writes hint text into empty value cells of a given grid, using the layer captured in
        /// CurLay. Unlike the painting handler, the hint becomes the cell's actual value, so it is
        /// what a later read of the cell returns.
        /// </summary>
        public static void ShowMarks(System.Windows.Forms.DataGridView Gdview)
        {
            try
            {
                if (DicDataType.ContainsKey(CurLay))
                {
                    Dictionary<string, List<string>> DicFields = DicDataType[CurLay];


                    for (int i = 0; i < Gdview.Rows.Count; i++)
                    {

                        for (int j = 0; j < Gdview.ColumnCount; j++)
                        {
                            if (i < 0 || j < 0)
                                return;


                            // A grid with more than two columns ends the whole method at the third
                            // column of the first row.
                            if (j != 0 && j != 1)
                                return;



                            if (j == 0)
                            {
                                if (DicFields.ContainsKey(Convert.ToString(Gdview.Rows[i].Cells[j].Value)))
                                {
                                    List<string> datVals = DicFields[Convert.ToString(Gdview.Rows[i].Cells[j].Value)];
                                    ChkDataType = datVals[0];
                                    DomStrChk = datVals[2];

                                }
                            }


                              // The hint is written only when the field has no domain marker. The
                              // name cell visited earlier in the same row supplies the type and
                              // marker.
                              if (Gdview.Rows[i].Cells[j].Value == (object)"" && DomStrChk == "")
                            {


                                if (ChkDataType.ToUpper() == "STRING")
                                {

                                    Gdview.Rows[i].Cells[j].Value = " Enter Character Value";
                                }

                                if (ChkDataType.ToUpper() == "INTEGER")
                                {

                                    Gdview.Rows[i].Cells[j].Value = " Enter Integer Value";
                                }

                                if (ChkDataType.ToUpper() == "DOUBLE")
                                {
                                    Gdview.Rows[i].Cells[j].Value = " Enter Decimal Value";

                                }

                                if (ChkDataType.ToUpper() == "DATE")
                                {

                                    Gdview.Rows[i].Cells[j].Value = " Enter Date Value [MM/DD/YYYY]";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }


    #region DataGridView

        /// <summary>
        /// Container for non-control components such as errorProvider1. Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
      

        /// <summary>
        /// Builds the layout, with the grid above the button panel, and attaches the Load,
        /// FormClosed, button and grid handlers. Without this wiring none of the handlers above
        /// would run.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.DGVEditAttributes = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.DGVEditAttributes)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // DGVEditAttributes
            // 
            this.DGVEditAttributes.AllowDrop = true;
            this.DGVEditAttributes.AllowUserToAddRows = false;
            this.DGVEditAttributes.AllowUserToDeleteRows = false;
            this.DGVEditAttributes.AllowUserToResizeColumns = false;
            this.DGVEditAttributes.AllowUserToResizeRows = false;
            this.DGVEditAttributes.BackgroundColor = System.Drawing.Color.Silver;
            this.DGVEditAttributes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGVEditAttributes.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.DGVEditAttributes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVEditAttributes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.DGVEditAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DGVEditAttributes.Location = new System.Drawing.Point(2, 2);
            this.DGVEditAttributes.Margin = new System.Windows.Forms.Padding(2);
            this.DGVEditAttributes.Name = "DGVEditAttributes";
            this.DGVEditAttributes.RowHeadersVisible = false;
            this.DGVEditAttributes.Size = new System.Drawing.Size(459, 314);
            this.DGVEditAttributes.TabIndex = 0;
            this.DGVEditAttributes.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVEditAttributes_CellClick);
            this.DGVEditAttributes.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVEditAttributes_CellEndEdit);
            this.DGVEditAttributes.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVEditAttributes_CellEnter);
            this.DGVEditAttributes.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DGVEditAttributes_CellPainting);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.HeaderText = "FieldName";
            this.Column1.MinimumWidth = 7;
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.HeaderText = "FieldValue";
            this.Column2.Name = "Column2";
            // 
            // btnSubmit
            // 
            this.btnSubmit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(101)))), ((int)(((byte)(34)))));
            this.btnSubmit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSubmit.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnSubmit.ForeColor = System.Drawing.Color.White;
            this.btnSubmit.Location = new System.Drawing.Point(359, 7);
            this.btnSubmit.Margin = new System.Windows.Forms.Padding(2);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(90, 26);
            this.btnSubmit.TabIndex = 1;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = false;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(100)))), ((int)(((byte)(107)))));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(265, 7);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.DGVEditAttributes, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 87.63736F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 12.36264F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(463, 364);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnSubmit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.panel1.Location = new System.Drawing.Point(2, 320);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(459, 42);
            this.panel1.TabIndex = 4;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FrmXrecord
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(463, 362);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmXrecord";
            this.Text = "EditXrecord";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmXrecord_FormClosed);
            this.Load += new System.EventHandler(this.FrmXrecordLoad);
            ((System.ComponentModel.ISupportInitialize)(this.DGVEditAttributes)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

       
       
       
       
       
        /// <summary>
        /// Column 0 holds the field name and column 1 the value. Every method here indexes cells by
        /// those positions.
        /// </summary>
        private DataGridView DGVEditAttributes;
        private Button btnSubmit;
        private Button btnCancel;

        /// <summary>
        /// Static, so one pair of values is shared by all forms. Painting, cell clicks and
        /// ShowMarks each overwrite it with the type and domain marker of the row they last looked
        /// at.
        /// </summary>
        private static string ChkDataType = string.Empty;
        private static string DomStrChk = string.Empty;

        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private ErrorProvider errorProvider1;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
    }
}
