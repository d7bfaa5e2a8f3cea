/*
 * Registers AutoCAD commands that work from a layer-configuration workbook, a docked palette and
 * the SyroRioBars toolbar. Pocfind creates the configured layers when any is missing, loads
 * linetypes and shows the palette. The two toolbar toggles first flip their button bitmap and then
 * read it back, so the image now shown decides which layers are switched on or off. ValvanixCommit
 * and BrkXrec rewrite or carry over xrecords on entities of configured layers, Arc2PL replaces
 * polyline arcs with short straight segments, and DataTrans copies layer, color, xrecords and line
 * style from one entity to others. The palette and the last picked point are kept in static fields
 * shared across commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO.IsolatedStorage;
using System.Drawing.Imaging;


[assembly: CommandClass(typeof(LANLEFEN.Commands))]
[assembly: CommandClass(typeof(LANLEFEN.clsToolBar))]
[assembly: CommandClass(typeof(LANLEFEN.CreateFeature))]
[assembly: CommandClass(typeof(LANLEFEN.DeleteFeatureClass))]
[assembly: CommandClass(typeof(LANLEFEN.ReadAttributes))]
[assembly: CommandClass(typeof(LANLEFEN.ReadFeatureClass))]
[assembly: CommandClass(typeof(LANLEFEN.SelectFeatureClass))]
// This line is not mandatory, but improves loading performances
namespace LANLEFEN
{
    
    /// <summary>
    /// Holds the command handlers. Most are registered with CommandFlags.Session, so they run in
    /// the application context, and each one that edits a drawing takes a document lock around its
    /// transaction first.
    /// </summary>
    public class Commands
    {
        #region Variables

        /// <summary>
        /// Created on the first Valvanix run that finds an active document and reused afterwards;
        /// later runs only make it visible again.
        /// </summary>
        public static PaletteSet mainPalette = null;
        public static PaletteSet ZoomPalette = null;

        /// <summary>
        /// Incremented at the end of each LayOnOff run that neither throws nor returns early;
        /// finding the button is not required.
        /// </summary>
        public static int val = 1;
        /// <summary>
        /// Incremented by NonLayOnOff under the same conditions as val.
        /// </summary>
        public static int Fval = 1;
        /// <summary>
        /// Set by PlacePoint to the last point picked; a cancelled prompt leaves the previous value
        /// in place.
        /// </summary>
        public static Point3d BlkPnt;
        #endregion
        /// <summary>
        /// Loads the layer configuration, makes sure the configured layers exist in the active
        /// drawing, then shows the palette. Errors anywhere in the run are logged, not shown to the
        /// user.
        /// </summary>
        [CommandMethod("Valvanix", CommandFlags.Session)]
        public static void Pocfind()
        {
            try
            {
                // Without an active document, the layer work and the palette are skipped, but the
                // SDI value is still read and logged.
                bool IsDocumentActive = false;
                LogManager.LogMessage("Read Document","");
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    IsDocumentActive = true;
                }
                if (IsDocumentActive)
                {
                    LogManager.LogMessage("read layers info","");
                    // Keys are layer names; the lists hold the per-layer settings that
                    // CreateLayers is given.
                    Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
                    LogManager.LogMessage("get All Layer of Documents ","");
                    List<string> LstLayers = commandFunctions.getAllLayerList(doc);
                    LogManager.LogMessage("layers info ready","");
                    // Each configured layer name is checked in turn. At the first one missing, all
                    // configured layers are passed to CreateLayers at once and the loop ends. An
                    // empty configuration skips both linetype loading and layer creation.
                    foreach (var layer in LayerInfo.Keys)
                    {
                        // This runs for each layer checked, and always before CreateLayers. The
                        // linetypes from acad.lin therefore exist by the time the layers are created.
                        LoadLinetypes();
                        if (!LstLayers.Contains(layer))
                        {
                            LogManager.LogMessage("Start Create Layers","");
                            User_SyroRios.CreateLayers(LayerInfo, doc);
                            LogManager.LogMessage("Finish Create Layers","");
                            break;
                        }
                    }
                    LogManager.LogMessage("Finish looping","");
                    // The palette is built once, with User_SyroRios as its only tab, sized to the
                    // palette and then docked on the left.
                    if (mainPalette == null)
                    {
                        User_SyroRios tempUserCtrl = new User_SyroRios();
                        mainPalette = new PaletteSet("");
                        mainPalette.Add("TEST_Valvanix", tempUserCtrl);
                        mainPalette.Visible = true;
                        tempUserCtrl.Size = mainPalette.Size;
                        mainPalette.DockEnabled = DockSides.Left | DockSides.Right;
                        mainPalette.Dock = DockSides.Left;
                    }
                    LogManager.LogMessage("Finish mainPalette", "");
                    mainPalette.Visible = true;
                }
                LogManager.LogMessage("read SDI value to reset to 0", "");
                // The SDI value is only read and logged here; nothing in this method changes it.
                var SDIval = Convert.ToString(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("SDI"));
                LogManager.LogMessage(" value of SDI is :" + SDIval, "");
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "");
            }

        }
        /// <summary>
        /// Hands the work to commandFunctions.EditXrecordForEntity; any exception it throws is
        /// shown in a message box instead of being logged.
        /// </summary>
        [CommandMethod("EditXrec", CommandFlags.Session)]
        public static void ExidXrecord()
        {
            try
            {
                commandFunctions CF = new commandFunctions();
                CF.EditXrecordForEntity();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        #region -----------------------------layers On And Off------------------------------
        /// <summary>
        /// Toggles visibility of the configured layers from the state of the ValvanixLayersOnOff
        /// button. Trace: a button showing Bulb_Off is flipped to Bulb_On by SetImageForButton, the
        /// image read back no longer contains Bulb_Off, so layerOff runs and clears IsOff on those
        /// layers; a Bulb_On button flips to Bulb_Off and LayersOn sets IsOff on them.
        /// </summary>
        [CommandMethod("LayOnOff", CommandFlags.Session)]
        public void ValvanixLayersOnAndOff()
        {

            try
            {
                Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");

                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                // Only menu group 0 is searched for the SyroRioBars toolbar.
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                AcadToolbarItem assocmenuItem = null;

                string sImage = "";
                string larg_sImage = "";
                if (oGroup != null)
                {
                    // Get the Toolbars collection for the 
                    //  group
                    AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                    // Returning here also skips the val increment at the end.
                    if (oToolbars == null)
                        return;
                    // Names are compared lower-cased on both sides, so the button is found
                    // whatever case its name has in the menu.
                    for (int i = 0; i < oToolbars.Count; i++)
                    {
                        string strbuttonName = string.Empty;
                        strbuttonName = (oToolbars.Item(i)).Name.ToLower();
                        if (strbuttonName != "ValvanixLayersOnOff".ToLower())
                            continue;
                        else
                        {
                            assocmenuItem = oToolbars.Item(i);
                            break;
                        }
                    }
                }
                if (assocmenuItem != null)
                {
                    // The flip has to come before GetBitmaps; reading the image first would pick
                    // the opposite layer action for the same click.
                    SetImageForButton();
                    assocmenuItem.GetBitmaps(out sImage, out larg_sImage);
                    if (sImage.Contains("Bulb_Off"))
                    {
                        // to Turn the VALVANIX layers off
                        LayersOn(LayerInfo);

                    }
                    else
                    {

                        //to Turn the VALVANIX layers on
                        layerOff(LayerInfo);
                    }
                }
                val = val + 1;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Flips the GIS layers button between Bulb_On and Bulb_Off and updates its help text. The
        /// bitmaps are loaded by file name from the user's temp folder. Any error is shown in a
        /// message box.
        /// </summary>
        public void SetImageForButton()
        {

            try
            {
                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                try
                {
                    AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                    if (oToolbars == null)
                        return;
                    AcadToolbarItem assocmenuItem = null;
                    // Now set the button image
                    string buttonname = string.Empty;

                    // When the toolbar has more than seven items, the item at index 7 is tried
                    // first; the scan by name runs only when that item's name does not match or
                    // the toolbar is shorter.
                    if (oToolbars.Count > 7)
                    {

                        assocmenuItem = oToolbars.Item(7);
                        buttonname = assocmenuItem.Name.ToLower();

                    }
                    if (buttonname != "ValvanixLayersOnOff".ToLower())
                    {
                        for (int i = 0; i < oToolbars.Count; i++)
                        {
                            buttonname = (oToolbars.Item(i)).Name.ToLower();
                            if (buttonname != "ValvanixLayersOnOff".ToLower())
                                continue;
                            else
                            {
                                assocmenuItem = oToolbars.Item(i);
                                break;
                            }
                        }
                    }
                    if (assocmenuItem != null)
                    {
                        string buttonon;
                        string buttonof;
                        assocmenuItem.GetBitmaps(out buttonon, out buttonof);
                        // The small-bitmap path decides the state: a path containing Bulb_Off is
                        // replaced by Bulb_On, and anything else, including a path with neither
                        // name, is replaced by Bulb_Off.
                        if (buttonon.Contains("Bulb_Off"))
                        {
                            // Both the small and the large bitmap slots get the same file.
                            assocmenuItem.SetBitmaps(Path.GetTempPath() + "Bulb_On.bmp", Path.GetTempPath() + "Bulb_On.bmp");
                            // The help text is written only when the last name compared was the
                            // target name; the toolbar is scanned again to reach that item.
                            if (buttonname == "ValvanixLayersOnOff".ToLower())
                            {
                                for (int i = 0; i < oToolbars.Count; i++)
                                {
                                    buttonname = (oToolbars.Item(i)).Name.ToLower();
                                    if (buttonname != "ValvanixLayersOnOff".ToLower())
                                        continue;
                                    else
                                    {
                                        (oToolbars.Item(i)).HelpString = "Switch On Gis Layers";
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            assocmenuItem.SetBitmaps(Path.GetTempPath() + "Bulb_Off.bmp", Path.GetTempPath() + "Bulb_Off.bmp");
                            if (buttonname == "ValvanixLayersOnOff".ToLower())
                            {
                                for (int i = 0; i < oToolbars.Count; i++)
                                {
                                    buttonname = (oToolbars.Item(i)).Name.ToLower();
                                    if (buttonname != "ValvanixLayersOnOff".ToLower())
                                        continue;
                                    else
                                    {
                                        (oToolbars.Item(i)).HelpString = "Switch off Gis Layers";
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // This inner handler covers the toolbar lookup and the bitmap calls; the outer
                    // one covers getting the menu group.
                    System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Sets IsOff to true on every layer whose name is a key of LayerInfo, which hides those
        /// layers, and leaves all other layers as they are. LayOnOff calls it when the button has
        /// just changed to Bulb_Off. Matching uses the dictionary's own key comparer, so case
        /// sensitivity follows however DicLayerInfo built it.
        /// </summary>
        public void LayersOn(Dictionary<string, List<string>> LayerInfo)
        {
            try
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The lock is required because the command runs in session context; writing to the
                // layer table without it would fail.
                using (Doc.LockDocument())
                {
                    using (Transaction ObjTR = Doc.TransactionManager.StartTransaction())
                    {
                        LayerTable LyrTbl = (LayerTable)ObjTR.GetObject(Doc.Database.LayerTableId, OpenMode.ForWrite);
                        foreach (var LyrIdate in LyrTbl)
                        {
                            LayerTableRecord LyrTblRcd = (LayerTableRecord)ObjTR.GetObject(LyrIdate, OpenMode.ForRead);
                            // Each record is upgraded to write, whether or not its name matches.
                            LyrTblRcd.UpgradeOpen();
                            if (LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = true;
                            }
                        }
                       
                        // Regen runs inside the transaction before Commit; UpdateScreen runs after
                        // the lock has been released.
                        Doc.Editor.Regen();
                        ObjTR.Commit();
                    }
                }
                Doc.Editor.UpdateScreen();
                GC.Collect();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Counterpart of LayersOn: it clears IsOff on every configured layer, making them visible,
        /// and leaves all other layers alone. LayOnOff reaches it when the button has just changed
        /// to Bulb_On.
        /// </summary>
        public void layerOff(Dictionary<string, List<string>> LayerInfo)
        {
            try
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Doc.LockDocument())
                {
                    using (Transaction ObjTR = Doc.TransactionManager.StartTransaction())
                    {
                        LayerTable LyrTbl = (LayerTable)ObjTR.GetObject(Doc.Database.LayerTableId, OpenMode.ForWrite);
                        foreach (var LyrIdate in LyrTbl)
                        {
                            LayerTableRecord LyrTblRcd = (LayerTableRecord)ObjTR.GetObject(LyrIdate, OpenMode.ForRead);
                            LyrTblRcd.UpgradeOpen();
                            if (LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = false;
                            }
                        }
                       
                        Doc.Editor.Regen();
                        ObjTR.Commit();
                    }
                }
                Doc.Editor.UpdateScreen();
                GC.Collect();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        #endregion
        #region --------------------------GIS Database Toolbars Creation Method-------------------------------
        /// <summary>
        /// Creates the feature classes and the SyroRioBars toolbar from the workbook next to the
        /// assembly. SECURELOAD is forced to 0 while this runs and is put back in the finally
        /// block, so the old value returns even when reading the workbook or building the toolbar
        /// throws.
        /// </summary>
        [CommandMethod("SyroRioBar", CommandFlags.Session)]
        public void SyroRiobars()
        {
            try
            {
                object previousSecureLoad = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SECURELOAD");
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SECURELOAD", 0);
                try
                {
                    // The configuration path here comes from the executing assembly's folder, not
                    // from User_SyroRios.path_dll.
                    String fpath1 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string ExcelPath = fpath1 + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx";
                    Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(ExcelPath);
                    Dictionary<string, Dictionary<string, List<string>>> dicDatatype = commandFunctions.DataTypeVal(ExcelPath);
                    // Feature classes are created from the layer and data-type tables before the
                    // toolbar is built.
                    CreateFeature.CreateFeatureClass(LayerInfo, dicDatatype);
                    clsToolBar.SyroRiobars();
                }
                finally
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SECURELOAD", previousSecureLoad);
                }
                                
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        #endregion

        #region VALVANIX - Committ  
        //_______________________________________ VALVANIX Committ _______________________________________
        [CommandMethod("ValvanixCommit", CommandFlags.Session)]
        public void commit()
        {


            // For each configured layer, collects its entities and rewrites their xrecords in one
            // transaction per layer. Each entity's entries stored under that layer are read,
            // written back through AddXRecord when the layer has field definitions, and then
            // passed to SetOldXrecord with the data-type table. An exception ends the whole
            // command: layers already committed keep their changes, while the transaction of the
            // current layer is disposed uncommitted and so rolled back.
            try
            {
                // The layer list comes from User_SyroRios.ExcelPath. The field definitions on
                // the next lines come from the configuration workbook under path_dll.
                Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Dictionary<string, Dictionary<string, List<string>>> dicDatatype = commandFunctions.DataTypeVal(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
                List<ObjectId> EntityCount = new List<ObjectId>();

                foreach (var layer1 in LayerInfo.Keys)
                {
                    List<ObjectId> AllEntity = commandFunctions.GetDrawingSel(layer1, "*");
                    // A layer with no entities opens no transaction.
                    if (AllEntity.Count > 0)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Transaction tr = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                        tr = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                        using (tr)
                        {
                            // The field table is read from the workbook again for each layer that
                            // has entities.
                            Dictionary<string, List<string>> LayerInfostrip = DicFieldInfo.DicFieldValues(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
                            if (tr != null)
                            {

                                // Records are written under the entities' own layer, the one they are
                                // read from. If that layer is not a key of the field table, AddXRecord
                                // is skipped but SetOldXrecord still runs.
                                string currentlayer = layer1;

                                foreach (ObjectId id in AllEntity)
                                {

                                    // The document is locked separately for each entity, around
                                    // the read and both writes.
                                    using (doc.LockDocument())
                                    {
                                        Dictionary<string, string> newDic = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                                        if (obj != null)
                                        {
                                            List<string> equal_Annotation_Values = new List<string>();

                                            // An empty result still reaches AddXRecord, with an
                                            // empty value list, when the layer has field
                                            // definitions.
                                            IList<string> Annotations = commandFunctions.GetXrecord(obj, layer1);
                                            if (Annotations.Count > 0)
                                            {
                                                foreach (string strrec in Annotations)
                                                {
                                                    // Every entry, ANGLE included, is kept whole as "FIELD|value",
                                                    // the form SetOldXrecord reads.
                                                    equal_Annotation_Values.Add(strrec);
                                                }
                                            }
                                            if (obj != null)
                                            {

                                                ObjectId extDic = obj.ExtensionDictionary;
                                                // The cast expects each collected object to be an
                                                // Entity; any other object throws and ends the
                                                // command through the catch below.
                                                Autodesk.AutoCAD.DatabaseServices.Entity chgentity = (Autodesk.AutoCAD.DatabaseServices.Entity)obj;

                                                if (LayerInfostrip.ContainsKey(currentlayer))
                                                {
                                                    commandFunctions.AddXRecord(chgentity, currentlayer, equal_Annotation_Values, true, DxfCode.Text);
                                                }
                                                commandFunctions.SetOldXrecord(chgentity, doc, currentlayer, dicDatatype);
                                            }
                                        }
                                    }
                                }
                                // One commit per layer, after all of its entities have been
                                // processed.
                                tr.Commit();
                            }
                        }
                    }
                }
            }

            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + " Valvanix Commit", "VALVANIX Toolbar");
            }

        }
        #endregion

        #region----------------------co-ordinate toolbar---
        /// <summary>
        /// Prompts for polylines and, in one transaction, replaces each arc segment of every
        /// lightweight polyline with straight segments about 0.1 drawing units long. Old-style
        /// POLYLINE entities pass the filter but open as Polyline2d or Polyline3d rather than
        /// Polyline, so they are counted in the progress message and left unchanged.
        /// </summary>
        [CommandMethod("Arc2PL", CommandFlags.Session)]
        public static void NetArc2LineSegments()
        {
            try
            {

            
            Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Doc.Database;
            // The settings the run changes are noted here and put back at the end.
            object osmode = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("osmode");
            object cmdecho = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("cmdecho");
            object cmddia = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("cmddia");
            object filedia = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("filedia");
            using (DocumentLock acLckDocCur = Doc.LockDocument())
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.UpdateScreen();

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // CMDECHO and OSMODE are set to 0 for the run. On exit they, CMDDIA and FILEDIA
                    // get back the values they had before.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("cmdecho", 0);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("osmode", 0);
                    TypedValue[] acTypValAr = new TypedValue[1];
                    // A comma-separated list under DxfCode.Start matches either entity type.
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "lwpolyline,polyline"), 0);
                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                    //Get the selection set of line features having bulge
                    PromptSelectionResult psr = ed.GetSelection(acSelFtr);
                    int CountExPoly = 0;
                    int CountConPoly = 0;
                    // If the prompt is cancelled, nothing is converted and the transaction commits
                    // with no changes.
                    if (psr.Status == PromptStatus.OK)
                    {
                        SelectionSet PolyCollection = psr.Value;
                        if (PolyCollection.Count > 0)
                        {
                            int m = 0;
                            foreach (ObjectId objId in PolyCollection.GetObjectIds())
                            {
                                // Opened for read first, so only objects that pass the Polyline
                                // check are upgraded to write.
                                DBObject PolyObj = tr.GetObject(objId, OpenMode.ForRead);
                                if (PolyObj is Polyline)
                                {
                                    PolyObj.UpgradeOpen();
                                    Polyline Poly = PolyObj as Polyline;
                                    if (Poly.HasBulges)
                                    {
                                        Arc2LineSegments(Poly, m);
                                        // This counts polylines converted, not arc segments, and
                                        // the closing message reports that count.
                                        CountConPoly = CountConPoly + 1;
                                    }
                                }
                                CountExPoly = CountExPoly + 1;
                                // The carriage return moves back to the start of the line, so the
                                // progress count rewrites one line instead of printing one line
                                // per polyline.
                                ed.WriteMessage("\rGathering Polyline Information: " + CountExPoly + "/" + PolyCollection.Count);
                            }
                        }
                        else
                        {
                            ed.WriteMessage("\nNo Polyline Features Found in the drawing");
                        }
                    }
               
                    // The summary is printed only when at least one polyline had bulges.
                    if (CountConPoly > 0)
                    {
                        ed.WriteMessage("\n");
                        ed.WriteMessage("\nTotal [" + CountConPoly.ToString() + "] Polyline Arcsegments are Converted to linesegments");
                    }
                    tr.Commit();
                }
            }

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("osmode", osmode);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("cmdecho", cmdecho);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("cmddia", cmddia);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("filedia", filedia);
        }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        #region Arc2LineSegments

        /// <summary>
        /// Turns every arc segment of the polyline into straight segments by setting its bulge to 0
        /// and inserting points sampled along the arc as new vertices. vrtxCnt is reassigned for
        /// each arc from that arc's length before it is used. Any error is shown in a message box,
        /// and arcs already converted stay converted.
        /// </summary>
        public static void Arc2LineSegments(Polyline pPolyline, int vrtxCnt)
        {
            if (!pPolyline.HasBulges)
                return;
            try
            {
                Point3dCollection ps = GetCurveVertices(pPolyline);
                int ct = ps.Count;
                // Segments are walked from the last one, index NumberOfVertices-2 (or the closing
                // segment, NumberOfVertices-1, of a closed polyline), down to 0, so vertices
                // inserted after vertex i never shift the indexes of segments still to be visited.
                for (int i = pPolyline.Closed ? pPolyline.NumberOfVertices - 1 : pPolyline.NumberOfVertices - 2; i >= 0; i--)
                {
                    // A bulge of 0 marks a straight segment, which is left as it is.
                    if (pPolyline.GetBulgeAt(i) != 0)
                    {
                        // The arc comes back in the polyline's own 2D plane, so its sample points
                        // can go straight into AddVertexAt.
                        CircularArc2d plCir1 = pPolyline.GetArcSegment2dAt(i);
                        // Measuring from the start parameter to the end parameter gives the arc's
                        // own length.
                        double arcSegLength = plCir1.GetLength(plCir1.GetParameterOf(plCir1.StartPoint), plCir1.GetParameterOf(plCir1.EndPoint));
                        // Roughly one sample per 0.1 units of arc length: an arc 1.0 long gives 10
                        // and one 2.34 long gives 23. Convert.ToInt32 rounds to the nearest
                        // integer, with halves going to the even value.
                        vrtxCnt = Convert.ToInt32(arcSegLength / 0.1);
                        Point2d[] sample_points = plCir1.GetSamplePoints(vrtxCnt);

                        // make the current segment linear by setting the bulge to zero
                        pPolyline.SetBulgeAt(i, 0);
                        // now add a number of linear vertices, starting at the end so as to not mess up the index
                        Array.Reverse(sample_points);
                        // The first and last samples are skipped because the segment already has
                        // vertices at its two ends. Each point is inserted at i+1, pushing earlier
                        // inserts forward: samples [S,A,B,E] reversed to [E,B,A,S] insert B and
                        // then A, which leaves the order S,A,B,E.
                        for (int j = 1; j < sample_points.Length - 1; j++)
                        {
                            // Inserted vertices get zero bulge and zero start and end widths.
                            pPolyline.AddVertexAt(i + 1, sample_points[j], 0, 0, 0);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + " Arc2LineSegments", "VALVANIX Toolbar");
            }
        }
        #endregion

        /// <summary>
        /// Collects the curve's grip points. For a closed curve, the first point is appended again
        /// so the list ends where it starts.
        /// </summary>
        public static Point3dCollection GetCurveVertices(Curve pCurve)
        {
            double StartParam = pCurve.StartParam;
            double EndParam = pCurve.EndParam;
            Point3dCollection ps = new Point3dCollection();
            IntegerCollection xs = new IntegerCollection(new int[] { 0 });
            IntegerCollection x = new IntegerCollection(new int[] { 0 });
            pCurve.GetGripPoints(ps, xs, x);
            if (pCurve.Closed)
                ps.Add(ps[0]);
            return ps;
        }
        #region-----------------------User marker create
        /// <summary>
        /// Stores a picked point in BlkPnt. It is registered without CommandFlags.Session, so it
        /// runs in the document context, and its prompt text is empty.
        /// </summary>
        [CommandMethod("PlacePoint")]

        public static void PlacePoint()
        {
            Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptPointResult PPR = activeDocument.Editor.GetPoint("");
            if (PPR.Status == PromptStatus.OK)
            {
                BlkPnt = PPR.Value;

            }
        }
        #endregion
        #endregion

        #region  -------------ZoomToHandle----------------------
        /// <summary>
        /// Opens Form_Zoom2Handles modelessly unless one is already open, so repeated Z2H calls
        /// keep a single window.
        /// </summary>
        [CommandMethod("Z2H", CommandFlags.Session)]

        public static void ZoomToHandle()
        {
            bool valf = IsFormOpen();
            if (!valf)
            {
                Form_Zoom2Handles FZ2H = new Form_Zoom2Handles();
                FZ2H.Show();


            }

        }
        /// <summary>
        /// Scans the open WinForms forms and compares each one's Name property, so the check
        /// depends on the form's Name being "Form_Zoom2Handles". With no open forms it returns
        /// false.
        /// </summary>
        public static bool IsFormOpen()
        {
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                if (form.Name == "Form_Zoom2Handles")
                    return true;
            return false;
        }
        #endregion

        #region----------Non-GIS Layers On And Off------------------------------
        /// <summary>
        /// Toggles the layers outside the configuration from the Non-ValvanixLayersOnOff button.
        /// The image is flipped first: a button that showed GIS_RedFlag now shows GIS_BlackFlag, so
        /// NonlayerOff hides every non-configured layer and shows the configured ones; a button
        /// that showed anything else now shows GIS_RedFlag, so NonLayersOn turns every layer on.
        /// </summary>
        [CommandMethod("NonLayOnOff", CommandFlags.Session)]
        public void NonValvanixLayOnOff()
        {
            // The workbook is read before the try block, so a failure while reading it is not
            // caught by this method.
            Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");

            try
            {
                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                // Get the Toolbars collection for the 
                //  group
                AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                // Returning here also skips the Fval increment.
                if (oToolbars == null)
                    return;
                AcadToolbarItem assocmenuItem = null;

                string buttonname = string.Empty;
                for (int i = 0; i < oToolbars.Count; i++)
                {

                    buttonname = (oToolbars.Item(i)).Name.ToLower();
                    if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                        continue;
                    else
                    {
                        assocmenuItem = oToolbars.Item(i);
                        break;
                    }
                }
                if (assocmenuItem != null)
                {
                    // This must come before GetBitmaps for the same reason as in LayOnOff: the
                    // image read back selects the action.
                    SetImageForNonValvanixLayerButton();
                    string sImage;
                    string larg_sImage;
                    assocmenuItem.GetBitmaps(out sImage, out larg_sImage);
                    if (sImage.Contains("GIS_RedFlag"))
                    {
                        NonLayersOn(LayerInfo);
                    }
                    else
                    {
                        NonlayerOff(LayerInfo);
                    }
                }
                Fval = Fval + 1;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Flips the Non-ValvanixLayersOnOff button between GIS_RedFlag and GIS_BlackFlag and
        /// updates its help text. When it switches to GIS_BlackFlag, it also forces the GIS button
        /// to Bulb_On through SetImageForValvanixOn, which matches NonlayerOff turning the
        /// configured layers on.
        /// </summary>
        public void SetImageForNonValvanixLayerButton()
        {

            try
            {
                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                try
                {
                    AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                    if (oToolbars == null)
                        return;
                    AcadToolbarItem assocmenuItem = null;
                    // Now set the button image
                    string buttonname = string.Empty;

                    // With more than seven items, the item at index 2 is tried first; a scan by
                    // name follows when that item does not match.
                    if (oToolbars.Count > 7)
                    {

                        assocmenuItem = oToolbars.Item(2);
                        buttonname = assocmenuItem.Name.ToLower();

                    }
                    if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                    {
                        for (int i = 0; i < oToolbars.Count; i++)
                        {
                            buttonname = (oToolbars.Item(i)).Name.ToLower();
                            if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                                continue;
                            else
                            {
                                assocmenuItem = oToolbars.Item(i);
                                break;
                            }
                        }
                    }
                    if (assocmenuItem != null)
                    {


                        string buttonon;
                        string buttonof;
                        assocmenuItem.GetBitmaps(out buttonon, out buttonof);
                        // Any image other than GIS_RedFlag, including one with neither flag name,
                        // is replaced by GIS_RedFlag.
                        if (buttonon.Contains("GIS_RedFlag"))
                        {
                            assocmenuItem.SetBitmaps(Path.GetTempPath() + "GIS_BlackFlag.bmp", Path.GetTempPath() + "GIS_BlackFlag.bmp");
                            SetImageForValvanixOn();
                            if (buttonname == "Non-ValvanixLayersOnOff".ToLower())
                            {
                                for (int i = 0; i < oToolbars.Count; i++)
                                {
                                    buttonname = (oToolbars.Item(i)).Name.ToLower();
                                    if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                                        continue;
                                    else
                                    {
                                        (oToolbars.Item(i)).HelpString = "Switch off Non-Gis Layers";
                                        break;
                                    }
                                }

                            }
                        }
                        else
                        {
                            assocmenuItem.SetBitmaps(Path.GetTempPath() + "GIS_RedFlag.bmp", Path.GetTempPath() + "GIS_RedFlag.bmp");
                            if (buttonname == "Non-ValvanixLayersOnOff".ToLower())
                            {
                                for (int i = 0; i < oToolbars.Count; i++)
                                {
                                    buttonname = (oToolbars.Item(i)).Name.ToLower();
                                    if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                                        continue;
                                    else
                                    {
                                        (oToolbars.Item(i)).HelpString = "Switch On Non-Gis Layers";
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// In a single pass over the layer table, hides every layer whose name is not a
        /// configuration key and shows every one that is.
        /// </summary>
        public void NonlayerOff(Dictionary<string, List<string>> LayerInfo)
        {
            try
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Doc.LockDocument())
                {
                    using (Transaction ObjTR = Doc.TransactionManager.StartTransaction())
                    {
                        LayerTable LyrTbl = (LayerTable)ObjTR.GetObject(Doc.Database.LayerTableId, OpenMode.ForWrite);
                        foreach (var LyrIdate in LyrTbl)
                        {
                            LayerTableRecord LyrTblRcd = (LayerTableRecord)ObjTR.GetObject(LyrIdate, OpenMode.ForRead);
                            LyrTblRcd.UpgradeOpen();
                            // Each record is tested against both conditions and exactly one
                            // applies, so every layer ends in a definite state.
                            if (!LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = true;
                            }

                            if (LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = false;
                            }
                        }
                       
                        Doc.Editor.Regen();
                        ObjTR.Commit();
                    }
                }
                Doc.Editor.UpdateScreen();
                GC.Collect();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }


        }
        /// <summary>
        /// Clears IsOff on every layer: the two tests cover configured and non-configured names
        /// alike, so no layer stays hidden.
        /// </summary>
        public void NonLayersOn(Dictionary<string, List<string>> LayerInfo)
        {
            try
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Doc.LockDocument())
                {
                    using (Transaction ObjTR = Doc.TransactionManager.StartTransaction())
                    {
                        LayerTable LyrTbl = (LayerTable)ObjTR.GetObject(Doc.Database.LayerTableId, OpenMode.ForWrite);
                        foreach (var LyrIdate in LyrTbl)
                        {
                            LayerTableRecord LyrTblRcd = (LayerTableRecord)ObjTR.GetObject(LyrIdate, OpenMode.ForRead);
                            LyrTblRcd.UpgradeOpen();
                            if (!LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = false;
                            }

                            if (LayerInfo.ContainsKey(LyrTblRcd.Name))
                            {
                                LyrTblRcd.IsOff = false;
                            }
                        }
                        
                        Doc.Editor.Regen();
                        ObjTR.Commit();
                    }
                }
                Doc.Editor.UpdateScreen();
                GC.Collect();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }


        }
        #endregion
               
        #region ---------------break linear with Xrecord------------
        //_______________________________________  Break with Xrecord _______________________________________
        [CommandMethod("BrkXrec", CommandFlags.Session)]
        public void BrekLinearWithXrec()
        {
            // Breaks configured linear entities at a picked point and passes the two resulting
            // pieces to TransferXRecord_Valvanix, the first piece first, as DataTrans does with
            // source and target. GetDrawingSelCross is called with "*", "*line" and the pick point
            // as both corners, and entities on layers outside the configuration are skipped. When
            // nothing is found, a message asks for a linear feature.
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    PromptPointOptions rsltpts = new PromptPointOptions("Specify Pick point: ");
                    PromptPointResult pickpoint = doc.Editor.GetPoint(rsltpts);
                    // The workbook is read before the prompt status is checked, so it is loaded
                    // even when the pick is cancelled.
                    Dictionary<string, List<string>> LayerInfo = commandFunctions.DicLayerInfo(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
                    if (pickpoint.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        Point3d pickpnt = pickpoint.Value;
                        bool firstEntity = true;
                        List<ObjectId> AllLinears = commandFunctions.GetDrawingSelCross("*", "*line", pickpnt, pickpnt);
                        if (AllLinears.Count > 0)
                        {
                            foreach (ObjectId linid in AllLinears)
                            {
                                Entity BreakEntity = commandFunctions.ObjectIdToDbObject(doc, linid) as Entity;
                                if (LayerInfo.ContainsKey(BreakEntity.Layer))
                                {
                                    DBObject Obj_1 = null;
                                    DBObject Obj_2 = null;
                                    // BreakLinear returns the two pieces through Obj_1 and Obj_2,
                                    // which are then used as the pair for the record transfer.
                                    commandFunctions.BreakLinear(BreakEntity, pickpnt, out Obj_1, out Obj_2, doc);
                                    IList<string> xRecordValues1 = commandFunctions.GetXrecord(Obj_1, BreakEntity.Layer);
                                    IList<string> xRecordValues2 = commandFunctions.GetXrecord(Obj_2, BreakEntity.Layer);
                                    User_SyroRios.TransferXRecord_Valvanix(Obj_1, Obj_2, true);
                                }
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("please pick on linear feature", "VALVANIX Toolbar");

                            return;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error); ;
            }
        }
        #endregion

        #region ---------------Data Transfer------------

        /// <summary>
        /// Copies attribute data from one picked source entity to each picked target. A target is
        /// processed only when its layer matches the source's, ignoring case. A layer mismatch
        /// shows a message and moves on to the next target, while a different geometry type or
        /// block name stops the whole command. Each accepted target takes the source's layer and
        /// color, receives its xrecords, is normalized with SetOldXrecord, and polylines also take
        /// the source's linetype and lineweight.
        /// </summary>
        [CommandMethod("DataTrans", CommandFlags.Session)]
        public void DataTaranfored()
        {

            Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                using (Doc.LockDocument())
                {
                    Dictionary<string, Dictionary<string, List<string>>> dicDatatype = commandFunctions.DataTypeVal(User_SyroRios.path_dll + "\\Configuration\\VALVANIX_CADTemplate_Configuration.xlsx");
                    ObjectIdCollection SingleId = commandFunctions.GetSelection("Select Base Entity:", "*", true);

                    // Any count other than exactly one ends the command with a message.
                    if (SingleId.Count != 1)
                    {
                        System.Windows.Forms.MessageBox.Show("\n Select Source Entity..:", "VALVANIX Toolbar");
                        return;
                    }
                    DBObject BDObj = commandFunctions.ObjectIdToDbObject(Doc, SingleId[0]);
                    // The source's color index, applied to every accepted target.
                    int basecolor = (BDObj as Entity).ColorIndex;
                    ObjectIdCollection MultipleId = commandFunctions.GetSelection("Select Target entities:", "*", false);
                    int loopval = 0;
                    foreach (ObjectId objid1 in MultipleId)
                    {
                        DBObject DBobj1 = commandFunctions.ObjectIdToDbObject(Doc, objid1);
                        Entity Entity1 = DBobj1 as Entity;
                        if (Entity1.Layer.ToUpper() != (BDObj as Entity).Layer.ToUpper())
                        {
                            System.Windows.Forms.MessageBox.Show("\n Selected entity layer should match with target entity layer.", "VALVANIX Toolbar");
                        }
                        else
                        {
                            // GetType compares runtime classes, so a Line and a Polyline differ,
                            // while two Polylines pass whether they are open or closed.
                            if ((BDObj as Entity).GetType() != Entity1.GetType())
                            {
                                System.Windows.Forms.MessageBox.Show("\n Different Geometries -Can't transfer attribute data.", "VALVANIX Toolbar");
                                return;
                            }
                            // Block references must also share the block name, compared ignoring
                            // case.
                            if (BDObj is BlockReference && Entity1 is BlockReference)
                            {
                                string basename = (BDObj as BlockReference).Name;
                                string targetname = (Entity1 as BlockReference).Name;

                                if (basename.ToUpper() != targetname.ToUpper())
                                {
                                    System.Windows.Forms.MessageBox.Show("\n Invalid block selected, please select appropriate block for attribute transfer.", "VALVANIX Toolbar");
                                    return;
                                }
                            }
                            else if (BDObj is Polyline && Entity1 is Polyline)
                            {
                                Polyline basepoly = BDObj as Polyline;
                                Polyline targetpoly = Entity1 as Polyline;
                                // A source counts as closed when it is flagged Closed or its ends
                                // lie within 0.0001. An open target whose ends are at least 0.0001
                                // apart is then closed, but only if it has more than two vertices;
                                // a two-vertex target is skipped without transfer and is not
                                // counted.
                                if (basepoly.Closed || Math.Abs(basepoly.StartPoint.DistanceTo(basepoly.EndPoint)) <= 0.0001)
                                {
                                    if (!targetpoly.Closed && Math.Abs(targetpoly.StartPoint.DistanceTo(targetpoly.EndPoint)) >= 0.0001)
                                    {
                                        if (targetpoly.NumberOfVertices > 2)
                                        {
                                            // This separate transaction commits the Closed flag
                                            // before the transfer steps open the entity again.
                                            using (Transaction Tr = Doc.TransactionManager.StartTransaction())
                                            {
                                                Polyline CPoly = Tr.GetObject(targetpoly.Id, OpenMode.ForWrite) as Polyline;
                                                CPoly.Closed = true;
                                                Tr.Commit();
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            // Counts targets that reached the transfer steps; the summary compares
                            // this count with the whole selection.
                            loopval++;
                            // The target moves to the source's layer name as written on the
                            // source, then takes its color index.
                            commandFunctions.ChangeEntityLayerColor(Doc, objid1, (BDObj as Entity).Layer, basecolor);
                            User_SyroRios.TransferXRecord_Valvanix(BDObj, DBobj1, true);
                            // SetOldXrecord runs after the transfer, with the data-type table read
                            // at the start, so it processes the entries just copied.
                            commandFunctions.SetOldXrecord(Entity1, Doc, Entity1.Layer, dicDatatype);
                            if (Entity1 is Polyline)
                            {
                                using (Transaction Tr = Doc.TransactionManager.StartTransaction())
                                {
                                    // Entity1 was obtained outside this transaction, so it is
                                    // reopened for write before its linetype and lineweight
                                    // change.
                                    Entity1 = Tr.GetObject(Entity1.ObjectId, OpenMode.ForWrite) as Entity;
                                    commandFunctions.ChangeLineStyle((BDObj as Entity).LinetypeId, Entity1, Doc);
                                    Entity1.LineWeight = (BDObj as Entity).LineWeight;
                                    Tr.Commit();
                                }
                            }
                        }
                    }
                    Doc.Editor.WriteMessage("\n Processing...:" + loopval.ToString() + " Entities Data transfer Out " + MultipleId.Count.ToString());
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Written after the try/catch, so it also appears after an exception; the early
            // returns inside the try skip it.
            Doc.Editor.WriteMessage("\n Xrecord transfored successfully...");
        }
        #endregion
        /// <summary>
        /// Finds acad.lin on the AutoCAD support path and loads every linetype it defines into the
        /// active drawing. Errors while loading are logged by the inner catch, so the editor
        /// messages in the outer catch report only failures of the FindFile lookup, such as the
        /// file not being on the search path.
        /// </summary>
        public static void LoadLinetypes()
        {
            LogManager.LogMessage("Load Linetypes","");
            // Get the current document and database
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;


            try
            {
                // FindFile throws when the file cannot be found instead of returning a path, which
                // is why the FileNotFoundInSearchPath case is handled below.
                string res = HostApplicationServices.Current.FindFile("acad.lin", acCurDb, FindFileHint.Default);
                LogManager.LogMessage(" file path:" +res, "");
                if (acCurDb != null)
                {
                    try
                    {
                        // "*" asks for every linetype in the file.
                        acCurDb.LoadLineTypeFile("*", res);
                    }
                    catch (System.Exception ex)
                    {
                        LogManager.LogError(ex, "");
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception Ex)
            {
                LogManager.LogError(Ex, "");
                if (Ex.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFoundInSearchPath)
                    acDocEd.WriteMessage("\nCould not find file \"{0}\".", "acad.lin");
                else if (Ex.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.DuplicateKey)
                    acDocEd.WriteMessage("\nCannot load already defined linetypes.");
                else
                    acDocEd.WriteMessage("\nException: {0}", Ex.Message);
            }
            catch (System.Exception ex)
            {
                LogManager.LogError(ex, "");
            }
        }
        #region Toolbar shortcuts
        [CommandMethod("LoadTools", CommandFlags.Session)]
        public void SyroRioload()
        {
            try
            {
           
               // Runs the same steps as Valvanix. Pocfind logs its own errors, so this message box
               // only sees what escapes it.
               Pocfind();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        #region on off
        //GIS on off
        public void SetImageForValvanixOn()
        {

            // Sets the ValvanixLayersOnOff button to Bulb_On and its help text to "Switch On Gis
            // Layers", whatever its current image, and finds the button the same way
            // SetImageForButton does. It is used when the non-GIS toggle hides the other layers
            // and shows the configured ones, so the GIS button matches what is visible.
            try
            {
                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                try
                {
                    AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                    if (oToolbars == null)
                        return;
                    AcadToolbarItem assocmenuItem = null;
                    // Now set the button image
                    string buttonname = string.Empty;

                    // As in SetImageForButton, index 7 is tried first when the toolbar has more
                    // than seven items.
                    if (oToolbars.Count > 7)
                    {

                        assocmenuItem = oToolbars.Item(7);
                        buttonname = assocmenuItem.Name.ToLower();

                    }
                    if (buttonname != "ValvanixLayersOnOff".ToLower())
                    {
                        for (int i = 0; i < oToolbars.Count; i++)
                        {
                            buttonname = (oToolbars.Item(i)).Name.ToLower();
                            if (buttonname != "ValvanixLayersOnOff".ToLower())
                                continue;
                            else
                            {
                                assocmenuItem = oToolbars.Item(i);
                                break;
                            }
                        }
                    }
                    if (assocmenuItem != null)
                    {
                        // Both bitmap slots get Bulb_On, without checking the current image.
                        assocmenuItem.SetBitmaps(Path.GetTempPath() + "Bulb_On.bmp", Path.GetTempPath() + "Bulb_On.bmp");
                        if (buttonname == "ValvanixLayersOnOff".ToLower())
                        {
                            for (int i = 0; i < oToolbars.Count; i++)
                            {
                                buttonname = (oToolbars.Item(i)).Name.ToLower();
                                if (buttonname != "ValvanixLayersOnOff".ToLower())
                                    continue;
                                else
                                {
                                    (oToolbars.Item(i)).HelpString = "Switch On Gis Layers";
                                    break;
                                }
                            }
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Forces the Non-ValvanixLayersOnOff button to GIS_RedFlag with the "Switch On Non-Gis
        /// Layers" help text, locating it as SetImageForNonValvanixLayerButton does: index 2 first,
        /// then by name. Failures inside the inner try are discarded without a message; only errors
        /// while getting the menu group are shown.
        /// </summary>
        public void SetImageForNonValvanixLayerON()
        {

            try
            {
                AcadMenuGroups oMenuGroups = (AcadMenuGroups)Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups;
                AcadApplication oAcadApp = (AcadApplication)Application.AcadApplication;
                AcadMenuGroup oGroup = oAcadApp.MenuGroups.Item(0);
                try
                {
                    AcadToolbar oToolbars = oGroup.Toolbars.Item("SyroRioBars");
                    if (oToolbars == null)
                        return;
                    AcadToolbarItem assocmenuItem = null;
                    // Now set the button image
                    string buttonname = string.Empty;

                    if (oToolbars.Count > 7)
                    {

                        assocmenuItem = oToolbars.Item(2);
                        buttonname = assocmenuItem.Name.ToLower();

                    }
                    if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                    {
                        for (int i = 0; i < oToolbars.Count; i++)
                        {
                            buttonname = (oToolbars.Item(i)).Name.ToLower();
                            if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                                continue;
                            else
                            {
                                assocmenuItem = oToolbars.Item(i);
                                break;
                            }
                        }
                    }
                    if (assocmenuItem != null)
                    {
                        assocmenuItem.SetBitmaps(Path.GetTempPath() + "GIS_RedFlag.bmp", Path.GetTempPath() + "GIS_RedFlag.bmp");
                        if (buttonname == "Non-ValvanixLayersOnOff".ToLower())
                        {
                            for (int i = 0; i < oToolbars.Count; i++)
                            {
                                buttonname = (oToolbars.Item(i)).Name.ToLower();
                                if (buttonname != "Non-ValvanixLayersOnOff".ToLower())
                                    continue;
                                else
                                {
                                    (oToolbars.Item(i)).HelpString = "Switch On Non-Gis Layers";
                                    break;
                                }
                            }

                        }

                    }
                }
                catch
                {
                }
            }

            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        #endregion
        #endregion
    }

}
