/*
 * More xunit tests on Form1 through Ui. They cover moving a selected shape, zooming with Ctrl and
 * the wheel, undo and redo, the unsaved-changes prompt on close, and the JSON round trip of a text
 * shape's font. The zoom test needs a real Ctrl key state, so it holds Ctrl through the xdotool
 * program instead of through event arguments. Each test owns one Ui, which is disposed afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;
using aip6;
using Xunit;

public class LaterJobTests : IDisposable
{
    readonly Ui ui = new Ui();

    public void Dispose() => ui.Dispose();

    [Fact]
    public void MoveTakesTheSelectedShapeToTheClick()
    {
        ui.Drag(new Point(10, 20), new Point(60, 90));
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(35, 55));
        ui.Field<ContextMenuStrip>("shapeContextMenu").Close();
        Ui.Answer(Ui.Close(DialogResult.OK));
        // After the OK-answered dialog, Ctrl+M starts a move. The next left click puts Start at
        // (100, 100) and keeps the 50 by 70 size, so End becomes (150, 170).
        ui.Key(Keys.Control | Keys.M);
        ui.Mouse("OnMouseClick", MouseButtons.Left, new Point(100, 100));
        Assert.Equal((new Point(100, 100), new Point(150, 170)), (ui.Shapes[0].Start, ui.Shapes[0].End));

        // Right-clicking the moved shape at (125, 135) selects it without moving it. A later left
        // click on empty space at (300, 300) clears the selection.
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(125, 135));
        ui.Field<ContextMenuStrip>("shapeContextMenu").Close();
        Assert.Equal(new Point(100, 100), ui.Shapes[0].Start);
        Assert.Same(ui.Shapes[0], ui.Field<Shape>("selectedShape"));
        ui.Mouse("OnMouseClick", MouseButtons.Left, new Point(300, 300));
        Assert.Null(ui.Field<Shape>("selectedShape"));
    }

    /// <summary>
    /// Runs xdotool and blocks until it exits, so the key state is in place before the test
    /// continues.
    /// </summary>
    static void Xdotool(string args) => Process.Start("xdotool", args).WaitForExit();

    [Fact]
    public void CtrlWheelZoomsAndPositionsFollowTheCursor()
    {
        Xdotool("mousemove 300 300 keydown ctrl");
        try
        {
            // Polls up to 20 times, 20 ms apart, until Control.ModifierKeys reports Ctrl, because
            // the key press arrives asynchronously.
            for (int i = 0; i < 20 && !Control.ModifierKeys.HasFlag(Keys.Control); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // Ten wheel notches of 120, sent to the form, are expected to bring the zoom factor to
            // 2.0.
            for (int i = 0; i < 10; i++) ui.Mouse("OnMouseWheel", MouseButtons.None, Point.Empty, 120);
        }
        finally { Xdotool("keyup ctrl"); }
        Assert.Equal(2.0f, ui.Field<float>("zoomFactor"), 3);

        ui.Drag(new Point(100, 60), new Point(200, 160));
        // Screen points are divided by the zoom of 2, so (100, 60) gives (50, 30) and (200, 160)
        // gives (100, 80).
        Assert.Equal((new Point(50, 30), new Point(100, 80)), (ui.Shapes[0].Start, ui.Shapes[0].End));
        // The screen point (150, 110) maps to (75, 55) at zoom 2 and hits the stored shape.
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(150, 110));
        ui.Field<ContextMenuStrip>("shapeContextMenu").Close();
        Assert.Same(ui.Shapes[0], ui.Field<Shape>("selectedShape"));
    }

    [Fact]
    public void UndoAndRedoStepThroughTheChanges()
    {
        // Undo with no history leaves the empty drawing as it is.
        ui.Key(Keys.Control | Keys.Z);
        Assert.Empty(ui.Shapes);
        ui.Drag(new Point(10, 20), new Point(60, 90));
        ui.Drag(new Point(30, 20), new Point(90, 90));
        ui.Key(Keys.Control | Keys.Z);
        Assert.Equal(new Point(10, 20), Assert.Single(ui.Shapes).Start);
        ui.Key(Keys.Control | Keys.Z);
        Assert.Empty(ui.Shapes);
        ui.Key(Keys.Control | Keys.Y);
        Assert.Single(ui.Shapes);

        // Clear is itself an undoable step, so one undo brings the single shape back.
        ui.Field<ToolStripButton>("tsbClear").PerformClick();
        ui.Key(Keys.Control | Keys.Z);
        Assert.Single(ui.Shapes);
    }

    [Fact]
    public void ClosingUnsavedAsksAndStaysOpenUnlessSavedOrNo()
    {
        ui.Drag(new Point(10, 20), new Point(60, 90));
        // On the first close, Yes leads to a save dialog that is cancelled, and the form stays
        // open. Cancel also keeps it open, while No closes it without saving.
        Ui.Answer(Ui.Close(DialogResult.Yes), Ui.Close(DialogResult.Cancel));
        ui.Form.Close();
        Assert.False(ui.Form.IsDisposed);
        Ui.Answer(Ui.Close(DialogResult.Cancel));
        ui.Form.Close();
        Assert.False(ui.Form.IsDisposed);
        Ui.Answer(Ui.Close(DialogResult.No));
        ui.Form.Close();
        Assert.True(ui.Form.IsDisposed);
    }

    [Fact]
    public void TextFontComesBackFromJson()
    {
        var shape = new Shape { Type = ShapeType.Text, Text = "Привет", Font = new Font(FontFamily.GenericSerif, 20, FontStyle.Bold) };
        // Deserialising alone does not bring back the Font, so RestoreFont rebuilds it from the
        // stored data.
        var loaded = JsonSerializer.Deserialize<Shape>(JsonSerializer.Serialize(shape));
        loaded.RestoreFont();
        Assert.Equal((shape.Font.FontFamily.Name, 20f, FontStyle.Bold), (loaded.Font.FontFamily.Name, loaded.Font.Size, loaded.Font.Style));

        // JSON with no font data falls back to Arial at size 12.
        var plain = JsonSerializer.Deserialize<Shape>("{\"Type\": 9, \"Text\": \"a\"}");
        plain.RestoreFont();
        Assert.Equal((new Font("Arial", 12).Name, 12f), (plain.Font.Name, plain.Font.Size));
    }
}
