/*
 * Code behind an AutoCAD side panel that builds feature tabs from a configuration workbook and
 * lets the user draw new features or convert drawn entities into features. On load and on Update,
 * each layer entry becomes a tree node in a tab named by its value[1], optionally filtered by
 * submission type, and a Validations tab is added after them. Clicking a leaf node either starts
 * drawing (PLINE for polygons and polylines, a point prompt for blocks) or converts the single
 * pre-selected entity, then opens FrmXrecord for attributes. Much state lives in static fields:
 * dictionaries read from the workbook when the type is first used, the current layer, the
 * pre-selected entity and the last handled entity, which the command-event handlers read after
 * PLINE finishes. Kept blocks are rotated to the polyline under them and may split it according to
 * SplitRule rows.
 */
#region Using directives
using System;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using OfficeOpenXml;
using OfficeOpenXml.ConditionalFormatting;
using System.Reflection;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.ComponentModel;
using System.Diagnostics;
#endregion
namespace LANLEFEN
{
    public partial class User_SyroRios : UserControl
    {
        #region Public Void
        /// <summary>
        /// Set true by PlaceEntity at the start of each placement or conversion; no method of this
        /// class sets it back to false.
        /// </summary>
        public static bool checkplaceEntity = false;
        /// <summary>
        /// Block name and folder of the last point feature chosen in PlaceEntity; the PLACEPOINT
        /// end handler reads both and tests them for emptiness.
        /// </summary>
        public static string PlaceBlkName;
        public static string PlaceBlkPath;
        /// <summary>
        /// Text of the last clicked tree node, stored before any placement starts; a node with
        /// empty text ends the click handler at that point.
        /// </summary>
        public static string NodeInfo = String.Empty;
        /// <summary>
        /// Rotation in radians last worked out for a placed block: GetSegAng sets it right after
        /// insertion, and AngBreakLeaners overwrites it when a split rule applies.
        /// </summary>
        public static double BlockAng = 0;
        /// <summary>
        /// The last entity already given attributes, or the last one before PLINE started. The
        /// finishers compare against it so a repeated command event, or a PLINE that drew nothing,
        /// does not open the form for an entity that is not new.
        /// </summary>
        public static ObjectId lstObjId;
        /// <summary>
        /// Id of the one entity pre-selected when a tree node was clicked; ObjectId.Null makes
        /// PlaceEntity draw a new entity instead of converting. When the selection was a Line, the
        /// id of the polyline that replaces it is stored here.
        /// </summary>
        public static ObjectId selectObj = ObjectId.Null;
        /// <summary>
        /// Entity, layer and colour index captured at the click, so FunctionForPlacePolygon can
        /// give the entity its old layer and colour back when a polygon is refused.
        /// </summary>
        public static Entity SelectEnt = null;
        public static string SelectEntLay = string.Empty;
        public static int SelectEntint = 0;
        /// <summary>
        /// The feature tabs stay hidden on load while any of these three values is empty;
        /// SelectLfStatus is filled from the submission-type combo box.
        /// </summary>
        public static string SelectLfStatus = string.Empty;
        public static string SelectDwgNum = string.Empty;
        public static string SelectRevnum = string.Empty;
        /// <summary>
        /// Folder of the running assembly; the configuration workbook and the block drawings are
        /// looked up below it.
        /// </summary>
        public static string path_dll = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static string ExcelPath = path_dll + @"\Configuration\VALVANIX_CADTemplate_Configuration.xlsx";
        /// <summary>
        /// Ends with a backslash, so a block name and .dwg are appended directly: block GATE
        /// becomes Blocks\GATE.dwg under the assembly folder.
        /// </summary>
        private static string BlkPat = path_dll + @"\Blocks\";
        public static Point3d pnt;
        /// <summary>
        /// Starts as the CLAYER value when the type is initialised; PlaceEntity later sets it to
        /// the feature layer and AngBreakLeaners to the placed block's layer. It titles the
        /// attribute form after PLINE and is the key looked for among an entity's record keys.
        /// </summary>
        private static string CurLay = Convert.ToString(Application.GetSystemVariable("CLAYER"));
        /// <summary>
        /// Static initialisers run in the order written, the first time the type is used, and each
        /// of these reads the workbook. DicDoms is built from DicDataType and DicDominInfo, so it
        /// has to stay below them; moved above, it would receive null dictionaries.
        /// </summary>
        public static Dictionary<string, List<string>> DicFeatInfo = commandFunctions.DicLayerInfo(ExcelPath);
        /// <summary>
        /// Both come from the SplitRule sheet: DicSpltInfo keeps one value per key, while
        /// LstSpiltVals keeps every row per key as a pipe-joined rule string that AngBreakLeaners
        /// matches.
        /// </summary>
        public static Dictionary<string, string> DicSpltInfo = DicSplitInfo(ExcelPath);
        public static Dictionary<string, List<string>> LstSpiltVals = Dicsplit(ExcelPath);
        public static Dictionary<string, List<string>> DicDominInfo = commandFunctions.DicDomins(ExcelPath);
        public static Dictionary<string, Dictionary<string, List<string>>> DicDataType = commandFunctions.DataTypeVal(ExcelPath);
        public static Dictionary<string, Dictionary<string, List<string>>> DicDoms = commandFunctions.DicForDomians(DicDataType, DicDominInfo);
        public static string CurrentCmd = string.Empty;
        /// <summary>
        /// True only while PlacePointFeatureForReplace has its form open.
        /// </summary>
        public static bool _IsreplaceBlkcheck = false;
        /// <summary>
        /// Filled only by GetCurrTabPage from the selected tab and a TabControl nested in it.
        /// </summary>
        private string mainToolType = string.Empty;
        private string toolSubType = string.Empty;
        private TabPage CurrPage = null;
        #endregion
        #region Constructor
        /// <summary>
        /// InitializeComponent wires UserSyroRiosLoad to Load; the feature tabs are built there,
        /// not here.
        /// </summary>
        public User_SyroRios()
        {
            InitializeComponent();
        }
        #endregion
        #region private void
        /// <summary>
        /// Builds the tabs from every layer entry with no submission-type filter and fills the
        /// combo box with the values returned by ReadHeaderForLfCyclr.
        /// </summary>
        private void UserSyroRiosLoad(object sender, EventArgs e)
        {
            // Removes tabFeat, the only designer page, together with ParentTrView on it;
            // SetLayinTreeView still clears that view's nodes before adding the generated pages.
            DewatabControl.TabPages.Clear();
            Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            SetLayinTreeView(DicFeatInfo, DewatabControl, ParentTrView);
            // Items are added in list order; an empty list leaves the combo empty, so unless text
            // is typed, Update reports that no submission type is chosen.
            List<string> GetAsbuiltsubStatetally=commandFunctions.ReadHeaderForLfCyclr();
            combLfCycle.Items.Clear();
            if (GetAsbuiltsubStatetally.Count > 0)
            {
                for (int i = 0; i < GetAsbuiltsubStatetally.Count; i++)
                {
                    combLfCycle.Items.Add(GetAsbuiltsubStatetally[i]);
                }
            }
            // The tab control stays hidden until all three values are set; btnUpd_Click is what
            // makes it visible again.
            if (SelectLfStatus == string.Empty || SelectDwgNum == string.Empty || SelectRevnum == string.Empty)
            {
                DewatabControl.Visible = false;
            }
        }
        /// <summary>
        /// Stores the selected tab's text in mainToolType and, for each TabControl placed directly
        /// in that tab, its selected page and text; with several nested controls the last one wins.
        /// With no tab selected, SelectedTab is null and the first line throws.
        /// </summary>
        private void GetCurrTabPage(TabControl tCon)
        {
            mainToolType = tCon.SelectedTab.Text;
            int tCount = tCon.SelectedTab.Controls.Count;
            for (int i = 0; i < tCount; i++)
            {
                Control ctrl = tCon.SelectedTab.Controls[i];
                TabControl tcTemp = ctrl as TabControl;
                if (tcTemp == null)
                {
                    continue;
                }
                CurrPage = tcTemp.SelectedTab;
                toolSubType = tcTemp.SelectedTab.Text;
            }
        }
        /// <summary>
        /// Layer table fields: value[4] is the colour index (text before the first '|'), value[6]
        /// the linetype name and value[7] the lineweight text. A value that fails conversion ends
        /// the loop in the catch, so layers after it are not processed.
        /// </summary>
        public static void CreateLayers(Dictionary<string, List<string>> LayNames, Document Docmt)
        {
            try
            {
                // The layer edits are made from panel events, so the document is locked first; the
                // using releases the lock even when a value fails and the catch runs.
                using (DocumentLock docLock = Docmt.LockDocument())
                {
                    if (LayNames.Count > 0)
                    {
                        Docmt.Editor.WriteMessage("\r CreateLayers.....:");
                        LogManager.LogMessage("Call Application DoEvents ", "");
                        // Lets the panel process pending messages, so the status line written just
                        // above can appear before the loop starts.
                        System.Windows.Forms.Application.DoEvents();
                        LogManager.LogMessage("End Application DoEvents ", "");
                        foreach (var lay in LayNames.Keys)
                        {
                            // Each key is created and then styled. Example: value[4] "3|x" gives
                            // colour index 3 after the split and Convert.ToInt16, and value[7]
                            // "0.25" gives LineWeight025 through GetAcadLineWeight.
                            commandFunctions.CreateLayer(lay);
                            List<string> vals = LayNames[lay];
                            string ColorIndx = vals[4].Split('|')[0];
                            ObjectId LineTypeObjID = commandFunctions.LineTypeObjId(vals[6], Docmt.Database);
                            commandFunctions.ChangeLayerColor(lay, Convert.ToInt16(ColorIndx), GetAcadLineWeight(vals[7]), LineTypeObjID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Maps the exact text of a lineweight in millimetres to the enum: "0.35" gives
        /// LineWeight035. Matching is by string, so "0.20", "0.250" or "0" reach the default and
        /// give ByLineWeightDefault; the LineWeight000 starting value is always overwritten, since
        /// every path through the switch assigns.
        /// </summary>
        public static LineWeight GetAcadLineWeight(string strLineWeight)
        {
            LineWeight lineW = LineWeight.LineWeight000;

            switch (strLineWeight)
            {
                case "0.05":
                    lineW = LineWeight.LineWeight005;
                    break;
                case "0.09":
                    lineW = LineWeight.LineWeight009;
                    break;
                case "0.13":
                    lineW = LineWeight.LineWeight013;
                    break;
                case "0.15":
                    lineW = LineWeight.LineWeight015;
                    break;
                case "0.18":
                    lineW = LineWeight.LineWeight018;
                    break;
                case "0.2":
                    lineW = LineWeight.LineWeight020;
                    break;
                case "0.25":
                    lineW = LineWeight.LineWeight025;
                    break;
                case "0.3":
                    lineW = LineWeight.LineWeight030;
                    break;
                case "0.35":
                    lineW = LineWeight.LineWeight035;
                    break;
                case "0.4":
                    lineW = LineWeight.LineWeight040;
                    break;
                case "0.5":
                    lineW = LineWeight.LineWeight050;
                    break;
                case "0.53":
                    lineW = LineWeight.LineWeight053;
                    break;
                case "0.6":
                    lineW = LineWeight.LineWeight060;
                    break;
                case "0.7":
                    lineW = LineWeight.LineWeight070;
                    break;
                case "0.8":
                    lineW = LineWeight.LineWeight080;
                    break;
                case "0.9":
                    lineW = LineWeight.LineWeight090;
                    break;
                case "1":
                    lineW = LineWeight.LineWeight100;
                    break;
                case "1.06":
                    lineW = LineWeight.LineWeight106;
                    break;
                case "1.2":
                    lineW = LineWeight.LineWeight120;
                    break;
                case "1.4":
                    lineW = LineWeight.LineWeight140;
                    break;
                case "1.58":
                    lineW = LineWeight.LineWeight158;
                    break;
                case "2":
                    lineW = LineWeight.LineWeight200;
                    break;
                case "2.11":
                    lineW = LineWeight.LineWeight211;
                    break;
                default:
                    lineW = LineWeight.ByLineWeightDefault;
                    break;
            }
            return lineW;
        }
        /// <summary>
        /// Groups layer entries into tabs: value[1] names the tab and value[3] lists subtypes that
        /// become child nodes. Tabs appear in the order their name first occurs among the keys, and
        /// each later key with the same tab name becomes another root node in that tab's tree. The
        /// Validations page is appended last, and only when the dictionary has entries.
        /// </summary>
        public static void SetLayinTreeView(Dictionary<string, List<string>> InfoDic, TabControl Tabcont, TreeView MytView)
        {
            try
            {
                // Tab names already created; Contains here is case-sensitive, while the page
                // lookup below compares upper-cased text.
                List<string> checkSubTypeEnable = new List<string>();
                MytView.Nodes.Clear();
                if (InfoDic.Count > 0)
                {
                    foreach (var lays in InfoDic.Keys)
                    {
                        List<string> vals = InfoDic[lays];
                        if (!checkSubTypeEnable.Contains(vals[1]))
                        {
                            TabPage tp = new TabPage(vals[1]);
                            Tabcont.TabPages.Add(tp);
                            TreeView tr = new TreeView();
                            // The else branch finds this tree again through Controls.Find with the
                            // same name, so both branches depend on it.
                            tr.Name = "ValvanixTreeView";
                            tr.Parent = tp;
                            tr.Dock = DockStyle.Fill;
                            // The handler is static and works only from the clicked node, the
                            // sender tree and static state.
                            tr.NodeMouseClick += new TreeNodeMouseClickEventHandler(trvw_NodeMouseClick);
                            tr.BeginUpdate();
                            TreeNode trNode = tr.Nodes.Add(lays);
                            tr.EndUpdate();
                            // A pipe list in value[3] such as "A|B" adds children A and B; a node
                            // with children is never placed itself, because the click handler
                            // places only nodes without children.
                            if (vals[3] != string.Empty && vals[3] != null)
                            {
                                CreateSubType(vals[3], trNode);
                            }
                            checkSubTypeEnable.Add(vals[1]);
                        }
                        else
                        {
                            // Every page whose text matches the tab name, ignoring case, receives
                            // the node.
                            foreach (TabPage page in Tabcont.TabPages)
                            {
                                if (page.Text.ToUpper() == vals[1].ToUpper())
                                {
                                    Control[] temptr = page.Controls.Find("ValvanixTreeView", true);
                                    TreeView newView = null;
                                    if (temptr.Length != 0)
                                    {
                                        newView = (TreeView)temptr[0];
                                    }
                                    else
                                    {
                                        newView = new TreeView();
                                        newView.Parent = page;
                                        newView.Dock = DockStyle.Fill;
                                    }
                                    newView.BeginUpdate();
                                    TreeNode newtrNode = newView.Nodes.Add(lays);
                                    if (vals[3] != string.Empty && vals[3] != null)
                                    {
                                        CreateSubType(vals[3], newtrNode);
                                    }
                                    newView.EndUpdate();
                                }
                            }

                        }
                    }
                    AddValidation(Tabcont);
                }
            }
            catch (Exception ex)
            {
                // An entry with too few values throws an index error: tabs built so far stay, and
                // no Validations page is added.
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }

        /// <summary>
        /// Same grouping, limited to entries whose value[5] pipe list holds the submission type
        /// exactly, case included: with value[5] "Design|Build", "Build" includes the entry and
        /// "build" leaves it out. A skipped entry adds neither a tab nor a node.
        /// </summary>
        public static void SetLayinTreeView(Dictionary<string, List<string>> InfoDic, TabControl Tabcont, TreeView MytView,string submissionType)
        {
            try
            {
                List<string> checkSubTypeEnable = new List<string>();
                MytView.Nodes.Clear();
                if (InfoDic.Count > 0)
                {
                    foreach (var lays in InfoDic.Keys)
                    {
                        List<string> vals = InfoDic[lays];
                        if (!checkSubTypeEnable.Contains(vals[1]) && vals[5].Split('|').ToList().Contains(submissionType))
                        {
                            TabPage tp = new TabPage(vals[1]);
                            Tabcont.TabPages.Add(tp);
                            TreeView tr = new TreeView();
                            tr.Name = "ValvanixTreeView";
                            tr.Parent = tp;
                            tr.Dock = DockStyle.Fill;
                            tr.NodeMouseClick += new TreeNodeMouseClickEventHandler(trvw_NodeMouseClick);
                            tr.BeginUpdate();
                            TreeNode trNode = tr.Nodes.Add(lays);
                            tr.EndUpdate();
                            if (vals[3] != string.Empty && vals[3] != null)
                            {
                                CreateSubType(vals[3], trNode);
                            }
                            checkSubTypeEnable.Add(vals[1]);
                        }
                        else if (vals[5].Split('|').ToList().Contains (submissionType))
                        {
                            foreach (TabPage page in Tabcont.TabPages)
                            {
                                if (page.Text.ToUpper() == vals[1].ToUpper())
                                {
                                    Control[] temptr = page.Controls.Find("ValvanixTreeView", true);
                                    TreeView newView = null;
                                    if (temptr.Length != 0)
                                    {
                                        newView = (TreeView)temptr[0];
                                    }
                                    else
                                    {
                                        newView = new TreeView();
                                        newView.Parent = page;
                                        newView.Dock = DockStyle.Fill;
                                    }
                                    newView.BeginUpdate();
                                    TreeNode newtrNode = newView.Nodes.Add(lays);
                                    if (vals[3] != string.Empty && vals[3] != null)
                                    {
                                        CreateSubType(vals[3], newtrNode);
                                    }
                                    newView.EndUpdate();
                                }
                            }

                        }
                    }
                    AddValidation(Tabcont);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Appends a page holding a new Validationsfrm on every call, so each rebuild after
        /// TabPages.Clear gets a fresh instance. The new page is the last one, which is why its
        /// Text is set through TabCount - 1.
        /// </summary>
        private static void AddValidation(TabControl Tabcont1)
        {
            Validationsfrm Vali = new Validationsfrm();
            Vali.Dock = DockStyle.Fill;
            TabPage tb = new TabPage();
            tb.Controls.Add(Vali);
            Tabcont1.TabPages.Add(tb);
            Tabcont1.TabPages[Tabcont1.TabCount - 1].Text = "Validations";
        }
        /// <summary>
        /// Runs for clicks on the generated trees. It first reads the pick-first selection: none
        /// means draw a new feature, exactly one means convert it, more than one stops with a
        /// message before anything changes. The tree is disabled while the placement runs,
        /// including any modal form it opens, and enabled again in finally.
        /// </summary>
        private static void trvw_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Document docum = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Reset on every click so a selection from an earlier click does not carry over into
            // this one.
            selectObj = ObjectId.Null;
            PromptSelectionResult pICO = docum.Editor.SelectImplied();
            if (pICO.Status == PromptStatus.OK)
            {
                SelectionSet slSet = pICO.Value;
                ObjectId[] ObjIds = slSet.GetObjectIds();
                if (ObjIds.Length > 1)
                {
                    MessageBox.Show("Select only one feature", "VALVANIX Toolbar");
                    return;
                }
                selectObj = ObjIds[0];
                ObjectId objetId = selectObj;
                SelectEnt = commandFunctions.ObjectIdToDbObject(docum, selectObj) as Entity;
                SelectEntLay = SelectEnt.Layer;
                SelectEntint = SelectEnt.ColorIndex;
            }
            TreeView treeview = sender as TreeView;
            try
            {
                treeview.Enabled = false;
                NodeInfo = e.Node.Text;
                Editor edi = docum.Editor;
                string pickname = string.Empty;
                if (NodeInfo != string.Empty)
                {
                    treeview.SelectedNode = e.Node;
                    treeview.Focus();
                    edi?.WriteMessage("\n Selected Feature is:" + NodeInfo);
                    // Only leaves are placed. CheckSubtype refuses a layer key whose value[2]
                    // starts with a subtype different from the layer name, and the child count
                    // refuses any node with children. Example: clicking child GATE under layer
                    // node VALVE gives laynam VALVE and NodeInfo GATE.
                    if (!CheckSubtype(DicFeatInfo, NodeInfo) && e.Node.Nodes.Count == 0)
                    {
                        string laynam = "";
                        if (e.Node.Parent != null)
                        {
                            laynam = e.Node.Parent.Text;
                        }
                        else
                        {
                            laynam = e.Node.Text;
                        }
                        if (DicFeatInfo.ContainsKey(laynam))
                            pickname = NodeInfo;
                        else
                            pickname = e.Node.Parent.Text;
                        edi?.WriteMessage("");
                        // CheckLayer runs before PlaceEntity because PlaceEntity makes laynam the
                        // current layer as its first step.
                        CheckLayer(laynam);
                        PlaceEntity(laynam, DicFeatInfo, NodeInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            finally
            {
                treeview.Enabled = true;
            }
        }
        /// <summary>
        /// The loop body runs once at most because of the break, so it is a single check: if the
        /// upper-cased name is missing from the drawing's layer list, CreateLayers creates and
        /// styles every configured layer, not only this one. With an empty DicFeatInfo nothing is
        /// checked or created.
        /// </summary>
        public static void CheckLayer(string ChkLay)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                List<string> CurrntLays = commandFunctions.getAllLayerList(doc);
                foreach (var lay in DicFeatInfo.Keys)
                {
                    if (!CurrntLays.Contains(ChkLay.ToUpper()))
                    {
                        CreateLayers(DicFeatInfo, doc);
                    }
                    break;
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message, "checkLayer");
            }
        }
        /// <summary>
        /// True only when the key exists, value[2] is non-empty and its first pipe part differs
        /// from the name, ignoring case. Examples: PIPE with value[2] MAIN|SERVICE gives true;
        /// HYDRANT with HYDRANT|WALL gives false; an unknown key gives false.
        /// </summary>
        public static bool CheckSubtype(Dictionary<string, List<string>> DicFeat, string Layname)
        {
            bool statu = false;
            try
            {
                if (DicFeat.ContainsKey(Layname))
                {
                    List<string> vals = DicFeat[Layname];
                    string[] Subtypsarry = vals[2].Split('|');
                    if (Subtypsarry.Length != 0 && Subtypsarry[0] != "" && Layname.ToUpper() != Subtypsarry[0].ToUpper())
                    {
                        statu = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return statu;
        }
        /// <summary>
        /// Adds one child per pipe part, in order. Empty parts still add nodes: "A||B" gives A, an
        /// empty node and B, and clicking the empty node does nothing because NodeInfo is then
        /// empty.
        /// </summary>
        public static void CreateSubType(string Subval, TreeNode SubNode)
        {
            try
            {
                if (Subval != string.Empty && SubNode != null)
                {
                    var stypesvals = Subval.Split('|');
                    for (int scount = 0; scount < stypesvals.Length; scount++)
                    {
                        SubNode.Nodes.Add(stypesvals[scount]);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Either draws a new feature or converts the pre-selected one. With selectObj Null,
        /// value[0] picks the tool: POLYGON and POLYLINE start PLINE with their finishers, POINT
        /// prompts for a block, and any other type does nothing. With a selection, the entity is
        /// checked against the type, its records may be cleared, it is moved or recoloured, and the
        /// attribute form opens after the lock is released.
        /// </summary>
        public static void PlaceEntity(string LayName, Dictionary<string, List<string>> DicLayInfo, string nodeTxt)
        {
            Document docu = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Runs before the try, so an error making the layer current is not caught here.
            commandFunctions.SetLayerCurrent(LayName);
            try
            {
                checkplaceEntity = true;
                if (selectObj == ObjectId.Null)
                {
                    if (LayName != string.Empty && DicLayInfo.Count > 0)
                    {
                        if (DicLayInfo.ContainsKey(LayName))
                        {
                            List<string> lstVals = DicLayInfo[LayName];
                            if (lstVals[0].ToUpper() == "POLYGON")
                            {
                                // CurLay is set before drawing starts because the PLINE finishers
                                // run later, from a command event, and title the form with it.
                                CurLay = LayName;
                                PlacePolygon(docu);
                            }
                            else if (lstVals[0].ToUpper() == "POLYLINE")
                            {
                                CurLay = LayName;
                                PlacePolyline(docu);
                            }
                            else if (lstVals[0].ToUpper() == "POINT")
                            {
                                CurLay = LayName;
                                string[] Blks = lstVals[8].Split('|');
                                // The block comes from the position of the clicked node in the
                                // subtype list; see BlockNameForSubType.
                                string finalblk = BlockNameForSubType(LayName, nodeTxt, DicLayInfo);
                                PlaceBlkName = finalblk;
                                PlaceBlkPath = BlkPat;
                                PlacePointFeature(docu, finalblk, BlkPat);
                            }
                        }
                    }
                }
                else
                {
                    bool chekblkbolck = false;
                    // A Line is replaced by a two-vertex polyline and erased, so everything below
                    // works on the polyline's id; for other entities null comes back and selectObj
                    // is kept.
                    Polyline plll = ConvertLn2Pl(selectObj, docu);
                    if (plll != null)
                    {
                        selectObj = plll.ObjectId;
                    }
                    using (DocumentLock docLock = docu.LockDocument())
                    {
                        using (Transaction trs = docu.TransactionManager.StartTransaction())
                        {
                            if (DicLayInfo.ContainsKey(LayName))
                            {
                                List<string> lstVals11 = DicLayInfo[LayName];
                                // For a point layer only a block may be converted: a block gets a
                                // new block inserted at its position through
                                // PlacePointFeatureForReplace, while any other entity ends with a
                                // message and the transaction is disposed without Commit.
                                if (lstVals11[0].ToUpper() == "POINT")
                                {
                                    Entity ent11 = (commandFunctions.ObjectIdToDbObject(docu, selectObj) as Entity);
                                    if (ent11 is BlockReference)
                                    {
                                        chekblkbolck = true;
                                        string[] Blks = lstVals11[8].Split('|');
                                        string finalblk = BlockNameForSubType(LayName, nodeTxt, DicLayInfo);
                                        PlaceBlkName = finalblk;
                                        PlaceBlkPath = BlkPat;
                                        PlacePointFeatureForReplace(docu, finalblk, BlkPat, (ent11 as BlockReference).Position, LayName);
                                        // The submitted form has erased the replaced block, so the steps
                                        // below, made for the selected entity itself, do not apply.
                                        trs.Commit();
                                        return;
                                    }
                                    else
                                    {
                                        MessageBox.Show("Block can only replace with Block", "VALVANIX Toolbar");
                                        return;
                                    }
                                }
                            }
                            // Opened for write because the width, closed flag and layer may change
                            // below; none of it is kept unless Commit is reached.
                            Entity ent = trs.GetObject(selectObj, OpenMode.ForWrite) as Entity;
                            if (ent is Polyline)
                            {
                                ChangeStartAndEndWidth(ent, docu, trs);
                                if (DicLayInfo.ContainsKey(LayName))
                                {
                                    List<string> lstVals = DicLayInfo[LayName];
                                    if (lstVals[0].ToUpper() == "POLYGON")
                                    {
                                        Curve cul = ent as Curve;
                                        // An open polyline's EndParam is its vertex count minus
                                        // one, so fewer than 3 vertices give EndParam below 2 and
                                        // are refused. With 3 vertices EndParam is 2 and the
                                        // polyline is closed.
                                        if (cul.EndParam < 2)
                                        {
                                            MessageBox.Show("Pick at least 3 points to draw a polygon ", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            return;
                                        }
                                        else
                                        {
                                            Polyline objPl = cul as Polyline;
                                            objPl.Closed = true;
                                        }
                                    }
                                    if (lstVals[0].ToUpper() == "POINT")
                                    {
                                        MessageBox.Show("Polyline can’t be replaced with block", "VALVANIX Toolbar");
                                        return;
                                    }
                                }
                            }
                            // A block picked for a layer whose type is not POINT is refused.
                            if (ent is BlockReference)
                            {
                                if (DicLayInfo.ContainsKey(LayName))
                                {
                                    List<string> lstVals = DicLayInfo[LayName];
                                    if (lstVals[0].ToUpper() != "POINT")
                                    {
                                        MessageBox.Show("Block can’t be replaced with polyline");
                                        return;
                                    }
                                }

                            }
                            // If a record key equals CurLay, the layer last stored by a placement
                            // or split, the user is asked: Yes deletes every record key, not only
                            // that one, and No returns so the uncommitted width, closed and layer
                            // changes are dropped.
                            List<string> strLstXre = LstXrecords(docu, ent);
                            if (strLstXre.Contains(CurLay))
                            {
                                if (!chekblkbolck)
                                {
                                    DialogResult result = MessageBox.Show("Are You sure that you would like Change Entity", "VALVANIX Toolbar", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result == DialogResult.Yes)
                                    {
                                        foreach (var xReckey in strLstXre)
                                        {
                                            commandFunctions.DelXRecord(ent, xReckey);
                                        }
                                    }
                                    if (result == DialogResult.No)
                                    {
                                        return;
                                    }
                                }

                            }
                            // This form is constructed but never shown; only its
                            // _CheckForReplaceBlk value is read. False calls
                            // ChangeEntityLayerColor with the entity's layer and the colour
                            // captured at the click, true moves the entity to the feature layer.
                            FrmXrecord xrecordForm = new FrmXrecord(true);
                            if (!xrecordForm._CheckForReplaceBlk)
                            {
                                commandFunctions.ChangeEntityLayerColor(docu, ent.ObjectId, ent.Layer, SelectEnt.ColorIndex);
                            }
                            else 
                            {
                                ent.Layer = LayName;
                                
                            }
                            // Commit comes before the form opens so the form sees the width,
                            // closed flag and layer already written.
                            trs.Commit();
                        }
                    }
                    // chekblkbolck is always false when this point is reached, because the block
                    // path returns earlier; the modal form opens only after the lock and
                    // transaction are released.
                    if (!chekblkbolck)
                    {
                        FrmXrecord frmx = new FrmXrecord(false);
                        frmx.Dock = DockStyle.Right;
                        frmx.Text = LayName;
                        frmx.ShowDialog();
                        frmx.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Reopens the entity for write through the caller's transaction and sets a non-zero
        /// uniform width to 0; a width already 0 is left alone. PlaceEntity calls it only for
        /// polylines.
        /// </summary>
        public static void ChangeStartAndEndWidth(Entity plEnt, Document plDoc, Transaction plTrs)
        {
            Polyline pll = null;
            try
            {
                if (plEnt != null)
                {
                    pll = plTrs.GetObject(plEnt.ObjectId, OpenMode.ForWrite) as Polyline;
                    double constanwidth = pll.ConstantWidth;
                    if (constanwidth != 0)
                    {
                        pll.ConstantWidth = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                pll.ConstantWidth = 0;
            }
        }
        /// <summary>
        /// A Line becomes a polyline through CreatePoly from its start and end points, and the Line
        /// is erased with DelEnt; any other entity leaves the drawing unchanged and yields null.
        /// </summary>
        public static Polyline ConvertLn2Pl(ObjectId PlObj, Document PlDoc)
        {
            Polyline objPl = null;
            try
            {
                bool checkdata = true;

                Entity objlp = commandFunctions.ObjectIdToDbObject(PlDoc, PlObj) as Entity;
                if (objlp is Line)
                {
                    Point3d StartPoint = (objlp as Line).StartPoint;
                    Point3d EndPoint = (objlp as Line).EndPoint;
                    Polyline pllLn = commandFunctions.CreatePoly(StartPoint, EndPoint);
                    objPl = pllLn;
                    commandFunctions.DelEnt(PlObj, PlDoc);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return objPl;
        }
        #endregion
        /// <summary>
        /// Starts a drawing session for a polyline feature. The last entity before drawing is
        /// stored in lstObjId so the finisher can tell whether PLINE added one. Handlers are
        /// attached to the document's command events, and a running command other than PLINE is
        /// cancelled before PLINE is queued; the trailing spaces act as Enter.
        /// </summary>
        public static void PlacePolyline(Document docu)
        {
            try
            {
                string cmname = docu.CommandInProgress;
                PromptSelectionResult lastEnt = docu.Editor.SelectLast();
                lstObjId = lastEnt.Status == PromptStatus.OK ? lastEnt.Value.GetObjectIds()[0] : ObjectId.Null;
                // With a command already running, handlers from an earlier click are removed first
                // so one PLINE end does not run the finisher twice; removing a handler that is not
                // attached does nothing.
                if (cmname != "")
                {
                    docu.CommandEnded -= Mdi_ACT_CMD_Ended1;
                    docu.CommandCancelled -= Mdi_ACT_CMD_Concelled1;
                }
                docu.CommandEnded += new CommandEventHandler(Mdi_ACT_CMD_Ended1);
                docu.CommandCancelled += new CommandEventHandler(Mdi_ACT_CMD_Concelled1);
                // SendStringToExecute only queues the input, so PLINE starts after this click
                // handler returns and the handlers then receive its end or cancel. If PLINE is
                // already running, nothing is sent and the handlers wait for it.
                if (cmname != "PLINE")
                {
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("(command *Cancel*) ", false, false, false);
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("PLINE ", false, false, false);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// A PLINE ended with Esc raises CommandCancelled while the drawn segments stay, so cancel
        /// and end finish in the same way. The finally detaches both handlers once PLINE has
        /// ended, so another command ending first leaves them waiting for it.
        /// </summary>
        private static void Mdi_ACT_CMD_Concelled1(object sender, CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    FuntionForPlacepolyline();
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled1;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled1;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended1;
                }
            }
        }
        /// <summary>
        /// Same finisher as the cancel handler; both handlers are removed after a PLINE end, and
        /// the finally removes the end handler again even when the try stopped early.
        /// </summary>
        private static void Mdi_ACT_CMD_Ended1(object sender, CommandEventArgs e)
        {
            try
            {

                if (e.GlobalCommandName == "PLINE")
                {
                    FuntionForPlacepolyline();
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled1;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " MdiActiveDocument_CommandEnded", "VALVANIX Toolbar");
            }
            finally
            {
                if (e.GlobalCommandName == "PLINE")
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended1;
            }
        }
        /// <summary>
        /// Same setup as PlacePolyline with the polygon handlers, whose finisher closes the drawn
        /// polyline. lstObjId is shared by both flows, so each start overwrites the marker of the
        /// other.
        /// </summary>
        public static void PlacePolygon(Document docu)
        {
            try
            {
                string cmname = docu.CommandInProgress;
                PromptSelectionResult lastEnt = docu.Editor.SelectLast();
                lstObjId = lastEnt.Status == PromptStatus.OK ? lastEnt.Value.GetObjectIds()[0] : ObjectId.Null;
                if (cmname != "")
                {
                    docu.CommandEnded -= Mdi_ACT_CMD_Ended;
                    docu.CommandCancelled -= Mdi_ACT_CMD_Concelled;
                }
                docu.CommandEnded += new CommandEventHandler(Mdi_ACT_CMD_Ended);
                docu.CommandCancelled += new CommandEventHandler(Mdi_ACT_CMD_Concelled);
                if (cmname != "PLINE")
                {
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("(command *Cancel*) ", false, false, false);
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("PLINE ", false, false, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Cancelling PLINE with Esc keeps the drawn segments, so the polygon finisher runs on
        /// cancel as well as on end.
        /// </summary>
        private static void Mdi_ACT_CMD_Concelled(object sender, CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    FunctionForPlacePolygon();
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended;
                }
            }
        }
        /// <summary>
        /// Detaching is left to the finally here, and FunctionForPlacePolygon also removes this
        /// handler at its start; removing it during its own call does not stop the call in
        /// progress.
        /// </summary>
        private static void Mdi_ACT_CMD_Ended(object sender, CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    FunctionForPlacePolygon();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " MdiActiveDocument_CommandEnded", "VALVANIX Toolbar");
            }
            finally
            {
                if (e.GlobalCommandName == "PLINE")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended;
                }
            }
        }
        /// <summary>
        /// Finishes a polyline feature. GetLastEntity reads through the top transaction, so one is
        /// started first. The last entity is compared with lstObjId: equal means PLINE added
        /// nothing or the event arrived twice, and the method returns. Otherwise lstObjId takes the
        /// new id, the transaction is committed and the attribute form opens, titled with CurLay.
        /// </summary>
        public static void FuntionForPlacepolyline()
        {
            try
            {
                DBObject EntIn = null;
                using (Transaction docTrs = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    EntIn = GetLastEntity();
                    if (EntIn != null)
                    {
                        if (EntIn.ObjectId == lstObjId)
                        {

                            return;
                        }
                        Curve objCvrPl = EntIn as Curve;
                        // EndParam 0 means a single vertex; a polyline with 2 vertices, EndParam
                        // 1, passes. A last entity that is not a Curve makes objCvrPl null, and
                        // the resulting exception goes to the catch.
                        if (objCvrPl.EndParam < 1)
                        {
                            MessageBox.Show("Polygon can't be created with less than 2 vertices", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            docTrs.Commit();
                            return;

                        }
                        Polyline pl = objCvrPl as Polyline;
                        docTrs.Commit();
                        lstObjId = EntIn.ObjectId;
                    }
                }

                if (EntIn != null)
                {
                    // The form opens only after the transaction is disposed, so it sees the
                    // committed polyline; ShowDialog blocks until the user closes it.
                    DicFieldInfo fieldInfo = new DicFieldInfo();
                    fieldInfo.entobjectid = EntIn.ObjectId;
                    FrmXrecord frmx1 = new FrmXrecord(false);
                    frmx1.Dock = DockStyle.Right;
                    frmx1.Text = CurLay;
                    frmx1.ShowDialog();
                    frmx1.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Finishes a polygon feature like the polyline finisher, but it needs at least 3 vertices
        /// and closes the polyline. A too-short polyline is erased, or, when selectObj holds a
        /// valid id, the entity captured at the click gets its old layer and colour back instead.
        /// </summary>
        public static void FunctionForPlacePolygon()
        {
            try
            {
                // The end handler is removed before any work, so a command ending while the form
                // below is open does not call this method again.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended;
                DBObject EntIn = null;
                using (Transaction docTrs = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    EntIn = GetLastEntity();
                    if (EntIn != null)
                    {
                        // Same id as before PLINE started means no new entity; the method returns
                        // without Commit.
                        if (EntIn.ObjectId == lstObjId)
                        {

                            return;
                        }
                        Curve objCvrPl = EntIn as Curve;
                        // EndParam below 2 means fewer than 3 vertices: 2 picked points give
                        // EndParam 1 and are refused, 3 give 2 and pass.
                        if (objCvrPl.EndParam < 2)
                        {
                            MessageBox.Show("Pick at least 3 points to draw a polygon", "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            Document docu = Application.DocumentManager.MdiActiveDocument;
                            DicFieldInfo fieldInfo = new DicFieldInfo();
                            ObjectId objonly = fieldInfo.entobjectid;
                            // When PlaceEntity draws, selectObj is Null, IsValid is false and the
                            // short polyline is erased below. Otherwise the captured entity is
                            // recoloured and the method returns without erasing or committing.
                            if (objonly != selectObj && selectObj.IsValid)
                            {
                                 Entity objtest= commandFunctions.ObjectIdToDbObject(docu, objonly) as Entity;

                                if (SelectEnt != null)
                                {
                                    commandFunctions.ChangeEntityLayerColor(docu, SelectEnt.ObjectId, SelectEntLay, SelectEntint);

                                }
                                return;
                            }                      
                            commandFunctions.DelEnt(EntIn.ObjectId, docu);
                            docTrs.Commit();
                            return;

                        }
                        else if (!objCvrPl.Closed)
                        {
                            // GetLastEntity opened the object for read, so UpgradeOpen is needed
                            // before Closed is set. Closing 3 picked points makes a triangle whose
                            // EndParam becomes 3.
                            Polyline pl = objCvrPl as Polyline;
                            pl.UpgradeOpen();
                            pl.Closed = true;

                        }
                        docTrs.Commit();
                    }
                }
                if (EntIn != null)
                {
                    DicFieldInfo fieldInfo = new DicFieldInfo();
                    fieldInfo.entobjectid = EntIn.ObjectId;
                    FrmXrecord frmx1 = new FrmXrecord(false);
                    frmx1.Dock = DockStyle.Right;
                    frmx1.Text = CurLay;
                    frmx1.ShowDialog();
                    frmx1.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns the drawing's last entity opened for read in the caller's top transaction, or
        /// null when SelectLast reports Error or no transaction is open. Any other status is taken
        /// as success and only the first id is used; the object is usable only while that
        /// transaction lives.
        /// </summary>
        public static DBObject GetLastEntity()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                PromptSelectionResult psr = doc.Editor.SelectLast();
                if (psr.Status != PromptStatus.Error)
                {
                    ObjectId[] ObjIds = psr.Value.GetObjectIds();
                    ObjectId objetId = ObjIds[0];
                    Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.TopTransaction;
                    if (tr != null)
                    {
                        DBObject pres = tr.GetObject(objetId, OpenMode.ForRead);
                        return pres;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " GetlastEntity", "VALVANIX Toolbar");
            }
            return null;
        }

        #region PointSelect
        /// <summary>
        /// Acts only when PLACEPOINT ends, reading the point from Commands.BlkPnt and the block
        /// name and folder from the static fields. The finally detaches the handler after the next
        /// command ends, whatever its name.
        /// </summary>
        private static void Mdi_ACT_CMD_Ended_Point(object sender, CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "PLACEPOINT")
                {
                    Document docu = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended_Point;
                    #region Additional Changes

                    DBObject EntIn = null;
                    using (Transaction trs = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        Point3d rPoint = Commands.BlkPnt;
                        string Blockname = PlaceBlkName;
                        string BlkPath = PlaceBlkPath;
                        if (Blockname != string.Empty && BlkPath != string.Empty)
                        {
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended_Point;
            }
        }
        /// <summary>
        /// Any cancelled command detaches both point handlers.
        /// </summary>
        private static void Mdi_ACT_CMD_Concelled_Point(object sender, CommandEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= Mdi_ACT_CMD_Concelled_Point;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.CommandEnded -= Mdi_ACT_CMD_Ended_Point;
        }
        /// <summary>
        /// Same pattern as PlacePolyline for the point command: stale handlers removed while a
        /// command runs, both handlers attached, and the command queued unless it is already
        /// running.
        /// </summary>
        public static void PlacePoint(Document docu)
        {
            try
            {

                string cmname = docu.CommandInProgress;
                if (cmname != "")
                {
                    docu.CommandEnded -= Mdi_ACT_CMD_Ended_Point;
                    docu.CommandCancelled -= Mdi_ACT_CMD_Concelled_Point;
                }
                docu.CommandEnded += new CommandEventHandler(Mdi_ACT_CMD_Ended_Point);
                docu.CommandCancelled += new CommandEventHandler(Mdi_ACT_CMD_Concelled_Point);
                if (cmname != "PlacePoint")
                {
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("(command *Cancel*) ", false, false, false);
                    Application.DocumentManager.MdiActiveDocument.SendStringToExecute("PlacePoint ", false, false, false);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Prompts for a point and inserts the block on the current layer, then shows the attribute
        /// form. Afterwards it keeps either the new block or the pre-selected entity, and a kept
        /// block is then rotated and splits by the split rules. A cancelled prompt returns with
        /// nothing inserted.
        /// </summary>
        public static void PlacePointFeature(Document docu, string Blockname, string BlksPath)
        {

            // Set before the prompt and not reset in this method.
            FrmXrecord.ChkBlkRef = true;
            // PlaceEntity made the feature layer current just before, so CLAYER read here gives
            // the layer that titles the form.
            string dDlay = Convert.ToString(Application.GetSystemVariable("CLAYER"));
            // A default ObjectId has no Database; it stays so unless the block is appended, which
            // is what the check before the form tests.
            ObjectId EntId = new ObjectId();
            try
            {                
                using (DocumentLock docLock = docu.LockDocument())
                {
                    using (Transaction trs = docu.Database.TransactionManager.StartTransaction())
                    {
                        PromptPointOptions ppo = new PromptPointOptions("Specify insertion point: ");
                        // A cancelled or failed prompt goes to the else branch and returns with
                        // nothing inserted.
                        PromptPointResult ppr = docu.Editor.GetPoint(ppo);
                        if (ppr.Status == PromptStatus.OK)
                        {
                            BlockReference bref = null;
                            Point3d rPoint = ppr.Value;
                            // Example: the Blocks folder and block GATE give Blocks\GATE.dwg,
                            // whose file name GATE is also the block table key looked up below.
                            string dwgPath = BlksPath + Blockname + ".dwg";
                            BlockTable bltbl1 = trs.GetObject(docu.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // Add the drawing with full path name in to the block table
                            addDrawingToBlockTable(dwgPath, trs, bltbl1, docu);
                           
                            // False when the drawing could not be loaded, for example a missing
                            // file; then nothing is inserted, EntId keeps no Database and no form
                            // opens.
                            if (bltbl1.Has(Path.GetFileNameWithoutExtension(dwgPath)))
                            {
                                ObjectId btrId = bltbl1[Path.GetFileNameWithoutExtension(dwgPath)];
                                bref = new BlockReference(rPoint, btrId);
                                //   Add the blockreference to ModelSpace
                                BlockTableRecord modelSp = trs.GetObject(bltbl1[BlockTableRecord.ModelSpace],
                                     OpenMode.ForWrite) as BlockTableRecord;
                                EntId = modelSp.AppendEntity(bref);
                                trs.AddNewlyCreatedDBObject(bref, true);
                                // Committed before the form opens, so the form and the erase or
                                // split that follow see the inserted block.
                                trs.Commit();
                                bltbl1.Dispose();

                                // The angle is taken from the polyline crossing the insertion
                                // point and stored only in BlockAng; bref itself is not rotated
                                // here.
                                double angle= GetSegAng(bref, docu);
                                BlockAng = angle;
                            }
                            if (EntId.Database != null)
                            {
                                DicFieldInfo fieldInfo = new DicFieldInfo();
                                fieldInfo.entobjectid = EntId;
                                FrmXrecord xrecordForm = new FrmXrecord(false);
                                xrecordForm.Text = dDlay;
                                xrecordForm.Dock = DockStyle.Right;
                                xrecordForm.ShowDialog();
                                xrecordForm.Close();
                               
                                // When _CheckForReplaceBlk is false the new block is deleted. When
                                // it is true the block stays and the pre-selected entity, if any, is
                                // deleted instead.
                                if (!xrecordForm._CheckForReplaceBlk)
                                {
                                    // The erase gets its own transaction because the outer one is
                                    // already committed.
                                    using (Transaction trsc = docu.TransactionManager.StartTransaction())
                                    {
                                        commandFunctions.DelEnt(EntId, docu);
                                        trsc.Commit();
                                    }
                                }
                                else if (selectObj.IsValid)
                                    commandFunctions.DelEnt(selectObj, docu);
                                /// Angel Calculation For Breaklinear features
                                if (xrecordForm._CheckForReplaceBlk)
                                    AngBreakLeaners(LstSpiltVals, bref, Blockname, docu);
                                
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// Inserts the replacement block at cPoint without prompting and shows the attribute form
        /// titled with lanam. Its transaction starts while PlaceEntity's transaction is still open,
        /// so it is nested in it. As in PlacePointFeature, _CheckForReplaceBlk decides whether the
        /// new block or selectObj is erased, and a kept block goes through AngBreakLeaners.
        /// </summary>
        public static void PlacePointFeatureForReplace(Document docu, string Blockname, string BlksPath, Point3d cPoint, string lanam)
        {
            // Overwritten with lanam below, so the CLAYER value read here never reaches the title.
            string dDlay = Convert.ToString(Application.GetSystemVariable("CLAYER"));
            ObjectId EntId = new ObjectId();
            try
            {
                using (DocumentLock docLock = docu.LockDocument())
                {
                    using (Transaction trs = docu.Database.TransactionManager.StartTransaction())
                    {
                        dDlay = lanam;
                        BlockReference bref = null;
                        string dwgPath = BlksPath + Blockname + ".dwg";
                        BlockTable bltbl1 = trs.GetObject(docu.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                        //Add the drawing with full path name in to the block table
                        addDrawingToBlockTable(dwgPath, trs, bltbl1, docu);
                        if (bltbl1.Has(Path.GetFileNameWithoutExtension(dwgPath)))
                        {
                            ObjectId btrId = bltbl1[Path.GetFileNameWithoutExtension(dwgPath)];
                            bref = new BlockReference(cPoint, btrId);
                            //   Add the blockreference to ModelSpace
                            BlockTableRecord modelSp = trs.GetObject(bltbl1[BlockTableRecord.ModelSpace],
                                 OpenMode.ForWrite) as BlockTableRecord;
                            EntId = modelSp.AppendEntity(bref);
                            trs.AddNewlyCreatedDBObject(bref, true);
                            trs.Commit();
                            bltbl1.Dispose();
                        }
                        if (EntId.Database != null)
                        {
                            DicFieldInfo fieldInfo = new DicFieldInfo();
                            fieldInfo.entobjectid = EntId;
                            // Set only while the form is shown, so its Submit writes to the new
                            // block and a later conversion writes to its own selectObj again.
                            _IsreplaceBlkcheck = true;                            
                            FrmXrecord xrecordForm = new FrmXrecord(false);
                            xrecordForm.Text = dDlay;
                            xrecordForm.Dock = DockStyle.Right;
                            xrecordForm.ShowDialog();
                            _IsreplaceBlkcheck = false;
                            // False erases the new block; true erases selectObj, the block being
                            // replaced.
                            if (!xrecordForm._CheckForReplaceBlk)
                            {
                                commandFunctions.DelEnt(EntId, docu);
                            }
                            else
                                commandFunctions.DelEnt(selectObj, docu);
                            xrecordForm.Close();
                            /// Angel Calculation For Breaklinear features
                            if (xrecordForm._CheckForReplaceBlk)
                                AngBreakLeaners(LstSpiltVals, bref, Blockname, docu);

                        }
                       
                    }

                }
            }
            catch (Exception ex)
            {
                // Rethrown so PlaceEntity's catch shows the message; PlaceEntity's own transaction
                // is then disposed without Commit.
                throw;
            }
        }


        /// <summary>
        /// Makes sure a block definition named after the file exists. The drawing is read into a
        /// side database only when no record with that name is present, so a definition already in
        /// the drawing is reused even if the file has changed. Insert copies the whole side
        /// database into the current one as a block named after the file, and the using disposes
        /// the side database. A missing file or read error shows a message instead of throwing.
        /// </summary>
        public static void addDrawingToBlockTable(string PathName, Transaction tr, BlockTable bTable, Document doc)
        {
            try
            {
                if (!bTable.Has(Path.GetFileNameWithoutExtension(PathName)))
                {
                    if (!File.Exists(PathName))
                        throw new Exception("Drawing File " + PathName + " not found");
                    using (Database db = new Database(true, false))
                    {
                        // Read the DWG into a side database
                        db.ReadDwgFile(PathName, FileShare.Read, true, "");
                        // Database Name is the file name without folder

                        string name = Path.GetFileNameWithoutExtension(PathName);
                        // Now insert the full database object into
                        // our current one
                        ObjectId bId =
                            doc.Database.Insert(name, db, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message+ " add Drawing To Block Table", "VALVANIX Toolbar");
            }
        }
        /// <summary>
        /// value[3] lists subtypes and value[8] the blocks in the same order. With no subtypes, or
        /// a single block, value[8] is returned whole. Otherwise the node name is matched ignoring
        /// case: value[3] GATE|BUTTERFLY, value[8] GV|BV and node butterfly give BV. No match
        /// returns an empty string; fewer blocks than subtypes makes the index throw, which shows a
        /// message and also returns empty.
        /// </summary>
        public static string BlockNameForSubType(string LayerName, string NodeName, Dictionary<string, List<string>> DicLayInfo)
        {
            string finalBlock = string.Empty;
            try
            {
                List<string> lstblkvs = DicLayInfo[LayerName];
                string[] Subtypevals = lstblkvs[3].Split('|');
                if (Subtypevals[0] == string.Empty || Subtypevals[0] == "" || lstblkvs[8].Split('|').Length == 1)
                {
                    finalBlock = lstblkvs[8];
                }
                else
                {
                    for (int j = 0; j < Subtypevals.Length; j++)
                    {
                        if (NodeName.ToUpper() == Subtypevals[j].ToUpper())
                        {
                            finalBlock = lstblkvs[8].Split('|')[j];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return finalBlock;
        }
        #region BreakLinear
        /// <summary>
        /// Runs after a block is kept. It finds feature polylines crossing the insertion point,
        /// works out the feature layer and subtype name of the last such entity, and picks the
        /// split rule whose first three fields equal block name, feature layer and subtype name.
        /// The rule's fourth field selects the action: YES or Y splits the polyline at the block,
        /// VERTEX adds a vertex, NO, N or END only orients the block. BlockAng receives the final
        /// angle.
        /// </summary>
        public static void AngBreakLeaners(Dictionary<string, List<string>> DicSplit, BlockReference BlkRef, string BlkName, Document Docum)
        {
            double bangle = 0;
            Dictionary<ObjectId, ObjectId> ObjectDoictionary = new Dictionary<ObjectId, ObjectId>();
            try
            {

                if (BlkRef.ObjectId != ObjectId.Null)
                {
                    // The block is reopened by id in a short transaction committed at once; only
                    // its layer and position are read from that object, and it is opened again for
                    // write further down.
                    Transaction trn = Docum.TransactionManager.StartTransaction();
                    try
                    {
                        BlkRef = trn.GetObject(BlkRef.ObjectId, OpenMode.ForWrite) as BlockReference;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        trn.Commit();
                    }
                }
                // Split rules are keyed by the block's own layer; a layer without rules skips all
                // rotation and splitting, leaving BlockAng as it was.
                CurLay = BlkRef.Layer;
                if (DicSplit.ContainsKey(CurLay))
                {
                    List<string> SplitDetails = DicSplit[CurLay];
                    //Functions to get feature
                    string feaname = string.Empty;
                    string Subname = string.Empty;
                    string SubnamecomperSplit = string.Empty;
                    Point3d Trnstsplitpoint = BlkRef.Position;
                    using (Transaction trscr = Docum.TransactionManager.StartTransaction())
                    {
                        // Both corners are the insertion point, so the search covers objects
                        // passing through that point; the same list feeds every action below.
                        List<ObjectId> ObCrss = commandFunctions.GetDrawingSelCross("*", "*Line", Trnstsplitpoint, Trnstsplitpoint);
                        if (ObCrss.Count > 0)
                        {
                            foreach (var intersobj in ObCrss)
                            {
                                Entity entIntersec = commandFunctions.ObjectIdToDbObject(Docum, intersobj) as Entity;
                                // Entities on layers outside DicFeatInfo are skipped; with several
                                // feature entities, feaname and Subname end up taken from the last
                                // one read.
                                if (!DicFeatInfo.ContainsKey(entIntersec.Layer))
                                    continue;
                                feaname = entIntersec.Layer;
                                IList<string> Strlst1 = commandFunctions.GetXrecord(entIntersec, feaname);

                                if (Strlst1.Count > 0)
                                {
                                    string subval = string.Empty;
                                    foreach (var scc in Strlst1)
                                    {
                                        // Record items are KEY|value. Subtype code 2 with domain
                                        // entry 2@Service gives Subname Service; no SUBTYPECD item
                                        // gives the layer name itself; a code missing from the
                                        // domain leaves Subname as it was.
                                        string[] vals1 = scc.Split('|');
                                        if (vals1[0].ToUpper() == "SUBTYPECD")
                                        {
                                            subval = vals1[1];
                                            break;
                                        }
                                    }
                                    if (subval == string.Empty)
                                    {
                                        Subname = feaname;
                                    }
                                    else
                                    {
                                        if (DicDoms.ContainsKey(feaname))
                                        {

                                            Dictionary<string, List<string>> DomArry = DicDoms[feaname];
                                            if (DomArry.ContainsKey("SUBTYPECD"))
                                            {
                                                List<string> DomLst = DomArry["SUBTYPECD"];
                                                for (int dr = 0; dr < DomLst.Count; dr++)
                                                {
                                                    string[] Domvls = DomLst[dr].Split('@');
                                                    if (subval == Domvls[0])
                                                    {
                                                        Subname = Domvls[1];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // Example: block TEE over a crossing PIPE entity without subtype gives
                        // TEE|PIPE|PIPE. Only rules with exactly four fields count, the comparison
                        // is case-sensitive, and when several match, the fourth field of the last
                        // one wins.
                        string compRule = BlkName + '|' + feaname + '|' + Subname;
                        foreach (var Rulevals in SplitDetails)
                        {
                            string[] Finalvals = Rulevals.Split('|');
                            if (Finalvals.Length != 4)
                                continue;
                            string chkReff = Finalvals[0] + '|' + Finalvals[1] + '|' + Finalvals[2];
                            if (compRule == chkReff)
                            {
                                SubnamecomperSplit = Finalvals[3];
                            }
                        }

                        // Reopened for write in trscr, so the rotations set below are saved by the
                        // Commit at the end.
                        BlkRef = trscr.GetObject(BlkRef.ObjectId, OpenMode.ForWrite) as BlockReference;

                        //Angle Logic
                        if (SubnamecomperSplit.ToUpper() == "YES" || SubnamecomperSplit.ToUpper() == "Y")
                        {
                            // Split action: every crossing polyline is used. The block
                            // takes the direction of the segment under it, and the pipe is split
                            // unless the point lies on one of its ends.
                            foreach (var intersobj1 in ObCrss)
                            {
                                DBObject IntersEnt1 = commandFunctions.ObjectIdToDbObject(Docum, intersobj1);
                                Polyline IntersPoly1 = IntersEnt1 as Polyline;
                                if (IntersPoly1 == null)
                                    continue;
                                // Segment choice by parameter: a block at parameter 2.4 uses
                                // vertices 2 and 3. At the end parameter, say 3, the first line
                                // runs from vertex 3 to vertex 3 and has zero length, so the retry
                                // below uses vertices 2 to 3.
                                double BlkparamStrt1 = Math.Truncate(IntersPoly1.GetParameterAtPoint(Trnstsplitpoint));
                                double BlkparamStrtt1 = Math.Truncate(BlkparamStrt1);
                                double GetendParam1 = Math.Truncate(IntersPoly1.GetParameterAtPoint(IntersPoly1.EndPoint));
                                if (BlkparamStrt1 == GetendParam1)
                                {
                                    BlkparamStrt1 = GetendParam1 - 1;
                                }
                                double BlkEnparamStrt = Math.Truncate(BlkparamStrt1) + 1;
                                Line lineSegaddChut = new Line(IntersPoly1.GetPointAtParameter(BlkparamStrtt1), IntersPoly1.GetPointAtParameter(BlkEnparamStrt));
                                bangle = lineSegaddChut.Angle;
                                if (lineSegaddChut.Length == 0)
                                {
                                    lineSegaddChut = new Line(IntersPoly1.GetPointAtParameter(BlkparamStrt1), IntersPoly1.GetPointAtParameter(BlkEnparamStrt));
                                    bangle = lineSegaddChut.Angle;
                                }
                                DBObject BaseObjt = null;
                                DBObject Targetobjt = null;

                                // Ends are detected by coordinates formatted to three decimals
                                // with Z written as 0.000: a block at (10.0004, 5) matches a start
                                // at (10, 5), so no break is made there.
                                string strTrsfactpoint = IntersPoly1.StartPoint.X.ToString("0.000") + "_" + IntersPoly1.StartPoint.Y.ToString("0.000") + "_" + "0.000";
                                string strTrsfactEndpoint = IntersPoly1.EndPoint.X.ToString("0.000") + "_" + IntersPoly1.EndPoint.Y.ToString("0.000") + "_" + "0.000";
                                string strblkRefFactpoint = BlkRef.Position.X.ToString("0.000") + "_" + BlkRef.Position.Y.ToString("0.000") + "_" + "0.000";
                                if (strTrsfactpoint != strblkRefFactpoint && strTrsfactEndpoint != strblkRefFactpoint)
                                {
                                    // The polyline is split at the insertion point; the records of
                                    // BaseObjt are copied onto Targetobjt with overwrite, then
                                    // SetOldXrecord is applied to Targetobjt.
                                    commandFunctions.BreakLinear(IntersEnt1, Trnstsplitpoint, out BaseObjt, out Targetobjt, Docum);
                                    TransferXRecord_Valvanix(BaseObjt, Targetobjt, true);
                                    commandFunctions.SetOldXrecord(Targetobjt as Entity, Docum, (Targetobjt as Entity).Layer, DicDataType);
                                }
                                // Set for each crossing polyline, so with several the last one
                                // processed decides the rotation.
                                BlkRef.Rotation = bangle;
                                // Reducer code  
                                if (BlkName.ToUpper() == "REDUCER")
                                {
                                    // A REDUCER block on more than one line is turned instead
                                    // toward the largest-diameter pipe by ReducerRotate, which
                                    // adds π to Rotation but returns the angle without it, so
                                    // BlockAng then differs from Rotation by π.
                                    List<ObjectId> ObCrss1 = commandFunctions.GetDrawingSelCross("*", "*line", Trnstsplitpoint, Trnstsplitpoint);
                                    if (ObCrss1.Count > 1)
                                    {
                                    bangle = ReducerRotate(ObCrss1, BlkRef, Docum);
                                    }
                                }
                            }
                        }
                        else if (SubnamecomperSplit.ToUpper() == "VERTEX")
                        {
                            // The polyline is kept whole: InsertVertex adds a vertex at the
                            // insertion point inside trscr, and the block takes the direction of
                            // the segment it sits on.
                            foreach (var intersobj1 in ObCrss)
                            {
                                DBObject IntersEnt1 = commandFunctions.ObjectIdToDbObject(Docum, intersobj1);
                                Polyline IntersPoly1 = IntersEnt1 as Polyline;
                                if (IntersPoly1 == null)
                                    continue;
                                double BlkparamStrt1 = IntersPoly1.GetParameterAtPoint(Trnstsplitpoint);
                                double BlkparamStrtt1 = Math.Truncate(BlkparamStrt1);
                                double GetendParam1 = IntersPoly1.GetParameterAtPoint(IntersPoly1.EndPoint);
                                if (BlkparamStrt1 == GetendParam1)
                                {
                                    BlkparamStrt1 = GetendParam1 - 1;
                                }
                                double BlkEnparamStrt = Math.Truncate(BlkparamStrt1) + 1;
                                Line lineSegaddChut = new Line(IntersPoly1.GetPointAtParameter(BlkparamStrtt1), IntersPoly1.GetPointAtParameter(BlkEnparamStrt));
                                bangle = lineSegaddChut.Angle;
                                commandFunctions.InsertVertex(Trnstsplitpoint, IntersPoly1, trscr);
                                BlkRef.Rotation = bangle;
                            }
                        }
                        else if (SubnamecomperSplit.ToUpper() == "NO" || SubnamecomperSplit.ToUpper() == "N" || SubnamecomperSplit.ToUpper() == "END")
                        {
                            // j selects the segment that orients the block: a block in the first
                            // segment uses segment 0, one at the end parameter uses the last
                            // segment, and for any other position j stays 0. Example: with 4
                            // vertices, end parameter 3, parameter 1.5 gives segment 0 and
                            // parameter 3 gives segment 2.
                            foreach (var intersobj1 in ObCrss)
                            {
                                DBObject IntersEnt1 = commandFunctions.ObjectIdToDbObject(Docum, intersobj1);
                                Polyline IntersPoly1 = IntersEnt1 as Polyline;
                                if (IntersPoly1 == null)
                                    continue;
                                double BlkparamStrt1 = IntersPoly1.GetParameterAtPoint(Trnstsplitpoint);
                                double BlkparamStrtt1 = Math.Truncate(BlkparamStrt1);
                                double BlkEnparamStrt = Math.Truncate(BlkparamStrt1) + 1;
                                int j = 0;
                                bool blkatend = false;
                                if (BlkparamStrtt1 == Math.Truncate(IntersPoly1.GetParameterAtPoint(IntersPoly1.StartPoint)))
                                {
                                    j = Convert.ToInt32(BlkparamStrtt1);
                                    if (SubnamecomperSplit.ToUpper() == "END")
                                        blkatend = true;
                                }
                                else if (BlkparamStrtt1 == Math.Truncate(IntersPoly1.GetParameterAtPoint(IntersPoly1.EndPoint)))
                                {
                                    j = Convert.ToInt32(Math.Truncate(IntersPoly1.GetParameterAtPoint(IntersPoly1.EndPoint)) - 1);
                                }
                                LineSegment2d seg2ddetails = IntersPoly1.GetLineSegment2dAt(j);
                                bangle = seg2ddetails.Direction.Angle;
                                BlkRef.Rotation = seg2ddetails.Direction.Angle;
                                // A block exactly on the start point, compared to four decimals,
                                // is turned by π. For END on the first segment, the direction from
                                // vertex 1 to vertex 0 is used instead.
                                if (BlkRef.Position.X.ToString("0.0000") + "_" + BlkRef.Position.Y.ToString("0.0000") == IntersPoly1.StartPoint.X.ToString("0.0000") + "_" + IntersPoly1.StartPoint.Y.ToString("0.0000"))
                                {
                                    BlkRef.Rotation = seg2ddetails.Direction.Angle + Math.PI;
                                    bangle = seg2ddetails.Direction.Angle + Math.PI;
                                }
                                if (blkatend)
                                {
                                    seg2ddetails = new LineSegment2d(IntersPoly1.GetPoint2dAt(1), IntersPoly1.GetPoint2dAt(0));
                                    BlkRef.Rotation = seg2ddetails.Direction.Angle;
                                }
                                // bangle is set from seg2ddetails again here, so for a block
                                // turned by π at the start it holds the angle without π while
                                // Rotation keeps it.
                                bangle = seg2ddetails.Direction.Angle;
                            }
                        }
                        // Stays 0 when no rule action matched or no polyline crossed; the Commit
                        // saves the rotations made through trscr.
                        BlockAng = bangle;
                        trscr.Commit();
                    }
                }
            }
            catch (Exception)
            {
                // Rethrown; the catches of the placing methods show the message.
                throw;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Among crossing entities on configured layers, the one with the largest DIAMETER_MM value
        /// wins: SortedDictionary keeps keys ascending, so Last gives the largest, and of two equal
        /// diameters the first entity keeps the key. With 150 and 100, the 150 pipe is used. The
        /// layer dictionary is read from the workbook again on every call.
        /// </summary>
        public static double ReducerRotate(List<ObjectId> LstObj, BlockReference blkrf, Document doc)
        {
            double rAngle = 0.00;
            try
            {
                Dictionary<string, List<string>> DicLayerInfo = commandFunctions.DicLayerInfo(ExcelPath);
                SortedDictionary<double, ObjectId> ReducerRotation = new SortedDictionary<double, ObjectId>();
                foreach (var obj in LstObj)
                {
                    Entity ent = commandFunctions.ObjectIdToDbObject(doc, obj) as Entity;
                    if (DicLayerInfo.ContainsKey(ent.Layer))
                    {
                        IList<string> arl = commandFunctions.GetXrecord(ent, ent.Layer);
                        for (int i = 0; i < arl.Count; i++)
                        {
                            if (arl[i].Split('|')[0] == "DIAMETER_MM")
                            {
                                double val = Convert.ToDouble(arl[i].Split('|')[1]);
                                if (!ReducerRotation.ContainsKey(val))
                                {
                                    ReducerRotation.Add(val, obj);
                                }
                            }
                        }
                    }
                }
                if (ReducerRotation.Count > 0)
                {
                    double value = ReducerRotation.Keys.Last();
                    ObjectId valus = ReducerRotation.Values.Last();

                    // The chosen entity must be a polyline; Rotation gets the angle of its segment
                    // under the block plus π, while the return value is the angle alone. At the
                    // end parameter the same zero-length retry as in AngBreakLeaners picks the
                    // last segment.
                    DBObject ent = commandFunctions.ObjectIdToDbObject(doc, valus);
                    Polyline pl = ent as Polyline;
                    double param = pl.GetParameterAtPoint(blkrf.Position);
                    double par = Math.Truncate(param);
                    double endparm = pl.GetParameterAtPoint(pl.EndPoint);
                    if (param == endparm)
                    {
                        param = endparm - 1;
                    }
                    double endpar = Math.Truncate(param) + 1;
                    Line lineSeg = new Line(pl.GetPointAtParameter(par), pl.GetPointAtParameter(endpar));
                    if (lineSeg.Length == 0)
                    {
                        lineSeg = new Line(pl.GetPointAtParameter(param), pl.GetPointAtParameter(endpar));
                    }
                    blkrf.Rotation = lineSeg.Angle + Math.PI;
                    rAngle = lineSeg.Angle;
                }

            }
            catch (Exception ex)
            {
                // A non-numeric diameter or a chosen entity that is not a polyline ends here with
                // a message and a return value of 0.
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return rAngle;
        }
        /// <summary>
        /// Needs more than one crossing line. DIAMETER_MM records of crossing feature entities are
        /// converted and collected, the list is sorted ascending and the smallest value is written
        /// into Rotation. Failures, including an empty list, show a message and leave Rotation
        /// unchanged.
        /// </summary>
        public static void reducerRotate(BlockReference blkref,Document Ddoc)
        {
            try
            {
                Dictionary<string, List<string>> DicLayerInfo = commandFunctions.DicLayerInfo(ExcelPath);
                List<double> Reducer = new List<double>();
                Point3d rpoint = blkref.Position;
                List<ObjectId> LinesList = commandFunctions.GetDrawingSelCross("*", "*line", rpoint, rpoint);
                if (LinesList.Count >1 )
                {
                    double angle = 0;
                    foreach (ObjectId obj in LinesList)
                    {
                        Entity ent = commandFunctions.ObjectIdToDbObject(Ddoc, obj) as Entity;
                        if (DicLayerInfo.ContainsKey(ent.Layer))
                        {
                            IList<string> arl = commandFunctions.GetXrecord(ent, ent.Layer);
                            for (int i = 0; i < arl.Count; i++)
                            {
                                if (arl[i].Split('|')[0] == "DIAMETER_MM")
                                {
                                  Reducer.Add(Convert.ToDouble (arl[i]));
                                }
                            }
                        }
                    }
                    Reducer.Sort();
                    blkref.Rotation = Reducer[0];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"VALVANIX Toolbar");
            }
        }
       
        #endregion
        #region Transfer XRECORD
        /// <summary>
        /// Copies each record of the base object's extension dictionary to the target under the
        /// same key, skipping the key tested case-insensitively first and any key starting with *.
        /// An existing target key is replaced only when OverWrite is true; a missing key is added.
        /// A target without a dictionary gets one when the first record is copied, and later
        /// records use it. A base without a dictionary commits with no change.
        /// </summary>
        public static void TransferXRecord_Valvanix(DBObject BaseObject, DBObject TargetObject, bool OverWrite)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Either object without a database id stops the copy before anything is opened.
                if (BaseObject.ObjectId == ObjectId.Null || TargetObject.ObjectId == ObjectId.Null || BaseObject.ObjectId.ToString() == "0" || TargetObject.ObjectId.ToString() == "0")
                    return;
                bool _IsreplaceBlkcheck = false;
                List<string> PropNames = new List<string>();
                ObjectId BaseExtensionDictId = BaseObject.ExtensionDictionary;
                ObjectId TargetExtensionDictId = TargetObject.ExtensionDictionary;
                using (DocumentLock docLock = doc.LockDocument())
                {
                    // Runs in its own lock and transaction, which nest inside AngBreakLeaners'
                    // open transaction when called from a split.
                    using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        if (BaseExtensionDictId != ObjectId.Null)
                        {
                            Entity ent = (Entity)BaseObject;
                            using (DBDictionary XRecordDictionary = (DBDictionary)trans.GetObject(BaseExtensionDictId, OpenMode.ForRead))
                            {
                                DbDictionaryEnumerator enumerator = XRecordDictionary.GetEnumerator();
                                while (enumerator.MoveNext())
                                {
                                    DBDictionaryEntry XRecordDictionaryEntry = enumerator.Current;
                                    string Layerkey = XRecordDictionaryEntry.Key;
                                    if (Layerkey.ToUpper() == "ESRI_ATTRIBUTES")
                                        continue;
                                    if (Layerkey.StartsWith("*"))
                                        continue;
                                    Xrecord BaseLayerXrecord = trans.GetObject(XRecordDictionaryEntry.Value, OpenMode.ForRead) as Xrecord;
                                    ResultBuffer XrecordResultBuffer = BaseLayerXrecord.Data;
                                    if (TargetExtensionDictId != ObjectId.Null)
                                    {
                                        using (DBDictionary TargetXRecordDictionary = (DBDictionary)trans.GetObject(TargetExtensionDictId, OpenMode.ForWrite))
                                        {
                                            Xrecord TargetLayerXrecord = new Xrecord();
                                            if (TargetXRecordDictionary.Contains(Layerkey))
                                            {
                                                if (OverWrite)
                                                {
                                                    TargetLayerXrecord = (Xrecord)trans.GetObject(TargetXRecordDictionary.GetAt(Layerkey), OpenMode.ForWrite);
                                                    TargetLayerXrecord.Data = XrecordResultBuffer;
                                                    TargetLayerXrecord.Close();
                                                    XrecordResultBuffer.Dispose();
                                                }
                                            }
                                            else
                                            {
                                                TargetLayerXrecord = new Xrecord();
                                                TargetLayerXrecord.Data = XrecordResultBuffer;
                                                TargetXRecordDictionary.SetAt(Layerkey, TargetLayerXrecord);
                                                trans.AddNewlyCreatedDBObject(TargetLayerXrecord, true);
                                                TargetLayerXrecord.Close();
                                                XrecordResultBuffer.Dispose();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DBObject TargetObj = trans.GetObject(TargetObject.ObjectId, OpenMode.ForWrite);
                                        TargetObj.CreateExtensionDictionary();
                                        TargetExtensionDictId = TargetObj.ExtensionDictionary;
                                        Xrecord TargetLayerXrecord = new Xrecord();
                                        using (DBDictionary TargetXRecordDictionary = (DBDictionary)trans.GetObject(TargetExtensionDictId, OpenMode.ForWrite))
                                        {
                                            TargetLayerXrecord.Data = BaseLayerXrecord.Data;
                                            TargetXRecordDictionary.SetAt(Layerkey, TargetLayerXrecord);
                                            trans.AddNewlyCreatedDBObject(TargetLayerXrecord, true);
                                            TargetLayerXrecord.Close();
                                        }
                                    }
                                }
                            }
                        }

                        trans.Commit();
                    }

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        #endregion
        /// <summary>
        /// Reads the SplitRule sheet from row 2, as row 1 holds headings. Column 2 is the key when
        /// filled, else column 1, and column 3 is the value; other columns are ignored. Keys ignore
        /// case and the first row for a key wins: row TEE, PIPE, YES maps PIPE to YES. The workbook
        /// opens with the configured password; a failure, such as a sheet with no cells, shows a
        /// message and returns what was read so far.
        /// </summary>
        public  static Dictionary<string, string> DicSplitInfo(string InputPath)
        {
            Dictionary<string, string> Dic = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                FileInfo file = new FileInfo(InputPath);
                using (ExcelPackage package = new ExcelPackage(file, Configuration.Instance().Password)) //ExcelPackage requires a password
                {
                    ExcelWorksheet data = package.Workbook.Worksheets["SplitRule"];

                    int rows = data.Dimension.End.Row;
                    int cols = data.Dimension.End.Column;

                    for (int i = 2; i <= rows; i++)
                    {
                        string SplitChk = string.Empty;
                        string SplitLayerChk = string.Empty;
                        string Slpitval = string.Empty;

                        for (int j = 1; j <= cols; j++)
                        {
                            if (j == 1)
                            {
                                SplitChk = Convert.ToString(data.Cells[i, j].Value);
                            }
                            else if (j == 2)
                            {
                                SplitLayerChk = Convert.ToString(data.Cells[i, j].Value);
                            }
                            else if (j == 3)
                            {
                                Slpitval = Convert.ToString(data.Cells[i, j].Value);
                            }
                        }
                        if (SplitLayerChk != string.Empty)
                        {

                            if (!Dic.ContainsKey(SplitLayerChk))
                            {
                                Dic.Add(SplitLayerChk, Slpitval);

                            }
                        }
                        else
                        {
                            if (!Dic.ContainsKey(SplitChk))
                            {
                                Dic.Add(SplitChk, Slpitval);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return Dic;
        }
        /// <summary>
        /// Reads the SplitRule sheet from row 2. Column 1 is the key and columns 2 onward are
        /// joined with |; an empty column 2 takes column 1's text and an empty column 4 takes
        /// column 3's. Example: L, empty, P, empty, YES gives key L with rule L|P|P|YES, the
        /// block|layer|subtype|action form AngBreakLeaners compares. Every row is kept, so one key
        /// can hold several rules; keys ignore case.
        /// </summary>
        public static Dictionary<string, List<string>> Dicsplit(string InputPath)
        {
            Dictionary<string, List<string>> Dic = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                FileInfo file = new FileInfo(InputPath);
                using (ExcelPackage package = new ExcelPackage(file, Configuration.Instance().Password)) //ExcelPackage requires a password
                {
                    ExcelWorksheet data = package.Workbook.Worksheets["SplitRule"];

                    int rows = data.Dimension.End.Row;
                    int cols = data.Dimension.End.Column;

                    for (int i = 2; i <= rows; i++)
                    {
                        string SplitLayerChk = string.Empty;
                        string Slpitval = string.Empty;
                        string SpilitDes = string.Empty;
                        for (int j = 1; j <= cols; j++)
                        {
                            if (j == 1)
                            {
                                SplitLayerChk = Convert.ToString(data.Cells[i, j].Value);

                            }
                            else
                            {
                           
                                Slpitval = Convert.ToString(data.Cells[i, j].Value);
                                if (j == 2)
                                {
                                     Slpitval = Convert.ToString(data.Cells[i, j].Value);
                                    if ((Slpitval == "") || (Slpitval == string.Empty))
                                    {
                                        Slpitval = Convert.ToString(data.Cells[i, 1].Value);
                                    }
                                }  
                                if (j==4)
                                {
                                    Slpitval = Convert.ToString(data.Cells[i, j].Value);
                                    if ((Slpitval == "") || (Slpitval == string.Empty))
                                    {
                                        Slpitval = Convert.ToString(data.Cells[i, 3].Value);
                                    }
                                }
                                SpilitDes = SpilitDes + "|" + Slpitval;
                            }
                        }
                        if (!Dic.ContainsKey(SplitLayerChk))
                        {
                            Dic.Add(SplitLayerChk, new List<string>() { SpilitDes.TrimStart('|') });

                        }
                        else
                        {
                            Dic[SplitLayerChk].Add(SpilitDes.TrimStart('|'));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return Dic;
        }
        /// <summary>
        /// Returns the keys of the entity's extension dictionary in enumeration order, or an empty
        /// list when it has none or reading fails.
        /// </summary>
        public static List<string> LstXrecords(Document doc, Entity ent)
        {
            List<string> StrLst = new List<string>();
            try
            {
                ObjectId Extdictobj = ent.ExtensionDictionary;
                if (Extdictobj != ObjectId.Null)
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        using (DBDictionary XRecordDictionary = (DBDictionary)tr.GetObject(Extdictobj, OpenMode.ForRead))
                        {
                            DbDictionaryEnumerator enumerator = XRecordDictionary.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                DBDictionaryEntry XRecordDictionaryEntry = enumerator.Current;
                                string Layerkey = XRecordDictionaryEntry.Key;
                                StrLst.Add(Layerkey);
                            }
                            tr.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return StrLst;

        }
        /// <summary>
        /// Angle for a freshly inserted block: the angle of the segment under the insertion point,
        /// taken for each crossing polyline with the last one processed winning. Example: parameter
        /// 1.3 gives the line from vertex 1 to vertex 2. With no crossing polyline the result is 0.
        /// </summary>
        public static double GetSegAng(BlockReference BlRef, Document doc)
        {
            double output = 0;
            try
            {
                List<ObjectId> LinesList = commandFunctions.GetDrawingSelCross("*", "*Line", BlRef.Position, BlRef.Position);
                if (LinesList.Count > 0)
                {
                    foreach (ObjectId obj in LinesList)
                    {
                        DBObject ent = commandFunctions.ObjectIdToDbObject(doc, obj);
                        Polyline pl = ent as Polyline;
                        if (pl == null)
                            continue;
                        double param = pl.GetParameterAtPoint(BlRef.Position);
                        double par = Math.Truncate(param);
                        double endparm = pl.GetParameterAtPoint(pl.EndPoint);
                        if (param == endparm)
                        {
                            param = endparm - 1;
                        }
                        double endpar = Math.Truncate(param) + 1;
                        Line lineSeg = new Line(pl.GetPointAtParameter(par), pl.GetPointAtParameter(endpar));
                        output = lineSeg.Angle;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return output;
        }
        #endregion

        #region Lifecyclestatus
        /// <summary>
        /// Stores the chosen item's text; btnUpd_Click reads combLfCycle.Text itself, which also
        /// covers typed text.
        /// </summary>
        private void combLfCycle_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectLfStatus = combLfCycle.SelectedItem.ToString();
        }

        /// <summary>
        /// Rebuilds the tabs for the submission type in the combo box. With text present, the pages
        /// are cleared and rebuilt through the filtered SetLayinTreeView, the combo items are
        /// reloaded and the tabs are shown; with no text, they are hidden and a message asks for a
        /// type. UpdateRotate runs in both cases while the document is locked.
        /// </summary>
        private void btnUpd_Click(object sender, EventArgs e)
        {           
            Document docu = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (DocumentLock docLock = docu.LockDocument())
            {
                List<string> Gettedvals= ExtLfstatus(docu);
                if (!string.IsNullOrEmpty (Convert.ToString(combLfCycle.Text)))
                {
                    SelectLfStatus = Convert.ToString(combLfCycle.Text);

                    DewatabControl.TabPages.Clear();

                    SetLayinTreeView(DicFeatInfo, DewatabControl, ParentTrView, SelectLfStatus);
                    List<string> GetAsbuiltsubStatetally = commandFunctions.ReadHeaderForLfCyclr();
                    combLfCycle.Items.Clear();
                    if (GetAsbuiltsubStatetally.Count > 0)
                    {
                        for (int i = 0; i < GetAsbuiltsubStatetally.Count; i++)
                        {
                            combLfCycle.Items.Add(GetAsbuiltsubStatetally[i]);
                        }
                    }
                    {
                        // The hide is followed at once by Visible = true, so once a type is given
                        // the tabs end up visible whatever the other two values hold.
                        if (SelectLfStatus == string.Empty || SelectDwgNum == string.Empty || SelectRevnum == string.Empty)
                        {
                            DewatabControl.Visible = false;
                        }
                        DewatabControl.Visible = true;
                    }

                }
                else
                {
                    DewatabControl.Visible = false;
                    MessageBox.Show("Please select a Submission Type","VALVANIX Toolbar");
                }
                commandFunctions.UpdateRotate(docu);
            }
        }
        /// <summary>
        /// Reads submission type, drawing number and revision from the drawing's records and
        /// returns them in that order. Only the first entity of each configured layer is read, and
        /// layers are walked until a SUBMISSIONTYPE code is found in the domain; the loop stops at
        /// the next layer, after the current entity's remaining items. Drawing number and revision
        /// keep the first value seen. An error returns an empty list.
        /// </summary>
        public static List<string> ExtLfstatus(Document Docu)
        {
            bool bvalue = false;
            List<string> strlstans = new List<string>();
            try
            {
                Dictionary<string, List<string>> DicLaynames = commandFunctions.DicLayerInfo(ExcelPath);
                string strsubmissionType = string.Empty;
                string strDrawingNumber = string.Empty;
                string strRevisionNumber = string.Empty;
                foreach (var lays in DicLaynames.Keys)
                {
                    if (bvalue)
                    {
                        break;
                    }
                    if (strlstans.Count > 0)
                    {
                        continue;
                    }
                    List<ObjectId> ObjsLst = commandFunctions.GetDrawingSel(lays, "*");
                    foreach (var ObjItem in ObjsLst)
                    {
                        Entity ent = commandFunctions.ObjectIdToDbObject(Docu, ObjItem) as Entity;
                        IList<string> strResglt = commandFunctions.GetXrecord(ent, ent.Layer);
                        if (strResglt.Count > 0)
                        {
                            foreach (var Result in strResglt)
                            {
                                string attStr = Result.Split('|')[0];
                                if (attStr.ToUpper() == "SUBMISSIONTYPE")
                                {
                                    if (DicDominInfo.ContainsKey("ASBUILTSUBMISSIONSTAGEDOMAIN"))
                                    {
                                        List<string> DicTypeVals = DicDominInfo["ASBUILTSUBMISSIONSTAGEDOMAIN"];
                                        for (int i = 0; i < DicTypeVals.Count; i++)
                                        {
                                            // Domain entries are code@description; the stored code
                                            // is turned into its description: value 1 with entry
                                            // 1@Design gives Design.
                                            string DomVal = DicTypeVals[i].Split('@')[0];
                                            if (Result.Split('|')[1] == DomVal)
                                            {
                                                strsubmissionType = DicTypeVals[i].Split('@')[1];
                                                bvalue = true;
                                            }
                                        }
                                    }
                                }
                                if (attStr.ToUpper() == "DRAWINGNUMBER")
                                {
                                    if (strDrawingNumber == string.Empty)
                                    { strDrawingNumber = Result.Split('|')[1]; }

                                }
                                if (attStr.ToUpper() == "REVISIONNUMBER")
                                {
                                    if (strRevisionNumber == string.Empty)
                                    { strRevisionNumber = Result.Split('|')[1]; }
                                }
                            }

                        }
                        break;
                    }

                }
                strlstans.Add(strsubmissionType);
                strlstans.Add(strDrawingNumber);
                strlstans.Add(strRevisionNumber);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return strlstans;
        }

        /// <summary>
        /// Writes a new submission type onto each entity of each configured layer. strLfVal[0]
        /// holds a description, and the domain entry with that description gives the code stored:
        /// Design with entry 1@Design stores SUBMISSIONTYPE|1. Other items are copied unchanged,
        /// the rebuilt list goes to AddXRecord under the layer key, and SetOldXrecord runs after.
        /// With chvals false nothing happens.
        /// </summary>
        public void UpdateLfCycleStatus(bool chvals, Document docum, List<string> strLfVal)
        {
            try
            {
                if (chvals)
                {
                    Dictionary<string, List<string>> DicLaynames = commandFunctions.DicLayerInfo(ExcelPath);
                    int i = 0;
                    foreach (var lays in DicLaynames.Keys)
                    {
                        List<ObjectId> ObjsLst = commandFunctions.GetDrawingSel(lays, "*");
                        foreach (var ObjItem in ObjsLst)
                        {
                            i++;
                            // The status line and DoEvents run for each entity so progress shows
                            // during long updates.
                            docum.Editor.WriteMessage("\r Processing...:Update As-built Status");
                            System.Windows.Forms.Application.DoEvents();
                            Entity ent = commandFunctions.ObjectIdToDbObject(docum, ObjItem) as Entity;
                            List<string> attVals = new List<string>();
                            IList<string> resValsLst = commandFunctions.GetXrecord(ent, lays);
                            if (resValsLst.Count > 0)
                            {
                                foreach (var resAttVals in resValsLst)
                                {
                                    string strAtt = resAttVals;
                                    string attStr = resAttVals.Split('|')[0];

                                    if (attStr.ToUpper() == "SUBMISSIONTYPE")
                                    {
                                        if (DicDominInfo.ContainsKey("ASBUILTSUBMISSIONSTAGEDOMAIN"))
                                        {
                                            List<string> DicTypeVals = DicDominInfo["ASBUILTSUBMISSIONSTAGEDOMAIN"];
                                            for (int j = 0; j < DicTypeVals.Count; j++)
                                            {
                                                string DomVal = DicTypeVals[j].Split('@')[1];
                                                if (strLfVal[0] == DomVal)
                                                {
                                                    strAtt = attStr + '|' + DicTypeVals[j].Split('@')[0];
                                                }
                                            }
                                        }
                                    }                                    
                                        attVals.Add(strAtt);
                                }

                            }

                            commandFunctions.AddXRecord(ent, lays, attVals, true, DxfCode.Text);
                            commandFunctions.SetOldXrecord(ent, docum, lays, DicDataType);
                        }
                    }
                    docum.Editor.WriteMessage("\r Process Completed.");
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
