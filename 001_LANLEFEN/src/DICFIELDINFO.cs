/*
 * Reads a password-protected Excel configuration workbook into lookup dictionaries. DicFieldValues
 * turns the "Mapping" sheet into a case-insensitive map from each column-1 value to all of its
 * column-2 values. DicSatusValues collects column-2 to column-3 pairs from the "Status" sheet rows
 * whose column 1 matches a given layer name. Both methods open the file with the password from
 * Configuration.Instance() and skip the header row. Both report a missing sheet or any exception
 * in a message box and return whatever they have gathered so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using OfficeOpenXml;


namespace LANLEFEN
{
    public class DicFieldInfo
    {
        private static ObjectId entobjid;

        /// <summary>
        /// Reads and writes the static field, so every DicFieldInfo instance sees the same
        /// ObjectId.
        /// </summary>
        public ObjectId entobjectid
        {
            get { return DicFieldInfo.entobjid; }
            set { DicFieldInfo.entobjid = value; }
        }


        public static Dictionary<string, List<string>> DicFieldValues(string InputPath)
        {

            // Keys compare ignoring case, so rows keyed "Valve" and "VALVE" merge into one list.
            Dictionary<string, List<string>> charsheetlegend = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);

            try
            {

                FileInfo finfo = new FileInfo(InputPath);
                using (ExcelPackage package = new ExcelPackage(finfo, Configuration.Instance().Password))
                {


                    ExcelWorksheet workSheet = package.Workbook.Worksheets["Mapping"];

                    if (workSheet == null)
                    {
                        MessageBox.Show(" No \"Mapping\" worksheet in the excel configuration file ", "VALVANIX Toolbar");
                        return charsheetlegend;
                    }

                    int maxRowIndex = workSheet.Dimension.End.Row;

                    // Row 1 is treated as a header, and reading runs to the last used row of the
                    // sheet.
                    for (int rowIndex = 2; rowIndex <= maxRowIndex; rowIndex++)
                    {
                        string k = "";

                        for (int colIndex = 1; colIndex <= 2; colIndex++)
                        {
                            if (colIndex == 1)
                            {
                                k = Convert.ToString(workSheet.Cells[rowIndex, colIndex].Value);
                            }
                            else
                            {
                                string s2 = Convert.ToString(workSheet.Cells[rowIndex, colIndex].Value);

                                // Each value is upper-cased and gets a "|" appended. For example,
                                // rows ("Valve","tag") and ("valve","id") give "Valve" → ["TAG|",
                                // "ID|"]. A blank column-1 cell becomes the key "".
                                if (!charsheetlegend.ContainsKey(k))

                                    charsheetlegend.Add(k, new List<string>() { s2.ToUpper() + "|" ?? "" });

                                else
                                    charsheetlegend[k].Add(s2.ToUpper() + "|" ?? "");
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");

            }

            // After an exception, the map holds only the rows read before it.
            return charsheetlegend;

        }

        public static Dictionary<string, string> DicSatusValues(string InputPath, string LayerName)
        {
            Dictionary<string, string> charsheetlegend = new Dictionary<string, string>();

            try
            {
                FileInfo finfo = new FileInfo(InputPath);
                using (ExcelPackage package = new ExcelPackage(finfo, Configuration.Instance().Password))
                {


                    ExcelWorksheet workSheet = package.Workbook.Worksheets["Status"];
                    if (workSheet == null)
                    {
                        MessageBox.Show(" No \"Status\" worksheet in the excel configuration file ", "VALVANIX Toolbar");
                        return charsheetlegend;
                    }

                    int maxRowIndex = workSheet.Dimension.End.Row;

                    for (int rowIndex = 2; rowIndex <= maxRowIndex; rowIndex++)
                    {
                        string s1 = Convert.ToString(workSheet.Cells[rowIndex, 1].Value);

                        // Layer names match ignoring case, and a blank column-1 cell reads as "".
                        if (s1.ToUpper() == LayerName.ToUpper())
                        {
                            string s2 = Convert.ToString(workSheet.Cells[rowIndex, 2].Value);
                            string s3 = Convert.ToString(workSheet.Cells[rowIndex, 3].Value);
                            // A column-2 value repeated for the same layer makes Add throw. The
                            // catch shows the message and returns the pairs collected up to that
                            // row.
                            charsheetlegend.Add(s2, s3);
                        }
                        else { continue; }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "VALVANIX Toolbar");
            }
            return charsheetlegend;
        }
    }

}
