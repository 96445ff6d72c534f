/*
 * Xunit tests that drive Form1 through the Ui helper. Each test gets a freshly shown form and its
 * own temporary JSON path, and both are released in Dispose. Tests set the toolbar combos,
 * simulate mouse drags, clicks and keys, then read the private shapes list and flags to check the
 * result. Modal dialogs are answered by queuing Ui.Answer actions before the step that opens them,
 * so the answers must be listed in the order the dialogs appear.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using aip6;
using Xunit;

public class JobTests : IDisposable
{
    readonly Ui ui = new Ui();
    /// <summary>
    /// The Guid keeps each test's file separate, and File.Delete in Dispose does nothing if no save
    /// ever created it.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), "aip6-test-" + Guid.NewGuid() + ".json");

    public void Dispose()
    {
        // Ui.Dispose clears isModified before disposing, so closing the form does not stop on the
        // unsaved-changes prompt.
        ui.Dispose();
        File.Delete(file);
    }

    ToolStripComboBox Combo(string name) => ui.Field<ToolStripComboBox>(name);

    [Fact]
    public void StartShowsToolbarsAndFilledLists()
    {
        Assert.True(ui.Form.Visible);
        Assert.Equal("Графический редактор", ui.Form.Text);
        Assert.Equal(new[] { "Загрузить", "Сохранить", "Очистить", "Пипетка" },
            new[] { "tsbLoad", "tsbSave", "tsbClear", "tsbPipette" }.Select(n => ui.Field<ToolStripButton>(n).Text));
        // The expected lists hold 4 thicknesses, 4 colours, 4 dash styles and 7 shape types.
        Assert.Equal(new[] { 4, 4, 4, 7 }, new[] { "tcmbThickness", "tcmbColor", "tcmbStyle", "tcmbShape" }.Select(n => Combo(n).Items.Count));
        Assert.True(ui.Canvas.Visible);
    }

    [Fact]
    public void DragAddsTheChosenShape()
    {
        Combo("tcmbShape").SelectedItem = ShapeType.Rectangle;
        Combo("tcmbColor").SelectedItem = Color.Red;
        Combo("tcmbStyle").SelectedItem = DashStyle.Dash;
        // The thickness is typed into the editable combo rather than picked, and the value 7
        // reaches shape.Thickness.
        Combo("tcmbThickness").ComboBox.Text = "7";
        // The drag presses at the first point, moves and releases at the second, and the shape
        // keeps both points unchanged as Start and End.
        ui.Drag(new Point(10, 20), new Point(60, 90));

        var shape = Assert.Single(ui.Shapes);
        Assert.Equal((ShapeType.Rectangle, Color.Red, DashStyle.Dash, 7), (shape.Type, shape.Color, shape.Style, shape.Thickness));
        Assert.Equal((new Point(10, 20), new Point(60, 90)), (shape.Start, shape.End));
    }

    [Fact]
    public void ShortArrowEmptyThicknessAndLettersAddNothing()
    {
        Combo("tcmbShape").SelectedItem = ShapeType.Arrow;
        // A drag of only 3 pixels on each axis is expected to add no arrow.
        ui.Drag(new Point(10, 10), new Point(13, 13));
        Assert.Empty(ui.Shapes);

        var seen = new List<string>();
        // Clearing the selection makes the typed text the only source of the thickness.
        Combo("tcmbThickness").SelectedIndex = -1;
        foreach (var typed in new[] { "", "0" })
        {
            Combo("tcmbThickness").ComboBox.Text = typed;
            // The answer is queued before each drag because the rejected thickness opens a message
            // box, and Note records its text. Both "" and "0" give the same warning.
            Ui.Answer(Ui.Note(seen));
            ui.Drag(new Point(10, 10), new Point(80, 80));
        }
        Assert.Empty(ui.Shapes);
        Assert.Equal(new[] { "Выберите или введите толщину линии!", "Выберите или введите толщину линии!" }, seen);

        var letter = new KeyPressEventArgs('a');
        // Handled being true shows that letter keys are refused by the thickness field.
        Ui.Raise(Combo("tcmbThickness").ComboBox, "OnKeyPress", letter);
        Assert.True(letter.Handled);
    }

    [Fact]
    public void SaveThenLoadGivesTheSameShapes()
    {
        Combo("tcmbShape").SelectedItem = ShapeType.Hexagon;
        ui.Drag(new Point(10, 20), new Point(60, 90));
        Combo("tcmbShape").SelectedItem = ShapeType.Line;
        Combo("tcmbColor").SelectedItem = Color.Blue;
        ui.Drag(new Point(5, 5), new Point(100, 40));
        // The fill colours are set directly so that the round trip also covers them.
        ui.Shapes[0].FillColor = Color.FromArgb(10, 20, 30);
        ui.Shapes[0].FillGradientColor = Color.FromArgb(200, 100, 50);
        // Shapes are compared as text built from their fields and hex colours, because the loaded
        // objects are new instances.
        string Describe(IEnumerable<Shape> list) => string.Join(";", list.Select(s =>
            $"{s.Type} {s.Start} {s.End} {s.ColorHex} {s.FillColorHex} {s.FillGradientColorHex} {s.Thickness} {s.Style}"));
        string before = Describe(ui.Shapes);

        // The save dialog is modal, so its answer is queued first. Enter types the temporary path
        // into it and presses Save.
        Ui.Answer(Ui.Enter(file, "Save"));
        ui.Field<ToolStripButton>("tsbSave").PerformClick();
        Assert.True(File.Exists(file));
        // A successful save clears the modified flag.
        Assert.False(ui.Field<bool>("isModified"));

        // Clearing before loading makes the final equality prove that the load restored the
        // shapes.
        ui.Field<ToolStripButton>("tsbClear").PerformClick();
        Ui.Answer(Ui.Enter(file, "Open"));
        ui.Field<ToolStripButton>("tsbLoad").PerformClick();
        Assert.Equal(before, Describe(ui.Shapes));
    }

    [Fact]
    public void ClearEmptiesTheDrawing()
    {
        ui.Drag(new Point(10, 20), new Point(60, 90));
        ui.Field<ToolStripButton>("tsbClear").PerformClick();
        Assert.Empty(ui.Shapes);
    }

    [Fact]
    public void PipettePicksAndAddsTheFillColour()
    {
        Combo("tcmbShape").SelectedItem = ShapeType.Rectangle;
        ui.Drag(new Point(10, 20), new Point(60, 90));
        ui.Shapes[0].FillColor = Color.FromArgb(10, 20, 30);
        ui.Field<ToolStripButton>("tsbPipette").PerformClick();
        // The point (30, 50) lies inside the rectangle from (10, 20) to (60, 90). Picking adds its
        // fill as a fifth colour, selects it and leaves picking mode.
        ui.Mouse("OnMouseClick", MouseButtons.Left, new Point(30, 50));

        Assert.Equal(5, Combo("tcmbColor").Items.Count);
        Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ((Color)Combo("tcmbColor").SelectedItem).ToArgb());
        Assert.False(ui.Field<bool>("isColorPicking"));
    }

    [Fact]
    public void RightClickSelectsThenMenuAndKeysEditIt()
    {
        Combo("tcmbShape").SelectedItem = ShapeType.Rectangle;
        ui.Drag(new Point(10, 20), new Point(60, 90));
        // The point (35, 35) is inside the rectangle but away from its outline, and the test
        // expects no selection. (10, 50) lies on the left edge and selects it.
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(35, 35));
        Assert.Null(ui.Field<Shape>("selectedShape"));
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(10, 50));
        Assert.Same(ui.Shapes[0], ui.Field<Shape>("selectedShape"));
        var menu = ui.Field<ContextMenuStrip>("shapeContextMenu");
        // The right click opens the context menu, which is closed so that its items can be clicked
        // directly.
        menu.Close();

        var seen = new List<string>();
        // The three answers follow the dialog order: "0" is entered and rejected, the warning is
        // noted, and "9" is entered.
        Ui.Answer(Ui.Enter("0", "OK"), Ui.Note(seen), Ui.Enter("9", "OK"));
        menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Изменить ширину").PerformClick();
        Assert.Equal(new[] { "Введите корректное значение для толщины (положительное число)." }, seen);
        Assert.Equal(9, ui.Shapes[0].Thickness);

        // Ctrl+C opens a dialog, and answering it with OK leaves the fill black, as asserted.
        Ui.Answer(Ui.Close(DialogResult.OK));
        ui.Key(Keys.Control | Keys.C);
        Assert.Equal(Color.Black.ToArgb(), ui.Shapes[0].FillColor.Value.ToArgb());

        // Delete removes the selected shape.
        ui.Key(Keys.Delete);
        Assert.Empty(ui.Shapes);

        Combo("tcmbShape").SelectedItem = ShapeType.Line;
        // The line is horizontal at y = 40, so the right click at (50, 40) lies on it and selects
        // it.
        ui.Drag(new Point(10, 40), new Point(90, 40));
        ui.Mouse("OnMouseClick", MouseButtons.Right, new Point(50, 40));
        menu.Close();
        // The gradient menu item opens two dialogs in a row, and both are answered with OK.
        Ui.Answer(Ui.Close(DialogResult.OK), Ui.Close(DialogResult.OK));
        menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Залить градиентом").PerformClick();
        Assert.NotNull(ui.Shapes[0].FillGradientColor);
        // Painting into a 100 by 100 bitmap checks that drawing a line with a gradient fill
        // completes without throwing.
        using (var bitmap = new Bitmap(100, 100))
        using (var graphics = Graphics.FromImage(bitmap))
            Ui.Raise(ui.Canvas, "OnPaint", new PaintEventArgs(graphics, new Rectangle(0, 0, 100, 100)));
    }
}
