/*
 * Implements the SelectFeatures command, which selects every entity in the drawing that matches a
 * stored feature class definition. It reads the FeatureType and FeatureQuery Xrecords of the class
 * named MyFeatureClass, maps the type to one of the fixed entity-type filters, appends the stored
 * query terms, and runs SelectAll with the combined filter. The matching ids are passed to
 * Utils.SelectObjects. Dictionary lookup uses the same find-or-create pattern as the listing
 * command, called here only in read mode.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;

namespace LANLEFEN
{
    public class SelectFeatureClass
    {
        private static string FC_DictName = "ESRI_FEATURES";
        private static string FC_Attr = "ESRI_ATTRIBUTES";

        /// <summary>
        /// Selection filters use DXF group codes: 0 is the entity type name and -4 is a conditional
        /// operator bracket. Point features match any of these five entity types.
        /// </summary>
        private static TypedValue[] tvPoint = new TypedValue[]
        {
            new TypedValue(-4,"<or"),
            new TypedValue(0,"POINT"),
            new TypedValue(0,"INSERT"),
            new TypedValue(0,"SHAPE"),
            new TypedValue(0,"HATCH"),
            new TypedValue(0,"PROXY"),
            new TypedValue(-4,"or>")
        };

        /// <summary>
        /// These are the line-like entity types for Polyline features; *POLYLINE is a wildcard that
        /// matches every type name ending in POLYLINE.
        /// </summary>
        private static TypedValue[] tvPolyline = new TypedValue[]
        {
            new TypedValue(-4,"<or"),
            new TypedValue(0,"ARC"),
            new TypedValue(0,"CIRCLE"),
            new TypedValue(0,"ELLIPSE"),
            new TypedValue(0,"LINE"),
            new TypedValue(0,"MLINE"),
            new TypedValue(0,"*POLYLINE"),
            new TypedValue(0,"RAY"),
            new TypedValue(0,"SPLINE"),
            new TypedValue(0,"XLINE"),
            new TypedValue(0,"TRACE"),
            new TypedValue(0,"SOLID"),
            new TypedValue(0,"FACE"),
            new TypedValue(-4,"or>")
        };

        /// <summary>
        /// Polygon features match a circle, solid, ellipse or face, or a polyline or multiline
        /// whose group 70 equals 1. The test is equality, so a closed polyline with other flag bits
        /// set, such as 129, does not match.
        /// </summary>
        private static TypedValue[] tvPolygon = new TypedValue[]
        {
            new TypedValue(-4,"<or"),
            new TypedValue(0,"CIRCLE"),
            new TypedValue(0,"SOLID"),
            new TypedValue(0,"ELLIPSE"),
            new TypedValue(0,"FACE"),
            new TypedValue(-4,"<and"),
            new TypedValue(0,"*POLYLINE"),
            new TypedValue(70,1),
            new TypedValue(-4,"and>"),
            new TypedValue(-4,"<and"),
            new TypedValue(0,"MLINE"),
            new TypedValue(70,1),
            new TypedValue(-4,"and>"),
            new TypedValue(-4,"or>")
         };

        /// <summary>
        /// Annotation features cover single- and multi-line text, attributes and attribute
        /// definitions. This array is an instance field, unlike the three above.
        /// </summary>
        private TypedValue[] tvAnnotation = new TypedValue[]{
            new TypedValue(-4,"<or"),
            new TypedValue(0, "TEXT"),
            new TypedValue(0, "MTEXT"),
            new TypedValue(0, "ATTRIBUTE"),
            new TypedValue(0, "ATTDEF"),
            new TypedValue(-4,"or>")
        };

        /// <summary>
        /// This refers to the same array as tvPolygon, so MultiPatch features are filtered exactly
        /// as polygons are, and a change to one array's elements shows in both.
        /// </summary>
        private TypedValue[] tvMultiPatch = tvPolygon;

        [CommandMethod("SelectFeatures")]
        public void SelectFeatures()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(db);
                using (DocumentLock docLock = doc.LockDocument())
                {

                    // The class name is fixed; because the lookup is read-only, a drawing without
                    // this class yields null and the command does nothing.
                    string featureClassName = "MyFeatureClass";

                    DBDictionary fc = OpenFeatureClassDictionary(db, featureClassName, tr, OpenMode.ForRead);
                    if (fc != null)
                    {
                        // Retrieve the FeatureType
                        string featureType = "";
                        Xrecord oXRFeatureType = (Xrecord)tr.GetObject(fc.GetAt("FeatureType"), OpenMode.ForRead, false);
                        // If the Xrecord holds several values, the last one wins.
                        foreach (TypedValue tv in oXRFeatureType.Data.AsArray()) featureType = tv.Value.ToString();

                        // Retrieve the FeatureQuery
                        Xrecord oXRFeatureQuery = (Xrecord)tr.GetObject(fc.GetAt("FeatureQuery"), OpenMode.ForRead, false);
                        // The filter is an outer AND of the type group followed by every query
                        // term; for Point it reads <and, <or, POINT, INSERT, SHAPE, HATCH, PROXY,
                        // or>, the query terms, and>.
                        ResultBuffer buf = new ResultBuffer(new TypedValue(-4, "<and"));
                        if (featureType == "Polyline")
                        {
                            for (int i = 0; i < tvPolyline.Length; i++)
                                buf.Add(tvPolyline[i]);
                        }
                        else if (featureType == "Point")
                        {
                            for (int i = 0; i < tvPoint.Length; i++)
                                buf.Add(tvPoint[i]);
                        }
                        else if (featureType == "Polygon")
                        {
                            for (int i = 0; i < tvPolygon.Length; i++)
                                buf.Add(tvPolygon[i]);
                        }
                        else if (featureType == "Annotation")
                        {
                            for (int i = 0; i < tvAnnotation.Length; i++)
                                buf.Add(tvAnnotation[i]);
                        }
                        else if (featureType == "MultiPatch")
                        {
                            for (int i = 0; i < tvMultiPatch.Length; i++)
                                buf.Add(tvMultiPatch[i]);
                        }
                        // An unrecognised type adds no type group, so only the stored query
                        // restricts the selection.
                        var tvQ = oXRFeatureQuery.Data.AsArray();
                        for (int i = 0; i < tvQ.Length; i++)
                            buf.Add(tvQ[i]);
                        // The closing bracket must come last to balance the opening <and.
                        buf.Add(new TypedValue(-4, "and>"));
                        SelectionFilter filter = new SelectionFilter(buf.AsArray());
                        Editor ed1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                        // SelectAll scans the whole drawing without prompting the user.
                        PromptSelectionResult psr = ed1.SelectAll(filter);
                        // Both the status and the count are checked before ids are taken, so an
                        // empty result does nothing.
                        if (psr.Status == PromptStatus.OK && psr.Value.Count > 0)
                        {
                            ObjectId[] oid = psr.Value.GetObjectIds();
                            // Display the entities using a highlight
                            Utils.SelectObjects(oid);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// In read mode this returns null when ESRI_FEATURES is missing; in write mode it creates
        /// the dictionary under the named objects dictionary.
        /// </summary>
        private DBDictionary OpenFeatureDatasetDictionary(Database db, Transaction t, OpenMode mode)
        {
            DBDictionary db_dict;
            DBDictionary nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, mode, false);
            try
            {
                db_dict = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                return db_dict;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    // Cannot add a new dictionary unless opened for write...
                    return null;
                else
                {
                    // OK, now we can add
                    db_dict = new DBDictionary();
                    nod.SetAt(FC_DictName, db_dict);
                    t.AddNewlyCreatedDBObject(db_dict, true);

                    db_dict = (DBDictionary)t.GetObject(nod.GetAt(FC_DictName), mode, false);
                    return db_dict;
                }
            }
        }

        /// <summary>
        /// This builds on the dataset lookup; in read mode a null parent makes GetAt throw, and the
        /// catch turns that into null.
        /// </summary>
        private DBDictionary OpenFeatureClassDictionary(Database db, String name, Transaction t, OpenMode mode)
        {
            DBDictionary fc = OpenFeatureDatasetDictionary(db, t, mode);
            try
            {
                DBDictionary fcl = (DBDictionary)t.GetObject(fc.GetAt(name), mode, false);
                return fcl;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    return null;
                else
                {
                    DBDictionary fcldict = new DBDictionary();
                    fc.SetAt(name, fcldict);
                    t.AddNewlyCreatedDBObject(fcldict, true);
                    fcldict = (DBDictionary)t.GetObject(fc.GetAt(name), mode, false);
                    return fcldict;
                }
            }
        }
        /// <summary>
        /// This resolves the class's ESRI_ATTRIBUTES subdictionary, creating it only in write mode.
        /// </summary>
        private DBDictionary OpenFeatureClassAttributeDictionary(Database db, String name, Transaction t, OpenMode mode)
        {
            DBDictionary fcl = OpenFeatureClassDictionary(db, name, t, mode);
            try
            {
                DBDictionary fclattr = (DBDictionary)t.GetObject(fcl.GetAt(FC_Attr), mode, false);
                return fclattr;
            }
            catch
            {
                if (mode != OpenMode.ForWrite)
                    return null;
                else
                {
                    DBDictionary fcattr = new DBDictionary();
                    fcl.SetAt(FC_Attr, fcattr);
                    t.AddNewlyCreatedDBObject(fcattr, true);
                    fcattr = (DBDictionary)t.GetObject(fcl.GetAt(FC_Attr), mode, false);
                    return fcattr;
                }
            }
        }
    }
}
