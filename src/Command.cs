/*
 * Exports the active Revit document's levels and rooms to a text file the user picks, for BBES.
 * Execute asks for the target path first and returns Cancelled if the dialog is not confirmed. It
 * then walks every element once, adding level names to one buffer and room records to another.
 * Each room record holds its number, name, level name (or NONE), its boundary loop count and, for
 * each loop, a segment count followed by that segment's points. The two buffers are joined as a
 * levels section and a rooms section, each closed by [END], and written in one go, while any
 * exception becomes the command's message with a Failed result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms ;

using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Rooms;

namespace calreTo.Revit.Plugin.Export
{
    public class Command : IExternalCommand
    {
        /// <summary>
        /// Returns the point reached by moving PfLength from PpFrom in the XY plane at angle
        /// PfAngle in radians, keeping PpFrom's Z; for example, from (1,2,5) with angle 0 and
        /// length 3 it gives (4,2,5).
        /// </summary>
        private XYZ polar(XYZ PpFrom, double PfAngle, double PfLength)
        {
            XYZ ppResult = new XYZ(0, 0, 0);
            ppResult.X = PpFrom.X + Math.Cos(PfAngle) * PfLength;
            ppResult.Y = PpFrom.Y + Math.Sin(PfAngle) * PfLength;
            ppResult.Z = PpFrom.Z;
            return ppResult;
        }
        public IExternalCommand.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                const string crt = "\r\n";
                CultureInfo fmt = CultureInfo.InvariantCulture;
                Autodesk.Revit.Application app = commandData.Application;
                Document doc = app.ActiveDocument;
                ElementIterator iter = doc.Elements;

                // The path is chosen before the element pass, so cancelling the dialog returns
                // before any element is read and no file is written.
                string saveBrxFileName;
                using (SaveFileDialog saveBrxDialog = new SaveFileDialog())
                {
                    saveBrxDialog.Title = "Export data to BBES";
                    saveBrxDialog.Filter = "BRX(BBES Room eXport file)(*.brx)|*.brx";
                    saveBrxDialog.RestoreDirectory = true; // Restores current directory
                    if (DialogResult.OK == saveBrxDialog.ShowDialog())
                    {
                        saveBrxFileName = saveBrxDialog.FileName;
                    }
                    else
                    {
                        return IExternalCommand.Result.Cancelled;
                    }
                }


                // Levels and rooms go into separate buffers during the same pass, so levels can be
                // written ahead of rooms whatever order the iterator yields them in.
                string newFile = "[ROOMS]" + crt;
                string levelsText = "[LEVELS]" + crt;

                iter.Reset();
                while (iter.MoveNext())
                {

                    Object o = iter.Current;


                    if (o is Level)
                    {
                        Level level = o as Level;
                        levelsText = levelsText + level.Name + crt;
                    }


                    // Only Room elements whose category name is exactly "Rooms" are exported; any
                    // other Room object is skipped.
                    if (o is Room && (o as Room).Category.Name == "Rooms")
                    {
                        Room rm = o as Room;

                        newFile = newFile + rm.Number + crt;
                        newFile = newFile + rm.Name + crt;
                        // A room without a level still gets a level line, written as NONE, so
                        // every record has the same number of header lines.
                        if (rm.Level != null)
                            newFile = newFile + rm.Level.Name + crt;
                        else
                            newFile = newFile + "NONE" + crt; 
                        
                        
                        // A room with no boundary writes a loop count of 0 and no loop data, so a
                        // reader expecting a count still finds one.
                        if (rm.Boundary == null) newFile = newFile + "0" + crt;
                        else
                        {
                            BoundarySegmentArrayArray bouSegArrAr = rm.Boundary;

                            // Each count is written before its items, so a reader knows how many
                            // loops follow and, per loop, how many segments; one rectangular loop
                            // writes 1, then 4, then four segment blocks.
                            newFile = newFile + bouSegArrAr.Size.ToString() + crt;

                            for (int i = 0; i < bouSegArrAr.Size; i++)
                            {
                                BoundarySegmentArray bouSegAr = bouSegArrAr[i];

                                newFile = newFile + bouSegAr.Size.ToString() + crt;
                                for (int j = 0; j < bouSegAr.Size; j++)
                                {
                                    BoundarySegment bouSeg = bouSegAr[j];
                                    XYZ ppP1 = bouSeg.Curve.get_EndPoint(0);
                                    XYZ ppP2 = bouSeg.Curve.get_EndPoint(1);
                                    // Segment type codes: 3 marks an arc and is followed by
                                    // centre, start and end lines; 2 marks any other curve and is
                                    // followed by start and end only, so such curves are stored by
                                    // their endpoints.
                                    if (bouSeg.Curve is Arc)
                                    {
                                        Arc curve = bouSeg.Curve as Arc;
                                        newFile = newFile + "3" + crt;
                                        // Coordinates use the invariant culture's number format, so
                                        // a culture with a comma decimal separator cannot make the
                                        // comma-separated fields ambiguous.
                                        newFile = newFile + curve.Center.X.ToString(fmt) + "," + curve.Center.Y.ToString(fmt) + "," + curve.Center.Z.ToString(fmt) + crt;
                                        newFile = newFile + ppP1.X.ToString(fmt) + "," + ppP1.Y.ToString(fmt) + "," + ppP1.Z.ToString(fmt) + crt;
                                        newFile = newFile + ppP2.X.ToString(fmt) + "," + ppP2.Y.ToString(fmt) + "," + ppP2.Z.ToString(fmt) + crt;
                                    }
                                    else
                                    {
                                        newFile = newFile + "2" + crt;
                                        newFile = newFile + ppP1.X.ToString(fmt) + "," + ppP1.Y.ToString(fmt) + "," + ppP1.Z.ToString(fmt) + crt;
                                        newFile = newFile + ppP2.X.ToString(fmt) + "," + ppP2.Y.ToString(fmt) + "," + ppP2.Z.ToString(fmt) + crt;
                                    }
                                }
                            }
                        }
                    }
                }

                // The final layout is [LEVELS], level names, [END], then [ROOMS], room records,
                // [END].
                newFile = levelsText + "[END]" + crt + newFile + "[END]" + crt;
                if (newFile.Length > 0)
                {
                    using (StreamWriter toWriteFile = new StreamWriter(saveBrxFileName))
                    {
                        toWriteFile.WriteLine(newFile);
                        toWriteFile.Close();
                    }
                    MessageBox.Show("BBES export complete.", "BBES Revit plug-in");
                }

                return IExternalCommand.Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any failure, including dialog or file write errors, is reported through message
                // with a Failed result instead of escaping to Revit.
                message = ex.Message;
                return IExternalCommand.Result.Failed;
            }
        }
    }
}
