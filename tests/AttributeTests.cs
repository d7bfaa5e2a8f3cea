/*
 * Tests the plug-in's attribute commands end to end. Each test runs commands such as EditXrec,
 * ValvanixCommit, DataTrans and ROTATE through Host.Run with the typed input, and drives the form
 * from a callback registered before the run. It then reads back the stored NAME|value pairs
 * (Draw.Values) and the typed attribute values (Draw.Attributes). xUnit makes a new instance per
 * test, so the constructor builds a fresh drawing each time: two pipes on WATER_PIPE (one with a
 * full record), a valve block with its record, and a text on TEXT. Tests that change the static
 * configuration in FrmXrecord put it back in finally blocks, so later tests see the workbook's
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADHost;
using LANLEFEN;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests
{
    public class AttributeTests
    {
        /// <summary>
        /// NAME|value pairs in stored field order, which the form's rows are expected to follow;
        /// DEPTH_M holds -9999, which the form is expected to show blank, and INSTALLDATE is empty.
        /// </summary>
        static readonly string[] PipeRecord = { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "DIAMETER_MM|150", "DEPTH_M|-9999", "MATERIAL|PVC", "INSTALLDATE|", "STATUSINDICATOR|Planned" };
        /// <summary>
        /// Assigned in the constructor; b is looked up again by handle in the rotate test after
        /// SaveAs, so that it is an id of the current Draw.Db.
        /// </summary>
        ObjectId p, q, b, t;

        // P with a full record and Q with none on WATER_PIPE, a valve block with ANGLE|0, a text on an unconfigured layer.
        public AttributeTests()
        {
            Draw.New("TEXT");
            p = Draw.Pline("WATER_PIPE", 0, 0, 10, 0);
            Draw.Record(p, "WATER_PIPE", PipeRecord);
            q = Draw.Pline("WATER_PIPE", 0, 5, 10, 5);
            t = Draw.Add(new DBText { TextString = "T", Position = new Point3d(3, 3, 0) }, "TEXT");
            b = Draw.Block("VALVE", "VALVE_GATE", 20, 0);
            Draw.Record(b, "VALVE", "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|0", "SIZE_MM|-9999", "INSTALLDATE|");
        }

        /// <summary>
        /// Expected typed values of a pipe record: integer fields as int, DEPTH_M as double (so
        /// -9999 becomes -9999.0), text and the empty date as strings; only DIAMETER_MM varies
        /// between tests.
        /// </summary>
        static Dictionary<string, object> PipeTyped(int diameter) => new Dictionary<string, object> {
            ["SUBTYPECD"] = 1, ["SUBMISSIONTYPE"] = 1, ["DIAMETER_MM"] = diameter, ["DEPTH_M"] = -9999.0,
            ["MATERIAL"] = "PVC", ["INSTALLDATE"] = "", ["STATUSINDICATOR"] = "Planned" };

        /// <summary>
        /// Both sides are sorted by key so field order does not matter; pairs compare their boxed
        /// values with Equals, so an int 150 would not equal a double 150.0 and the field types are
        /// checked too.
        /// </summary>
        static void AssertTyped(Dictionary<string, object> expected, ObjectId id) =>
            Assert.Equal(expected.OrderBy(kv => kv.Key), Draw.Attributes(id).OrderBy(kv => kv.Key));

        [Fact]
        public void EditXrecEditsThePickedFeatureAndRefusesOtherLayers()
        {
            // Sets the palette side to Service, so the style check below can show that the
            // record's own subtype, Main, decides the colour.
            User_SyroRios.NodeInfo = "Service";
            // A colour other than the one the submit should apply, so the later check for colour 5
            // proves the style was rewritten.
            Draw.Get<Polyline>(p).ColorIndex = 1;
            Form form = null;
            // The callback picks 5 March 2024 for INSTALLDATE and submits with DIAMETER_MM at 200;
            // the date is expected back month first, as 03/05/2024.
            Ui.Answer(f => { form = f; AttributeForm.PickDate(f, "INSTALLDATE", new DateTime(2024, 3, 5)); AttributeForm.Submitting("DIAMETER_MM", "200")(f); });
            Host.Run("EditXrec\n" + p.Handle + "\n");

            Assert.Equal("WATER_PIPE", form.Text);
            // Rows appear in the stored record's field order.
            Assert.Equal(PipeRecord.Select(r => r.Split('|')[0]), Ui.Find<DataGridView>(form, "DGVEditAttributes").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            var subtype = AttributeForm.Row(form, "SUBTYPECD");
            // SUBTYPECD is a combo box of subtype names; the stored code 1 shows as Main, and
            // SUBMISSIONTYPE code 1 shows as Proposed.
            Assert.Equal(new object[] { "Main", "Service" }, ((DataGridViewComboBoxCell)subtype.Cells[1]).Items.Cast<object>());
            Assert.Equal("Main", AttributeForm.Value(form, "SUBTYPECD"));
            Assert.Equal("Proposed", AttributeForm.Value(form, "SUBMISSIONTYPE"));
            Assert.True(subtype.ReadOnly && AttributeForm.Row(form, "SUBMISSIONTYPE").ReadOnly && !AttributeForm.Row(form, "DIAMETER_MM").ReadOnly);
            Assert.Equal("", AttributeForm.Value(form, "DEPTH_M"));   // -9999 shows blank

            // Only the edited pairs change: DIAMETER_MM 150 becomes 200 and the empty date becomes
            // 03/05/2024; DEPTH_M|-9999 is written back unchanged even though the form showed it
            // blank.
            Assert.Equal(PipeRecord.Select(r => r == "DIAMETER_MM|150" ? "DIAMETER_MM|200" : r == "INSTALLDATE|" ? "INSTALLDATE|03/05/2024" : r), Draw.Values(p, "WATER_PIPE"));
            var typed = PipeTyped(200);
            typed["INSTALLDATE"] = "03/05/2024";
            AssertTyped(typed, p);
            var pl = Draw.Get<Polyline>(p);
            Assert.Equal((5, "CONTINUOUS", LineWeight.LineWeight050), (pl.ColorIndex, Draw.Linetype(pl), pl.LineWeight));   // Main's colour, not the palette's Service
            Assert.Empty(Ui.Boxes);

            // A stored code that the domain does not list is shown and submitted as it is.
            Draw.Record(q, "WATER_PIPE", "SUBTYPECD|3", "SUBMISSIONTYPE|1", "DIAMETER_MM|150");
            Ui.Answer(f => { form = f; AttributeForm.Submit(f); });
            Host.Run("EditXrec\n" + q.Handle + "\n");
            Assert.Equal("3", AttributeForm.Value(form, "SUBTYPECD"));
            // Fields missing from the stored record are not added on submit, so the record stays
            // three pairs long.
            Assert.Equal(new[] { "SUBTYPECD|3", "SUBMISSIONTYPE|1", "DIAMETER_MM|150" }, Draw.Values(q, "WATER_PIPE"));
            Assert.Empty(Ui.Boxes);

            // The text sits on TEXT, a layer with no configuration, so the command refuses it and
            // nothing is attached to it.
            Host.Run("EditXrec\n" + t.Handle + "\n");
            Assert.Equal(new[] { "Selected entity layer is not standard VALVANIX GIS layer." }, Ui.Boxes);
            Assert.True(Draw.Get<DBText>(t).ExtensionDictionary.IsNull);
        }

        [Fact]
        public void EditXrecOpensAFeatureOnALayerThatOnlyTheMappingSheetLists()
        {
            FrmXrecord.DicDataType["HYDRANT"] = FrmXrecord.DicDataType["WATER_PIPE"];   // as read from a workbook whose
            FrmXrecord.DicDoms["HYDRANT"] = FrmXrecord.DicDoms["WATER_PIPE"];           // DWG_Layers sheet lacks HYDRANT
            Draw.Layer("HYDRANT");
            var h = Draw.Pline("HYDRANT", 0, 20, 10, 20);
            Draw.Record(h, "HYDRANT", PipeRecord);
            Form form = null;
            // The finally block removes HYDRANT from the static dictionaries even if the run
            // throws, so no other test sees it.
            try
            {
                Ui.Answer(f => { form = f; AttributeForm.Cancel(f); });
                Host.Run("EditXrec\n" + h.Handle + "\n");
            }
            finally { FrmXrecord.DicDataType.Remove("HYDRANT"); FrmXrecord.DicDoms.Remove("HYDRANT"); }
            Assert.Equal("Main", AttributeForm.Value(form, "SUBTYPECD"));
            Assert.True(AttributeForm.Row(form, "SUBTYPECD").ReadOnly);   // no key field configured
            Assert.Empty(Ui.Boxes);
        }

        // Fills the form of P, submits, notes each field's error, then cancels; nothing is written.
        Dictionary<string, string> SubmitRejected(params string[] pairs)
        {
            var errors = new Dictionary<string, string>();
            Ui.Answer(f =>
            {
                AttributeForm.Set(f, pairs);
                AttributeForm.Submit(f);
                // Every field's error is read; a field that passed gives an empty string after
                // Trim.
                foreach (var field in PipeRecord.Select(r => r.Split('|')[0])) errors[field] = AttributeForm.Error(f, field).Trim();
                AttributeForm.Set(f, "DIAMETER_MM", "300", "MATERIAL", "PVC", "INSTALLDATE", "");   // valid and changed: Cancel still writes nothing
                AttributeForm.Cancel(f);
            });
            Host.Run("EditXrec\n" + p.Handle + "\n");
            // One message for the whole rejected submit, however many fields are wrong.
            Assert.Equal(new[] { "Fill mandatory attributes and then submit" }, Ui.Boxes);
            Assert.Equal(PipeRecord, Draw.Values(p, "WATER_PIPE"));
            Assert.Null(Draw.Attributes(p));
            return errors;
        }

        [Fact]
        public void FormRefusesAnEmptyMandatoryFieldAndCancelWritesNothing()
        {
            var errors = SubmitRejected("DIAMETER_MM", "", "MATERIAL", "Steel");   // DIAMETER_MM is mandatory for Proposed, MATERIAL not
            Assert.Equal("Field Should not blank", errors["DIAMETER_MM"]);
            Assert.Equal("", errors["MATERIAL"]);
        }

        [Fact]
        public void FormRefusesValuesOfTheWrongType()
        {
            // Four cases: letters in an integer field, a date not in MM/DD/YYYY form, 21
            // characters where MATERIAL allows 20, and a decimal DEPTH_M, which is accepted.
            var errors = SubmitRejected("DIAMETER_MM", "12a", "INSTALLDATE", "2024-03-15", "MATERIAL", new string('x', 21), "DEPTH_M", "1.5");
            Assert.Equal("Enter integer value", errors["DIAMETER_MM"]);
            Assert.Equal("Enter Date value(MM/DD/YYYY)", errors["INSTALLDATE"]);
            Assert.Equal("Field Value Length is exceed", errors["MATERIAL"]);
            Assert.Equal("", errors["DEPTH_M"]);

            // Cleared because SubmitRejected expects exactly one message from its own run.
            Ui.Boxes.Clear();
            Assert.Equal("Enter Date value(MM/DD/YYYY)", SubmitRejected("INSTALLDATE", "13/25/2024")["INSTALLDATE"]);   // no 13th month
        }

        [Fact]
        public void FormRefusesToSubmitWhatItCannotCheck()
        {
            // The configured array for MATERIAL; index 1 is its length cell, which the finally
            // block sets back to 20.
            var material = FrmXrecord.DicDataType["WATER_PIPE"]["MATERIAL"];
            material[1] = "";   // as read from a workbook whose MATERIAL length cell is blank
            try
            {
                Ui.Answer(f => { AttributeForm.Set(f, "MATERIAL", "Steel"); AttributeForm.Submit(f); AttributeForm.Cancel(f); });
                Host.Run("EditXrec\n" + p.Handle + "\n");
            }
            finally { material[1] = "20"; }
            // With no length to check against, the submit is refused with the same message as a
            // blank mandatory field, and the stored pairs stay as they were.
            Assert.Equal("Fill mandatory attributes and then submit", Ui.Boxes.Last());
            Assert.Equal(PipeRecord, Draw.Values(p, "WATER_PIPE"));
        }

        [Fact]
        public void CommitRebuildsEachFeatureUnderItsOwnLayerWhateverTheCurrentLayer()
        {
            // The valve's stored ANGLE is changed to 45 before the commit, and CLAYER is set to
            // VALVE, to show that each entity is rebuilt from its own layer's table.
            Draw.Record(b, "VALVE", "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|45", "SIZE_MM|-9999", "INSTALLDATE|");
            AcApp.SetSystemVariable("CLAYER", "VALVE");
            Host.Run("ValvanixCommit\n");

            Assert.Empty(Ui.Boxes);
            Assert.Equal(PipeRecord, Draw.Values(p, "WATER_PIPE"));
            // The pipe gets no VALVE record, even though VALVE was the current layer.
            Assert.Null(Draw.Values(p, "VALVE"));
            AssertTyped(PipeTyped(150), p);
            Assert.Equal(new[] { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|45", "SIZE_MM|-9999", "INSTALLDATE|" }, Draw.Values(b, "VALVE"));
            // Typed values follow the valve's field types: ANGLE as the double 45.0, SIZE_MM as an
            // int.
            AssertTyped(new Dictionary<string, object> { ["SUBTYPECD"] = 1, ["SUBMISSIONTYPE"] = 1, ["ANGLE"] = 45.0, ["SIZE_MM"] = -9999, ["INSTALLDATE"] = "" }, b);
            // q has no stored record, so the commit gives it no typed attributes.
            Assert.Null(Draw.Attributes(q));
        }

        [Fact]
        public void DataTransCopiesTheBaseRecordToTargetsOnItsLayer()
        {
            var pl = Draw.Get<Polyline>(p);
            // Style values that differ from the layer defaults, so the copy to q can be checked
            // for colour, linetype and lineweight as well as data.
            pl.ColorIndex = 2; pl.LinetypeId = Draw.Get<LinetypeTable>(Draw.Db.LinetypeTableId)["DASHED"]; pl.LineWeight = LineWeight.LineWeight035;
            // Input is the base p, then the targets q and t on one line; t is on TEXT and is
            // refused, so 1 of the 2 targets is processed.
            string text = Host.Run("DataTrans\n" + p.Handle + "\n" + q.Handle + " " + t.Handle + "\n");

            var ql = Draw.Get<Polyline>(q);
            Assert.Equal(("WATER_PIPE", 2, "DASHED", LineWeight.LineWeight035), (ql.Layer, ql.ColorIndex, Draw.Linetype(ql), ql.LineWeight));
            Assert.Equal(PipeRecord, Draw.Values(q, "WATER_PIPE"));
            AssertTyped(PipeTyped(150), q);
            Assert.Equal(new[] { "\n Selected entity layer should match with target entity layer." }, Ui.Boxes);
            Assert.True(Draw.Get<DBText>(t).ExtensionDictionary.IsNull);
            Assert.Equal("TEXT", Draw.Get<DBText>(t).Layer);
            Assert.Contains("Processing...:1 Entities Data transfer Out 2\n Xrecord transfored successfully...", text);

            Ui.Boxes.Clear();
            // Two entities where one source is expected: the source prompt comes back as a message
            // and the command stops before asking for targets.
            text = Host.Run("DataTrans\n" + p.Handle + " " + q.Handle + "\n");
            Assert.Equal(new[] { "\n Select Source Entity..:" }, Ui.Boxes);
            Assert.DoesNotContain("Select Target", text);
        }

        [Fact]
        public void RotatingABlockInAnOpenedDrawingRewritesItsAngleWhicheverEntityIsNewest()
        {
            // A polyline drawn after the valve, so the rotate handling cannot rely on the valve
            // being the newest entity.
            Draw.Pline("WATER_PIPE", 0, 30, 10, 30);
            // Saved under a fresh folder in the temp path; the GUID keeps runs apart.
            Draw.SaveAs(Path.Combine(Path.GetTempPath(), "attrib-" + Guid.NewGuid().ToString("N"), "rotate.dwg"));
            b = Draw.Db.GetObjectId(false, b.Handle, 0);
            // An empty selection ends the command at its prompt with no error.
            Assert.EndsWith("Select objects: ", Host.Run("ROTATE\n\n"));   // nothing picked, nothing rotated: no error
            // Rotates the valve by 90 degrees about its insertion point 20,0; the stored ANGLE
            // becomes 90 and the typed value 90.0.
            Host.Run("ROTATE\n" + b.Handle + "\n20,0\n90\n");
            Assert.Equal(new[] { "SUBTYPECD|1", "SUBMISSIONTYPE|1", "ANGLE|90", "SIZE_MM|-9999", "INSTALLDATE|" }, Draw.Values(b, "VALVE"));
            Assert.Equal(90.0, Draw.Attributes(b)["ANGLE"]);
            Assert.Empty(Ui.Boxes);
        }
    }
}
