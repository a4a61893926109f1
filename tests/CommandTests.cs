/*
 * Runs the export command end to end on the example model and checks the written file, the cancel
 * path and the failure path. Run starts a timer before Execute, so its ticks answer the command's
 * modal dialogs on this same thread. Run disposes the timer afterwards whatever the outcome. Each
 * test writes to its own fresh temporary path from NewFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Elements;
using Autodesk.Revit.Geometry;
using Autodesk.Revit.Rooms;
using calreTo.Revit.Plugin.Export;
using ExportExample;
using Xunit;

public class CommandTests
{
    // Runs the command as the host would, answering its dialogs: the file name, then the button (Save or
    // Cancel), then OK on the message box.
    static IExternalCommand.Result Run(Document doc, string fileName, string button, out string message)
    {
        // A Windows Forms timer ticks only through this thread's message loop, which the modal
        // dialog runs. A form with an editable combo box gets the file name and the given button;
        // any other form gets OK.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                var controls = All(form).ToList();
                var box = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (box != null) box.Text = fileName;
                controls.OfType<Button>().FirstOrDefault(b => b.Text == (box == null ? "OK" : button))?.PerformClick();
            }
        };
        timer.Start();
        message = null;
        var data = new ExternalCommandData { Application = new Autodesk.Revit.Application { ActiveDocument = doc } };
        try { return new Command().Execute(data, ref message, new ElementSet()); }
        finally { timer.Dispose(); }
    }

    /// <summary>
    /// This walks depth first, so controls nested in panels are found too.
    /// </summary>
    static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    static string NewFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".brx");

    [Fact]
    public void ExportsLevelsThenRoomsWithTheirLoops()
    {
        var doc = Program.Model();
        doc.Contents.Add(new Room { Number = "301", Name = "Store" });
        // This room is missing from the expected text, so only rooms of category Rooms are
        // exported. Room 301 has no level and no loops and comes out as NONE and 0.
        doc.Contents.Add(new Room { Number = "401", Name = "Area", Category = new Category { Name = "Areas" } });
        doc.Contents.Add(new Room { Number = "501", Name = "Hall", Boundary = new BoundarySegmentArrayArray {
            new BoundarySegmentArray { new BoundarySegment(new Curve(new XYZ(0.5, 0, 0), new XYZ(1.5, 2.25, 0))) } } });
        var file = NewFile();
        var thread = System.Threading.Thread.CurrentThread;
        var culture = thread.CurrentCulture;
        thread.CurrentCulture = new CultureInfo("de-DE"); // a comma decimal separator
        // The command runs on this thread and so sees the comma culture. Yet the expected 0.5 and
        // 2.25 show that numbers are written with a period. The culture is restored even if the
        // assertion fails.
        try { Assert.Equal(IExternalCommand.Result.Succeeded, Run(doc, file, "Save", out _)); }
        finally { thread.CurrentCulture = culture; }

        // Each room is written as its number, name, level or NONE, and loop count. Then each loop
        // gives its segment count, and each segment gives its point count and points. The arc
        // gives 3 points, centre first. The trailing empty element plus NewLine means the file
        // ends with a blank line.
        var expected = string.Join("\r\n", "[LEVELS]", "Ground", "Upper", "[END]", "[ROOMS]",
            "101", "Office", "Ground", "1", "4", "2", "0,0,0", "4,0,0", "2", "4,0,0", "4,3,0",
            "2", "4,3,0", "0,3,0", "2", "0,3,0", "0,0,0",
            "201", "Lounge", "Upper", "1", "2", "3", "2,0,3", "4,0,3", "0,0,3", "2", "0,0,3", "4,0,3",
            "301", "Store", "NONE", "0",
            "501", "Hall", "NONE", "1", "1", "2", "0.5,0,0", "1.5,2.25,0", "[END]", "") + Environment.NewLine;
        Assert.Equal(expected, File.ReadAllText(file));
    }

    [Fact]
    public void CancelledDialogWritesNothing()
    {
        var file = NewFile();
        Assert.Equal(IExternalCommand.Result.Cancelled, Run(Program.Model(), file, "Cancel", out _));
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void FailureHandsBackTheExceptionMessage()
    {
        Assert.Equal(IExternalCommand.Result.Failed, Run(null, NewFile(), "Save", out var message));
        // The null document makes the command fail, and the exception's message comes back through
        // the ref parameter.
        Assert.StartsWith("Object reference not set", message);
    }
}
