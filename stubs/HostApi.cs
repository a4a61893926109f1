// Stand-in for the CAD host's plug-in API: only the members the export command calls, and a
// Contents list through which a host puts levels and rooms into a document. Not the host itself.
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Rooms;

namespace Autodesk.Revit
{
    public interface IExternalCommand
    {
        enum Result { Succeeded, Failed, Cancelled }
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData { public Application Application { get; set; } }

    public class Application { public Document ActiveDocument { get; set; } }

    public class Document
    {
        public List<object> Contents { get; } = new List<object>();
        public ElementIterator Elements => new ElementIterator(Contents);
    }

    public class ElementIterator
    {
        private readonly IEnumerator items;
        public ElementIterator(IEnumerable elements) { items = elements.GetEnumerator(); }
        public void Reset() => items.Reset();
        public bool MoveNext() => items.MoveNext();
        public object Current => items.Current;
    }

    public class ElementSet { }
}

namespace Autodesk.Revit.Elements
{
    public class Category { public string Name { get; set; } }

    public class Level { public string Name { get; set; } }

    public class Room
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public Level Level { get; set; }
        public BoundarySegmentArrayArray Boundary { get; set; }
        public Category Category { get; set; } = new Category { Name = "Rooms" };
    }
}

namespace Autodesk.Revit.Geometry
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class Curve
    {
        private readonly XYZ[] ends;
        public Curve(XYZ start, XYZ end) { ends = new[] { start, end }; }
        public XYZ get_EndPoint(int index) => ends[index];
    }

    public class Arc : Curve
    {
        public Arc(XYZ center, XYZ start, XYZ end) : base(start, end) { Center = center; }
        public XYZ Center { get; }
    }
}

namespace Autodesk.Revit.Rooms
{
    public class HostArray<T> : List<T> { public int Size => Count; }

    public class BoundarySegmentArray : HostArray<BoundarySegment> { }

    public class BoundarySegmentArrayArray : HostArray<BoundarySegmentArray> { }

    public class BoundarySegment
    {
        public BoundarySegment(Curve curve) { Curve = curve; }
        public Curve Curve { get; }
    }
}
