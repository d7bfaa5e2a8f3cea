/*
 * Adds a docked toolbar and a command-end hook to AutoCAD for a set of data-capture tools. When
 * AutoCAD loads the assembly, Initialize subscribes LoadTool to document creation. LoadTool then
 * hooks MdiActiveDocumentCommandEndedRotate to the active drawing's CommandEnded event, reads
 * layer and field tables from an Excel workbook beside the assembly, builds feature class layers,
 * rebuilds the toolbar through SyroRiobars and calls Commands.Pocfind. After a ROTATE or
 * PROPERTIES command, the command-end hook rewrites the ANGLE entry in a block's Xrecord so it
 * matches the block's rotation. Two further commands, NL and AddAppEvent, load another assembly by
 * path and reattach the document-created handler.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;



namespace LANLEFEN
{
    /// <summary>
    /// Implements IExtensionApplication, so AutoCAD calls Initialize when the assembly is loaded
    /// and Terminate at shutdown; the class keeps no fields, and all of its state lives in the
    /// event subscriptions and the toolbar it creates.
    /// </summary>
    public class clsToolBar : IExtensionApplication
    {
        /// <summary>
        /// Only subscribes LoadTool here; the toolbar itself is built later, once for each created
        /// document. Any exception while subscribing is swallowed, so a failed subscription leaves
        /// the assembly loaded with no toolbar and no message.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Drawings that are already open at this point raise no DocumentCreated event, so
                // LoadTool first runs for the next drawing that is created or opened.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += LoadTool;

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Command NL asks for an assembly path and loads that assembly into the running AutoCAD
        /// process. The prompt's message is this assembly's own full path, and spaces are allowed
        /// so that paths containing spaces can be typed in full.
        /// </summary>
        [CommandMethod("NL")]
        public static void NetLoad()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;
            PromptStringOptions pr = new PromptStringOptions(Assembly.GetExecutingAssembly().Location.ToString())
            {
                AllowSpaces = true
            };
            PromptResult result = ed.GetString(pr);

            // Cancelling returns without loading anything. An empty entry still reaches LoadFrom,
            // which throws on an empty path, and that error is then written to the command line.
            if (result.Status == PromptStatus.OK)
            {
                try
                {
                    Assembly.LoadFrom(result.StringResult);
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage("\nCannot load {0}: {1}", result.StringResult, ex.Message);
                }
            }
        }


        /// <summary>
        /// Handles CommandEnded for the drawing that LoadTool attached it to, and reads the active
        /// document to find the objects the finished command worked on.
        /// </summary>
        private static void MdiActiveDocumentCommandEndedRotate(object sender, CommandEventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // ToUpper makes the comparison case-insensitive, and GlobalCommandName is the
            // untranslated command name, so localized command names still match.
            if (e.GlobalCommandName.ToUpper() == "ROTATE" || e.GlobalCommandName.ToUpper() == "PROPERTIES")
            {
                // SelectPrevious returns the objects the command worked on. Only the first is used;
                // when the command worked on none, nothing is done.
                PromptSelectionResult previous = doc.Editor.SelectPrevious();
                if (previous.Status != PromptStatus.OK)
                    return;
                Entity acEnt = commandFunctions.ObjectIdToDbObject(doc, previous.Value[0].ObjectId) as Entity;
                // The layer table is read anew from User_SyroRios.ExcelPath after every matching
                // command instead of being cached. Only entities whose layer name is a key in that
                // table are changed.
                Dictionary<string, List<string>> DicLayers = commandFunctions.DicLayerInfo(User_SyroRios.ExcelPath);
                if (DicLayers.ContainsKey(acEnt.Layer))
                {
                    if (acEnt is BlockReference)
                    {
                        double roduble = ((BlockReference)acEnt).Rotation;
                        List<string> Newxrec = new List<string>();

                        // Xrecord entries are looked up under the entity's layer name and handled
                        // as "key|value" strings. An empty list means there is nothing to update,
                        // and then no Xrecord is written.
                        var xrec = commandFunctions.GetXrecord(acEnt, acEnt.Layer);
                        if (xrec.Count > 0)
                        {

                            foreach (string fld in xrec)
                            {
                                string fldnew = fld;
                                // Only the text before the first '|' is taken as the key. An ANGLE
                                // entry is rebuilt whole, so anything after a second '|' is
                                // dropped: "Angle|12|deg" becomes "Angle|90" for a rotation of
                                // π/2. All other entries are copied unchanged.
                                string[] fldSplit = fld.Split('|');
                                string XrecKey = fldSplit[0];
                                if (XrecKey.ToUpper() == "ANGLE")
                                {
                                    // Rotation is held in radians and stored in degrees, rounded
                                    // to four decimals: π/2 gives 90, and 0.5 rad gives
                                    // 28.64788976…, stored as 28.6479.
                                    fldnew = XrecKey + "|" + (Math.Round(roduble * 180.0 / Math.PI, 4));
                                }
                                Newxrec.Add(fldnew);
                            }
                            // The rebuilt list keeps the original order and is written back under
                            // the same layer-named key. SetOldXrecord, which receives the
                            // field-type table, runs only after the new list has been written.
                            commandFunctions.AddXRecord(acEnt, acEnt.Layer, Newxrec, true, DxfCode.Text);
                            commandFunctions.SetOldXrecord(acEnt, doc, acEnt.Layer, User_SyroRios.DicDataType);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Nothing is undone here: the DocumentCreated and CommandEnded handlers stay attached, and
        /// the toolbar stays in place.
        /// </summary>
        public void Terminate()
        {

        }

        [CommandMethod("AddAppEvent")]
        public void AddAppEvent()
        {
            // The handler is taken off first, so LoadTool runs once for every new drawing however
            // often this is called, and also after Initialize has added it.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated -= LoadTool;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += LoadTool;
        }



        /// <summary>
        /// Runs for each DocumentCreated event but works on MdiActiveDocument, not on the document
        /// passed with the event. When no drawing is active, it does nothing.
        /// </summary>
        private static void LoadTool(object sender, EventArgs e)
        {
            try
            {

                LogManager.LogMessage("start Load tool on Document ready event", "");
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    // Adds the rotate hook to the active drawing, so later ROTATE or PROPERTIES
                    // commands in that drawing trigger the Xrecord angle update.
                    doc.CommandEnded += MdiActiveDocumentCommandEndedRotate;
                    string prefix = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // The workbook is expected in a Configuration folder beside the loaded
                    // assembly. The rotate hook reads its workbook path from
                    // User_SyroRios.ExcelPath, not from this local value.
                    string excelPath = prefix + @"\Configuration\VALVANIX_CADTemplate_Configuration.xlsx";
                    LogManager.LogMessage("Get Layers info form excel config file ", "");
                    Dictionary<string, List<string>> dicLayerInfo = commandFunctions.DicLayerInfo(excelPath);// To get Layers info like Subtype,CGatregoryfrom excel sheet
                    LogManager.LogMessage("Get Fields info form excel config file ", "");
                    // Both tables are read before CreateFeatureClass, which takes them as its
                    // inputs. Any exception while reading them skips the feature classes, the
                    // toolbar and Pocfind.
                    Dictionary<string, Dictionary<string, List<string>>> dicDatatype = commandFunctions.DataTypeVal(excelPath);//To get details regarding each field like mandatory list etc..

                    LogManager.LogMessage("Create Feature Class layers ", "");
                    CreateFeature.CreateFeatureClass(dicLayerInfo, dicDatatype);//This function will create Feature class layers

                    LogManager.LogMessage("Call Toolbar", "");
                    // The toolbar is rebuilt for every new drawing. SyroRiobars first deletes any
                    // bar of the same name, so repeated runs replace that bar rather than adding
                    // beside it.
                    SyroRiobars();// Will create madeup toolbar

                    LogManager.LogMessage("Load Tool panel", "");
                    Commands.Pocfind();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while loading, including exceptions not caught inside
                // SyroRiobars, ends here as a message box instead of escaping the event
                // handler.
                MessageBox.Show("Unable to load SYRORIOBAR. \n error:" + ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        /// <summary>
        /// Builds the toolbar through the COM interop API. It removes an existing SyroRioBars bar
        /// from the first menu group, adds a new bar with eight buttons, writes the button images
        /// to the temp folder, assigns them, and docks the bar at the top. Only AutoCAD runtime
        /// exceptions are caught here; any other exception passes to the caller.
        /// </summary>
        public static void SyroRiobars()
        {
            try
            {
                Autodesk.AutoCAD.Interop.AcadMenuGroups oMenuGroups = Autodesk.AutoCAD.ApplicationServices.Application.MenuGroups as Autodesk.AutoCAD.Interop.AcadMenuGroups;
                Autodesk.AutoCAD.Interop.AcadApplication oAcadApp = (Autodesk.AutoCAD.Interop.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                // Item(0) is the first loaded menu group, and the toolbar is added to that group
                // whichever group it is.
                Autodesk.AutoCAD.Interop.AcadMenuGroup thisGroup = oAcadApp.MenuGroups.Item(0);

                try
                {
                    try
                    {
                        // Item throws when no bar of that name exists. The empty catch turns that
                        // into a no-op, and the finally block adds the new bar in either case.
                        thisGroup.Toolbars.Item("SyroRioBars").Delete();//delete bar if present
                    }
                    catch { }
                }
                finally
                {
                    Autodesk.AutoCAD.Interop.AcadToolbar toolbar = thisGroup.Toolbars.Add("SyroRioBars");//toolbarname

                    Autodesk.AutoCAD.Interop.AcadToolbarItem tbi2, tbi3, tbi4, tbi5, tbi6, tbi7, tbi8, tbi9;

                    //createImages
                    System.Windows.Forms.PictureBox pb_Load = new System.Windows.Forms.PictureBox();
                    // The PictureBoxes only carry the resource images to the Save calls below and
                    // are disposed right after.
                    pb_Load.Image = LANLEFEN.MyResource.Load;

                    System.Windows.Forms.PictureBox pb_Layers = new System.Windows.Forms.PictureBox();
                    pb_Layers.Image = LANLEFEN.MyResource.NonValvanixLayers;
                    System.Windows.Forms.PictureBox pb_NonValvanixLayers = new System.Windows.Forms.PictureBox();
                    pb_NonValvanixLayers.Image = LANLEFEN.MyResource.Layers;

                    System.Windows.Forms.PictureBox pb_AttributeEdit = new System.Windows.Forms.PictureBox();
                    pb_AttributeEdit.Image = LANLEFEN.MyResource.AttributeEdit;


                    System.Windows.Forms.PictureBox pb_DataTransfor = new System.Windows.Forms.PictureBox();
                    pb_DataTransfor.Image = LANLEFEN.MyResource.DataTransfor;
                    System.Windows.Forms.PictureBox pb_Layout = new System.Windows.Forms.PictureBox();
                    pb_Layout.Image = LANLEFEN.MyResource.Layout;

                    System.Windows.Forms.PictureBox pb_LinearBreak = new System.Windows.Forms.PictureBox();
                    pb_LinearBreak.Image = LANLEFEN.MyResource.LinearBreak;

                    System.Windows.Forms.PictureBox pb_ZoomHandle = new System.Windows.Forms.PictureBox();
                    pb_ZoomHandle.Image = LANLEFEN.MyResource.ZoomHandle1;

                    System.Windows.Forms.PictureBox pb_Bulb_Off = new System.Windows.Forms.PictureBox();
                    pb_Bulb_Off.Image = LANLEFEN.MyResource.Bulb_Off;
                    System.Windows.Forms.PictureBox pb_Bulb_On = new System.Windows.Forms.PictureBox();
                    pb_Bulb_On.Image = LANLEFEN.MyResource.Bulb_On;
                    System.Windows.Forms.PictureBox pb_GIS_BlackFlag = new System.Windows.Forms.PictureBox();
                    pb_GIS_BlackFlag.Image = LANLEFEN.MyResource.GIS_BlackFlag;
                    System.Windows.Forms.PictureBox pb_GIS_RedFlag = new System.Windows.Forms.PictureBox();
                    pb_GIS_RedFlag.Image = LANLEFEN.MyResource.GIS_RedFlag;

                    //create image files
                    try
                    {
                        // Path.GetTempPath ends with a separator, so plain concatenation gives a
                        // valid file path. Each file is written only when it is absent, so images
                        // left in the temp folder by an earlier run are reused as they are and are
                        // not refreshed from the resources.
                        if (!File.Exists(Path.GetTempPath() + "Load.bmp"))
                            pb_Load.Image.Save(Path.GetTempPath() + "Load.bmp");

                        if (!File.Exists(Path.GetTempPath() + "Layers.bmp"))
                            pb_Layers.Image.Save(Path.GetTempPath() + "Layers.bmp");

                        if (!File.Exists(Path.GetTempPath() + "NonValvanixLayers.bmp"))
                            pb_NonValvanixLayers.Image.Save(Path.GetTempPath() + "NonValvanixLayers.bmp");

                        if (!File.Exists(Path.GetTempPath() + "AttributeEdit.bmp"))//Attribute Edit
                            pb_AttributeEdit.Image.Save(Path.GetTempPath() + "AttributeEdit.bmp");

                        if (!File.Exists(Path.GetTempPath() + "DataTransfor.bmp"))
                            pb_DataTransfor.Image.Save(Path.GetTempPath() + "DataTransfor.bmp");

                        if (!File.Exists(Path.GetTempPath() + "LinearBreak.bmp"))
                            pb_LinearBreak.Image.Save(Path.GetTempPath() + "LinearBreak.bmp");

                        if (!File.Exists(Path.GetTempPath() + "ZoomHandle.bmp"))
                            pb_ZoomHandle.Image.Save(Path.GetTempPath() + "ZoomHandle.bmp");

                        if (!File.Exists(Path.GetTempPath() + "Layout.bmp"))
                            pb_Layout.Image.Save(Path.GetTempPath() + "Layout.bmp");

                        if (!File.Exists(Path.GetTempPath() + "Bulb_Off.bmp"))
                            pb_Bulb_Off.Image.Save(Path.GetTempPath() + "Bulb_Off.bmp");

                        if (!File.Exists(Path.GetTempPath() + "Bulb_On.bmp"))
                            pb_Bulb_On.Image.Save(Path.GetTempPath() + "Bulb_On.bmp");

                        if (!File.Exists(Path.GetTempPath() + "GIS_BlackFlag.bmp"))
                            pb_GIS_BlackFlag.Image.Save(Path.GetTempPath() + "GIS_BlackFlag.bmp");

                        if (!File.Exists(Path.GetTempPath() + "GIS_RedFlag.bmp"))
                            pb_GIS_RedFlag.Image.Save(Path.GetTempPath() + "GIS_RedFlag.bmp");

                    }
                    finally
                    {
                        // This block runs even when a Save throws. The PictureBoxes are disposed
                        // and the buttons are still added, but the exception then leaves the
                        // method before Dock runs.
                        pb_Load.Dispose();
                        pb_Layers.Dispose();
                        pb_NonValvanixLayers.Dispose();
                        pb_AttributeEdit.Dispose();
                        pb_DataTransfor.Dispose();
                        pb_LinearBreak.Dispose();
                        pb_ZoomHandle.Dispose();
                        pb_Layout.Dispose();
                        pb_Bulb_Off.Dispose();
                        pb_Bulb_On.Dispose();
                        pb_GIS_BlackFlag.Dispose();
                        pb_GIS_RedFlag.Dispose();
                        // The first argument is the button's position, from 0 at the left to 7.
                        // The last argument is the macro sent on a click, and its trailing space
                        // ends the command name as Enter would.
                        tbi8 = toolbar.AddToolbarButton(0, "Load VALVANIX CAD data capture tools",
                                               "Load VALVANIX CAD data capture tools", "LoadTools ");
                        tbi9 = toolbar.AddToolbarButton(1, "Non-ValvanixLayersOnOff",
                                               "Turn ON OFF Non-GIS layers", "NonLayOnOff ");

                        tbi7 = toolbar.AddToolbarButton(2, "ValvanixLayersOnOff",
                                               "Turn ON OFF VALVANIX GIS layers", "LayOnOff ");

                        tbi2 = toolbar.AddToolbarButton(3, "Edit Attributes",
                                               "Edit Selected Entity Attributes", "EditXrec ");

                        tbi5 = toolbar.AddToolbarButton(4, "Data transfer",
                                               "Transfer Attributes within same subtype", "DataTrans ");

              
                        tbi6 = toolbar.AddToolbarButton(5, "Break Linear",
                              "Break Lines without losing attributes", "BrkXrec ");


                        tbi3 = toolbar.AddToolbarButton(6, "Zoom to Handle", "Enter Handle and Navigate to entity",
                             "Z2H ");
                        tbi4 = toolbar.AddToolbarButton(7, "EnterLayoutInformation",
                                                          "Update DRG No & Revision History ",
                                                          "RetriveData ");
                        // Bitmaps are assigned only when Layers.bmp is present in the temp folder.
                        // Each button uses the same file for both its small and its large image.
                        if (File.Exists(Path.GetTempPath() + "Layers.bmp") || File.Exists(Path.GetTempPath() + "Layers.bmp"))
                        {
                            tbi8.SetBitmaps(Path.GetTempPath() + "Load.bmp",
                                            Path.GetTempPath() + "Load.bmp");
                            tbi2.SetBitmaps(Path.GetTempPath() + "AttributeEdit.bmp",
                                                Path.GetTempPath() + "AttributeEdit.bmp");
                            tbi5.SetBitmaps(Path.GetTempPath() + "DataTransfor.bmp",
                                                Path.GetTempPath() + "DataTransfor.bmp");
                            tbi6.SetBitmaps(Path.GetTempPath() + "LinearBreak.bmp",
                                Path.GetTempPath() + "LinearBreak.bmp");

                            tbi3.SetBitmaps(Path.GetTempPath() + "ZoomHandle.bmp",
                                           Path.GetTempPath() + "ZoomHandle.bmp");
                            tbi4.SetBitmaps(Path.GetTempPath() + "Layout.bmp",
                                               Path.GetTempPath() + "Layout.bmp");
                            // The parity of Commands.val picks the layer-toggle icon: an even
                            // value shows Bulb_Off and an odd one shows Bulb_On, so 3 gives
                            // Bulb_On. A negative odd value leaves remainder -1 and also picks
                            // Bulb_On.
                            if ((Commands.val % 2) == 0)
                            {
                                tbi7.SetBitmaps(Path.GetTempPath() + "Bulb_Off.bmp",
                                               Path.GetTempPath() + "Bulb_Off.bmp");
                            }
                            else
                            {
                                tbi7.SetBitmaps(Path.GetTempPath() + "Bulb_On.bmp",
                                   Path.GetTempPath() + "Bulb_On.bmp");
                            }
                            // Commands.Fval picks the non-GIS toggle icon the same way: an even
                            // value gives GIS_BlackFlag and an odd value gives GIS_RedFlag.
                            if ((Commands.Fval % 2) == 0)
                            {
                                tbi9.SetBitmaps(Path.GetTempPath() + "GIS_BlackFlag.bmp",
                                               Path.GetTempPath() + "GIS_BlackFlag.bmp");
                            }
                            else
                            {
                                tbi9.SetBitmaps(Path.GetTempPath() + "GIS_RedFlag.bmp",
                                   Path.GetTempPath() + "GIS_RedFlag.bmp");
                            }
                        }
                    }
                    // Docking happens last, after every button and image has been set.
                    toolbar.Dock(Autodesk.AutoCAD.Interop.Common.AcToolbarDockStatus.acToolbarDockTop);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                // Runtime exceptions from the menu-group and toolbar calls appear here as a
                // message box, and the method then returns normally, so LoadTool goes on to call
                // Pocfind.
                MessageBox.Show(e.Message, "VALVANIX Toolbar");
            }
        }
    }
}
