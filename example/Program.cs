/*
 * Builds a two-level document with two rooms and runs the export command on it, as the host would.
 * Model fills Document.Contents, which the host stub walks as the document's elements. Main calls
 * Execute with an empty element set, and prints the message only on failure.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Rooms;
using calreTo.Revit.Plugin.Export;

namespace ExportExample
{
    // Does the host's part: puts a small model into a document and runs the export command on it.
    public static class Program
    {
        public static Document Model()
        {
            var ground = new Level { Name = "Ground" };
            var upper = new Level { Name = "Upper" };
            // These are the corners of a 4 by 3 rectangle at height 0, linked in order and back to
            // a, so each segment ends where the next begins.
            XYZ a = new XYZ(0, 0, 0), b = new XYZ(4, 0, 0), c = new XYZ(4, 3, 0), d = new XYZ(0, 3, 0);
            var square = new BoundarySegmentArray
            {
                new BoundarySegment(new Curve(a, b)), new BoundarySegment(new Curve(b, c)),
                new BoundarySegment(new Curve(c, d)), new BoundarySegment(new Curve(d, a)),
            };
            // This is a half disc at height 3: an arc about (2, 0, 3) from (4, 0, 3) to (0, 0, 3),
            // closed by a straight segment back to its start.
            var halfDisc = new BoundarySegmentArray
            {
                new BoundarySegment(new Arc(new XYZ(2, 0, 3), new XYZ(4, 0, 3), new XYZ(0, 0, 3))),
                new BoundarySegment(new Curve(new XYZ(0, 0, 3), new XYZ(4, 0, 3))),
            };
            var doc = new Document();
            doc.Contents.AddRange(new object[] {
                ground, upper,
                new Room { Number = "101", Name = "Office", Level = ground, Boundary = new BoundarySegmentArrayArray { square } },
                new Room { Number = "201", Name = "Lounge", Level = upper, Boundary = new BoundarySegmentArrayArray { halfDisc } },
            });
            return doc;
        }

        /// <summary>
        /// The command shows Windows Forms dialogs, which need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string message = null;
            var data = new ExternalCommandData { Application = new Application { ActiveDocument = Model() } };
            var result = new Command().Execute(data, ref message, new ElementSet());
            Console.WriteLine(result == IExternalCommand.Result.Failed ? result + ": " + message : result.ToString());
        }
    }
}
