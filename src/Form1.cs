/*
 * Runs a Windows Forms vector drawing editor: shapes are dragged out on a panel, kept in a list,
 * painted through a zoom transform, edited through a right-click menu and Ctrl shortcuts, and
 * saved or loaded as JSON. A left mouse press builds a pending shape from the toolbar combo boxes,
 * mouse move stretches its end point, and mouse up snapshots the list for undo and appends the
 * shape. Editing commands follow one order: snapshot with SaveState, change the list or the
 * selected shape, set isModified, then invalidate the panel so Paint redraws every shape. Undo and
 * redo swap whole deep-copied lists between two stacks, and the modified flag drives the save
 * prompt on closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;

namespace aip6
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The live drawing, painted in list order so later shapes cover earlier ones. Undo, Redo
        /// and loading replace this list object outright, so code should read the field each time
        /// rather than keep its own reference to the list.
        /// </summary>
        private List<Shape> shapes = new List<Shape>();
        /// <summary>
        /// The shape being dragged out between mouse down and mouse up; Paint draws it over the
        /// list, but it joins shapes only on mouse up.
        /// </summary>
        private Shape currentShape;
        /// <summary>
        /// Set by a left press that passed the toolbar checks and cleared on mouse up or when
        /// pipette mode starts; MouseMove stretches the pending shape only while it is true.
        /// </summary>
        private bool isDrawing = false;
        /// <summary>
        /// Set by edits, undo and redo, and cleared only after a successful save or a load;
        /// MainForm_FormClosing asks to save while it is true.
        /// </summary>
        private bool isModified = false;
        /// <summary>
        /// Each entry is a full copy of shapes taken before an edit; popping one brings back the
        /// drawing as it was then.
        /// </summary>
        private Stack<List<Shape>> undoStack = new Stack<List<Shape>>();
        /// <summary>
        /// Filled by Undo and emptied by every SaveState, so redo works only straight after undo
        /// steps.
        /// </summary>
        private Stack<List<Shape>> redoStack = new Stack<List<Shape>>();
        /// <summary>
        /// Target of the context menu items and Ctrl shortcuts; set by a right click on a shape's
        /// outline and cleared by a left click, a click on empty canvas or a delete. Each menu
        /// command checks it for null first.
        /// </summary>
        private Shape selectedShape;
        private ContextMenuStrip shapeContextMenu;
        /// <summary>
        /// While set, a left click on the canvas samples a colour instead of clearing the
        /// selection.
        /// </summary>
        private bool isColorPicking = false;
        /// <summary>
        /// Scale applied in Paint and undone in ToCanvas; the wheel handler keeps it between 0.1
        /// and 3.0.
        /// </summary>
        private float zoomFactor = 1.0f;
        /// <summary>
        /// Offset in canvas units, subtracted before scaling in Paint and added back in ToCanvas.
        /// </summary>
        private PointF scrollPosition = PointF.Empty;
        private Point lastMousePosition;


        public Form1()
        {
            // InitializeComponent has to run first, because the later steps use the toolbar
            // controls and the panel it creates.
            InitializeComponent();
            InitializeComboBoxes();
            InitializeContextMenu();
            tsbPipette.Click += TsbPipette_Click;
            this.MinimumSize = new Size(600, 400);
            pnlCanvas.Paint += PnlCanvas_Paint;
            pnlCanvas.MouseDown += PnlCanvas_MouseDown;
            pnlCanvas.MouseMove += PnlCanvas_MouseMove;
            pnlCanvas.MouseUp += PnlCanvas_MouseUp;
            pnlCanvas.MouseClick += PnlCanvas_MouseClick;
            // The canvas panel can't take focus, so the form gets the wheel, in canvas coordinates.
            this.MouseWheel += PnlCanvas_MouseWheel;
            this.KeyDown += MainForm_KeyDown;
            this.FormClosing += MainForm_FormClosing;
            // KeyPreview lets MainForm_KeyDown see shortcut keys even when a toolbar control has
            // focus.
            this.KeyPreview = true;
        }

        private void InitializeContextMenu()
        {
            // Built once; PnlCanvas_MouseClick shows it at the click point after a right click
            // selects a shape.
            shapeContextMenu = new ContextMenuStrip();

            // ShortcutKeyDisplayString only shows the text beside the item; the keys themselves
            // are handled in MainForm_KeyDown, so a shortcut change has to be made in both places.
            var styleItem = new ToolStripMenuItem("Изменить стиль линии", null, ChangeStyle_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+S"
            };
            var thicknessItem = new ToolStripMenuItem("Изменить ширину", null, ChangeThickness_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+T"
            };
            var fillItem = new ToolStripMenuItem("Залить цветом", null, FillColor_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+C"
            };
            var gradientFillItem = new ToolStripMenuItem("Залить градиентом", null, FillGradient_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+G"
            };
            var colorItem = new ToolStripMenuItem("Изменить цвет", null, ChangeColor_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+R"
            };
            var deleteItem = new ToolStripMenuItem("Удалить", null, DeleteShape_Click)
            {
                ShortcutKeyDisplayString = "Del"
            };
            var moveItem = new ToolStripMenuItem("Переместить", null, MoveShape_Click)
            {
                ShortcutKeyDisplayString = "Ctrl+M"
            };

            shapeContextMenu.Items.AddRange(new[] {
        styleItem,
        thicknessItem,
        fillItem,
        gradientFillItem,
        colorItem,
        deleteItem,
        moveItem
    });
        }



        private void InitializeComboBoxes()
        {
            // Items are stored as boxed values (int, Color, DashStyle, ShapeType); the draw
            // handlers and PnlCanvas_MouseDown cast them back, so anything added to a list must be
            // of the same type as the rest of that list.
            tcmbThickness.Items.AddRange(new object[] { 1, 2, 3, 5 });
            // OwnerDrawFixed hands item painting to tcmbThicknessDrawItem, which shows a bar of
            // the item's thickness instead of the number. This box is left editable so a thickness
            // outside the list can be typed in.
            tcmbThickness.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            tcmbThickness.ComboBox.DrawItem += tcmbThicknessDrawItem;
            tcmbThickness.SelectedIndex = 0; // После этого NPE не будет
            tcmbThickness.ComboBox.KeyPress += tcmbThickness_KeyPress;
            // SetSelectedColor can append further colours to this list when the pipette finds one
            // that is not here.
            tcmbColor.Items.AddRange(new object[] { Color.Black, Color.Red, Color.Blue, Color.Green });
            tcmbColor.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            tcmbColor.ComboBox.DrawItem += tcmbColorDrawItem;
            tcmbColor.SelectedIndex = 0;

            tcmbStyle.Items.AddRange(new object[] { DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot });
            tcmbStyle.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            tcmbStyle.ComboBox.DrawItem += tcmbStyleDrawItem;
            tcmbStyle.SelectedIndex = 0;
            // Only these seven types can be chosen for new shapes; DrawShape can also draw
            // Triangle, Polygon and Text shapes, such as ones read from a saved file. This combo
            // is not owner-drawn, so it shows the enum names.
            tcmbShape.Items.AddRange(new object[] {
    ShapeType.Line, ShapeType.Rectangle, ShapeType.Ellipse,
    ShapeType.Star, ShapeType.Hexagon, ShapeType.Arrow, ShapeType.RoundedRectangle
});
            tcmbShape.SelectedIndex = 0;
        }
        /// <summary>
        /// Setting Handled drops the character before it reaches the box's text, so the typed value
        /// stays a run of digits that PnlCanvas_MouseDown can parse.
        /// </summary>
        private void tcmbThickness_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Разрешаем только цифры и Backspace
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back)
            {
                e.Handled = true;
            }
        }
        #region DrawItem Handlers
        /// <summary>
        /// Paints each thickness item as a black bar whose height is the item's value, centred
        /// vertically with 5 pixels free at each side. For a 15-pixel-high item of thickness 5 the
        /// bar starts at Top + 7 - 2 = Top + 5 and is 5 pixels tall.
        /// </summary>
        private void tcmbThicknessDrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawBackground also paints the highlight of the selected item, so it must come
            // before the bar.
            e.DrawBackground();

            // Index is -1 when the box draws an empty edit area, and indexing Items with it would
            // throw.
            if (e.Index >= 0)
            {
                int thickness = (int)tcmbThickness.Items[e.Index];
                Rectangle rect = new Rectangle(e.Bounds.Left + 5,
                    e.Bounds.Top + e.Bounds.Height / 2 - thickness / 2,
                    e.Bounds.Width - 10, thickness);

                using (Brush brush = new SolidBrush(Color.Black))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }

            if (e.State.HasFlag(DrawItemState.Focus)) e.DrawFocusRectangle();
        }
        private void tcmbThickness_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Проверяем, выбран ли элемент из списка или это ввод вручную
            if (tcmbThickness.SelectedItem is int selectedThickness)
            {
                selectedShape.Thickness = selectedThickness;
                isModified = true;
                pnlCanvas.Invalidate();
            }
            else
            {
                // Если введено вручную, пытаемся преобразовать в число
                string input = tcmbThickness.ComboBox.Text;
                if (int.TryParse(input, out int manualThickness) && manualThickness > 0)
                {
                    selectedShape.Thickness = manualThickness;
                    isModified = true;
                    pnlCanvas.Invalidate();
                }
                else
                {
                    MessageBox.Show("Введите правильное значение толщины.");
                }
            }
        }
        
        /// <summary>
        /// Fills the item with its colour, inset by 2 pixels on each side so the highlight painted
        /// by DrawBackground stays visible as a frame.
        /// </summary>
        private void tcmbColorDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index >= 0)
            {
                using (Brush brush = new SolidBrush((Color)tcmbColor.Items[e.Index]))
                {
                    Rectangle rect = e.Bounds;
                    rect.Inflate(-2, -2);
                    e.Graphics.FillRectangle(brush, rect);
                }
            }

            if (e.State.HasFlag(DrawItemState.Focus)) e.DrawFocusRectangle();
        }

        /// <summary>
        /// Draws a 2-pixel black line across the middle of the item in the item's dash style, with
        /// 5 pixels free at each end.
        /// </summary>
        private void tcmbStyleDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index >= 0)
            {
                DashStyle style = (DashStyle)tcmbStyle.Items[e.Index];
                using (Pen pen = new Pen(Color.Black, 2))
                {
                    pen.DashStyle = style;
                    int y = e.Bounds.Top + e.Bounds.Height / 2;
                    e.Graphics.DrawLine(pen, e.Bounds.Left + 5, y, e.Bounds.Right - 5, y);
                }
            }

            if (e.State.HasFlag(DrawItemState.Focus)) e.DrawFocusRectangle();
        }
        #endregion
        #region Undo / Redo 
        /// <summary>
        /// Snapshots the drawing before an edit. Each shape is serialised and read back with
        /// System.Text.Json, which yields new Shape objects, so later edits to the live shapes do
        /// not reach the snapshot. Callers run it before changing anything, so the snapshot holds
        /// the state to return to.
        /// </summary>
        private void SaveState()
        {
            undoStack.Push(shapes
       .Select(s => JsonSerializer.Deserialize<Shape>(JsonSerializer.Serialize(s)))
       .ToList());
            // A new edit starts a new branch of history, so states undone earlier can no longer be
            // redone.
            redoStack.Clear();
        }
        #endregion

        #region Shape Operations


        /// <summary>
        /// Asks for the start colour and then the end colour; cancelling either dialog leaves the
        /// shape as it was.
        /// </summary>
        private void FillGradient_Click(object sender, EventArgs e)
        {
            if (selectedShape != null)
            {
                using (var colorDialog1 = new ColorDialog())
                using (var colorDialog2 = new ColorDialog())
                {
                    if (colorDialog1.ShowDialog() == DialogResult.OK && colorDialog2.ShowDialog() == DialogResult.OK)
                    {
                        // The snapshot is taken only after both colours are chosen, so a cancelled
                        // gradient pushes no undo step.
                        SaveState();
                        selectedShape.FillColor = colorDialog1.Color;
                        selectedShape.FillGradientColor = colorDialog2.Color;
                        isModified = true;
                        pnlCanvas.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a small modal form listing every DashStyle except Custom, preselected to the
        /// shape's current style.
        /// </summary>
        private void ChangeStyle_Click(object sender, EventArgs e)
        {
            if (selectedShape != null)
            {
                var styles = Enum.GetValues(typeof(DashStyle)).Cast<DashStyle>().Where(s => s != DashStyle.Custom).ToArray();
                using (var styleForm = new Form())
                {
                    styleForm.Text = "Выберите стиль линии";
                    styleForm.Size = new Size(200, 150);
                    var cmb = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
                    cmb.Items.AddRange(styles.Cast<object>().ToArray());
                    cmb.SelectedItem = selectedShape.Style;

                    var btn = new Button { Text = "OK", Dock = DockStyle.Bottom };
                    // Setting DialogResult on the form closes the modal dialog; with nothing
                    // selected the click does nothing and the form stays open. Closing the form by
                    // its title bar makes no change and pushes no undo step.
                    btn.Click += (btnSender, btnEventArgs) =>
                    {
                        if (cmb.SelectedItem is DashStyle newStyle)
                        {
                            SaveState();
                            selectedShape.Style = newStyle;
                            isModified = true;
                            pnlCanvas.Invalidate();
                            styleForm.DialogResult = DialogResult.OK;
                        }
                    };


                    styleForm.Controls.Add(cmb);
                    styleForm.Controls.Add(btn);
                    styleForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Залить фигуру цветом.
        /// </summary>
        private void FillColor_Click(object sender, EventArgs e)
        {
            if (selectedShape != null)
            {
                using (var colorDialog = new ColorDialog())
                {
                    // Cancelling the dialog changes nothing and pushes no undo step.
                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        SaveState();
                        selectedShape.FillColor = colorDialog.Color;
                        selectedShape.FillGradientColor = null; // Отключаем градиент
                        isModified = true;
                        pnlCanvas.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Замена толщины линии.
        /// </summary>
        private void ChangeThickness_Click(object sender, EventArgs e)
        {
            if (selectedShape != null)
            {
                // Modal form with a text box prefilled with the current thickness; the OK handler
                // accepts only a whole number above zero, so "0", "-2" or "abc" show an error and
                // keep the form open for another try.
                using (var inputForm = new Form())
                {
                    inputForm.Text = "Введите толщину линии";
                    inputForm.Size = new Size(250, 150);
                    var lbl = new Label { Text = "Толщина линии:", Dock = DockStyle.Top };
                    var txtInput = new TextBox { Dock = DockStyle.Top, Text = selectedShape.Thickness.ToString() };
                    var btn = new Button { Text = "OK", Dock = DockStyle.Bottom };

                    btn.Click += (btnSender, btnEventArgs) =>
                    {
                        if (int.TryParse(txtInput.Text, out int newThickness) && newThickness > 0)
                        {
                            SaveState();
                            selectedShape.Thickness = newThickness;
                            isModified = true;
                            pnlCanvas.Invalidate();
                            inputForm.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            MessageBox.Show("Введите корректное значение для толщины (положительное число).",
                                            "Ошибка",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                        }
                    };

                    inputForm.Controls.Add(lbl);
                    inputForm.Controls.Add(txtInput);
                    inputForm.Controls.Add(btn);
                    inputForm.ShowDialog();
                }
            }
        }
        #endregion
        /// <summary>
        /// Ctrl+wheel zoom. Each wheel event changes the factor by 0.1 in the direction of Delta,
        /// whatever its size, and the result is clamped to the range 0.1 to 3.0.
        /// </summary>
        private void PnlCanvas_MouseWheel(object sender, MouseEventArgs e)
        {
            if (ModifierKeys.HasFlag(Keys.Control))
            {
                float oldZoom = zoomFactor;
                zoomFactor += e.Delta > 0 ? 0.1f : -0.1f;
                zoomFactor = Math.Max(0.1f, Math.Min(3.0f, zoomFactor));

                // Shifts the scroll offset by the mouse position's distance from it times the
                // relative change in zoom. Starting at zoom 1.0 and scroll 0, a step up at X = 100
                // gives zoom 1.1 and scroll.X = 0 + (100 - 0) * (1.1 / 1.0 - 1) = 10.
                scrollPosition.X += (e.X - scrollPosition.X) * (zoomFactor / oldZoom - 1);
                scrollPosition.Y += (e.Y - scrollPosition.Y) * (zoomFactor / oldZoom - 1);
                pnlCanvas.Invalidate();
            }
        }
        /// <summary>
        /// Changes only the outline colour; the fill colours are left as they are.
        /// </summary>
        private void ChangeColor_Click(object sender, EventArgs e)
        {
            if (selectedShape != null)
            {
                using (var colorDialog = new ColorDialog())
                {
                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        SaveState();
                        selectedShape.Color = colorDialog.Color;
                        isModified = true;
                        pnlCanvas.Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Удалить фигуру.
        /// </summary>
        private void DeleteShape_Click(object sender, EventArgs e)

        {
            // Clearing the selection after removal keeps the menu commands and shortcuts from
            // acting on the removed shape.
            if (selectedShape != null)
            {
                SaveState();
                shapes.Remove(selectedShape);
                selectedShape = null;
                isModified = true;
                pnlCanvas.Invalidate();
            }
        }
        /// <summary>
        /// Перемещение объекта в новую точку.
        /// </summary>
        private void MoveShape_Click(object sender, EventArgs e)
        {
            // Arms a one-shot move: after the message box the next canvas click goes to
            // MoveShape_MouseClick.
            if (selectedShape != null)
            {
                MessageBox.Show("Кликните на новое место на холсте", "Перемещение");
                // Until the move is done the click goes to MoveShape_MouseClick alone.
                pnlCanvas.MouseClick -= PnlCanvas_MouseClick;
                // Removing the handler before adding it keeps a second Ctrl+M from subscribing it
                // twice.
                pnlCanvas.MouseClick -= MoveShape_MouseClick;
                pnlCanvas.MouseClick += MoveShape_MouseClick;
            }
        }

        /// <summary>
        /// Runs in place of PnlCanvas_MouseClick while a move is armed. Outside pipette mode, a
        /// click with any button moves the selected shape so its Start lands on the clicked canvas
        /// point, then hands clicks back to PnlCanvas_MouseClick.
        /// </summary>
        private void MoveShape_MouseClick(object sender, MouseEventArgs e)
        {
            // Для левого клика: добавление точки полигона
            if (e.Button == MouseButtons.Left && currentShape != null && currentShape.Type == ShapeType.Polygon)
            {
                if (currentShape.Points == null) currentShape.Points = new List<Point> { e.Location }; // Добавляем точку
                else currentShape.Points.Add(e.Location); // Добавляем ещё точку
                pnlCanvas.Invalidate();
            }
            if (isColorPicking && e.Button == MouseButtons.Left)
            {
                // Цвет пипеткой
                PickColor(e.Location);
            }
            else if (selectedShape != null)
            {
                // Двигаем выбранную фигуру
                SaveState();
                Point location = ToCanvas(e.Location);
                // Both corners shift by the same offset, so the size is kept. With Start (10,10),
                // End (50,30) and a click at canvas point (100,100): dx = dy = 90, Start becomes
                // (100,100) and End (140,120).
                int dx = location.X - selectedShape.Start.X;
                int dy = location.Y - selectedShape.Start.Y;
                selectedShape.Start = new Point(selectedShape.Start.X + dx, selectedShape.Start.Y + dy);
                selectedShape.End = new Point(selectedShape.End.X + dx, selectedShape.End.Y + dy);
                isModified = true; // С целью изменения состояния.
                pnlCanvas.Invalidate();
                // Only this branch puts the normal click handler back, so after a pipette click
                // the move is still armed.
                pnlCanvas.MouseClick -= MoveShape_MouseClick;
                pnlCanvas.MouseClick += PnlCanvas_MouseClick;
            }
        }

        private void PnlCanvas_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (currentShape != null && currentShape.Type == ShapeType.Polygon)
            {
                // Завершение рисования полигона
                if (currentShape.Points != null && currentShape.Points.Count > 2)
                {
                    shapes.Add(currentShape);
                    currentShape = null;
                    isModified = true;
                    pnlCanvas.Invalidate();
                }
            }
        }
        /// <summary>
        /// Starts a new shape on a left press. It checks that colour, style and shape are selected
        /// and that a thickness is either selected or typed as a positive number, and otherwise
        /// shows a message and returns, so no half-set shape is created.
        /// </summary>
        private void PnlCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (tcmbColor.SelectedItem == null || tcmbStyle.SelectedItem == null || tcmbShape.SelectedItem == null)
                {
                    MessageBox.Show("Выберите параметры линии перед рисованием!");
                    return;
                }

                // Обработка ввода толщины
                if (tcmbThickness.SelectedItem == null && !(int.TryParse(tcmbThickness.ComboBox.Text, out int typedThickness) && typedThickness > 0))
                {
                    MessageBox.Show("Выберите или введите толщину линии!");
                    return;
                }

                isDrawing = true;
                // Start and End both go through ToCanvas, so shapes are stored in unzoomed canvas
                // coordinates and keep their place when the zoom changes.
                currentShape = new Shape()
                {
                    Start = ToCanvas(e.Location),
                    End = ToCanvas(e.Location),
                    Color = (Color)tcmbColor.SelectedItem,
                    Style = (DashStyle)tcmbStyle.SelectedItem,
                    Type = (ShapeType)tcmbShape.SelectedItem
                };

                // Обработка толщины
                if (int.TryParse(tcmbThickness.ComboBox.Text, out int newThickness) && newThickness > 0)
                {
                    currentShape.Thickness = newThickness; // Используем введённое значение
                }
                else
                {
                    // This branch runs only with a non-null SelectedItem: the check above returns
                    // early when the text is not a positive number and no item is selected.
                    currentShape.Thickness = (int)tcmbThickness.SelectedItem; // Используем выбранное значение
                }
            }
        }

        #region Undo Redo
        /// <summary>
        /// Pushes a copy of the current drawing onto the redo stack and makes the newest undo
        /// snapshot the live list; with an empty stack nothing happens. The popped list is used
        /// directly as shapes, since the stack no longer holds it.
        /// </summary>
        private void Undo()
        {
            if (undoStack.Count > 0)
            {
                redoStack.Push(shapes.Select(s => JsonSerializer.Deserialize<Shape>(JsonSerializer.Serialize(s))).ToList());
                shapes = undoStack.Pop();
                pnlCanvas.Invalidate();
                isModified = true;
            }
        }
        /// <summary>
        /// Mirror of Undo: the current drawing goes, copied, onto the undo stack and the newest
        /// redo snapshot becomes the live list.
        /// </summary>
        private void Redo()
        {

            if (redoStack.Count > 0)
            {
                undoStack.Push(shapes.Select(s => JsonSerializer.Deserialize<Shape>(JsonSerializer.Serialize(s))).ToList());
                shapes = redoStack.Pop();
                pnlCanvas.Invalidate();
                isModified = true;
            }
        }

        #endregion
        


        /// <summary>
        /// While a drag is active, moves the pending shape's End to the mouse position in canvas
        /// coordinates and repaints.
        /// </summary>
        private void PnlCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDrawing && currentShape != null)
            {
                Point currentPoint = ToCanvas(e.Location);

                // Привязка линии (Shift)
                if (ModifierKeys.HasFlag(Keys.Shift) && currentShape.Type == ShapeType.Line)
                {
                    // With Shift held, a line snaps to horizontal or vertical, whichever is nearer
                    // the drag. Start (0,0) and mouse at (30,10): dx 30 > dy 10, so End becomes
                    // (30,0); a tie snaps to vertical.
                    int dx = Math.Abs(currentPoint.X - currentShape.Start.X);
                    int dy = Math.Abs(currentPoint.Y - currentShape.Start.Y);

                    if (dx > dy)
                        currentPoint.Y = currentShape.Start.Y;
                    else
                        currentPoint.X = currentShape.Start.X;
                }

                currentShape.End = currentPoint;
                pnlCanvas.Invalidate();
            }
        }

        private void PnlCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            if (!isDrawing || currentShape == null)
                return;

            // Проверка на слишком маленький размер стрелки.
            if (currentShape.Type == ShapeType.Arrow)
            {
                // Arrows shorter than 5 canvas units are dropped: a drag from (0,0) to (3,4) has
                // length 5 and is kept, one to (3,3) has length about 4.24 and is discarded. The
                // drop happens before SaveState, so it leaves no undo step and does not touch
                // isModified.
                double length = Math.Sqrt(Math.Pow(currentShape.End.X - currentShape.Start.X, 2) +
                                          Math.Pow(currentShape.End.Y - currentShape.Start.Y, 2));
                if (length < 5)
                {
                    currentShape = null; // Удаляем стрелку, если она слишком маленькая
                    isDrawing = false;
                    return;
                }
            }

            // The snapshot is taken before the Add, so undo brings back the list without the new
            // shape.
            SaveState();
            shapes.Add(currentShape);
            currentShape = null;
            isModified = true;
            pnlCanvas.Invalidate();
            isDrawing = false;
        }

        private void PnlCanvas_Paint(object sender, PaintEventArgs e)
        {
            // Scale is applied before translate, so scrollPosition is subtracted in unscaled
            // units. ToCanvas maps mouse positions back through this transform.
            e.Graphics.ScaleTransform(zoomFactor, zoomFactor);
            e.Graphics.TranslateTransform(-scrollPosition.X, -scrollPosition.Y);

            // List order is drawing order, so later shapes paint over earlier ones.
            foreach (var shape in shapes)
            {
                DrawShape(e.Graphics, shape);
            }

            // Не забываем рисовать текущую фигуру
            if (currentShape != null)
            {
                DrawShape(e.Graphics, currentShape);
            }
        }
        /// <summary>
        /// Maps a panel position back through the zoom transform of PnlCanvas_Paint.
        /// </summary>
        private Point ToCanvas(Point location)
        {
            // With zoom 2 and scroll (10,0), panel point (100,50) maps to (100 / 2 + 10, 50 / 2 +
            // 0) = (60,25).
            return Point.Round(new PointF(location.X / zoomFactor + scrollPosition.X, location.Y / zoomFactor + scrollPosition.Y));
        }

        /// <summary>
        /// Draws one shape in canvas coordinates. The bounding box from GetRectangle drives the
        /// box-based shapes, Line and Arrow use Start and End directly, and Polygon uses its own
        /// Points list. A fill brush is made only when FillColor is set and is disposed at the end.
        /// </summary>
        private void DrawShape(Graphics g, Shape shape)
        {
            Rectangle rect = GetRectangle(shape.Start, shape.End);
            Brush brush = null;

            if (shape.FillColor != null)
            {
                if (shape.FillGradientColor != null)
                {
                    // The gradient spans the shape's bounding box from corner to corner. The brush
                    // needs an area, so a flat box (a straight line) is widened to one pixel.
                    brush = new LinearGradientBrush(new Rectangle(rect.X, rect.Y, Math.Max(rect.Width, 1), Math.Max(rect.Height, 1)), shape.FillColor.Value, shape.FillGradientColor.Value, LinearGradientMode.ForwardDiagonal);
                }
                else
                {
                    brush = new SolidBrush(shape.FillColor.Value);
                }
            }

            // The outline pen carries the shape's colour, thickness and dash style for every type,
            // including the arrow shaft.
            using (Pen pen = new Pen(shape.Color, shape.Thickness) { DashStyle = shape.Style })
            {
                switch (shape.Type)
                {
                    // Lines and arrows ignore the fill brush.
                    case ShapeType.Line:
                        g.DrawLine(pen, shape.Start, shape.End);
                        break;

                    case ShapeType.Rectangle:
                        if (brush != null) g.FillRectangle(brush, rect);
                        g.DrawRectangle(pen, rect);
                        break;

                    case ShapeType.Ellipse:
                        if (brush != null) g.FillEllipse(brush, rect);
                        g.DrawEllipse(pen, rect);
                        break;

                    case ShapeType.Triangle:
                        DrawTriangle(g, brush, pen, rect);
                        break;

                    case ShapeType.Star:
                        DrawStar(g, brush, pen, rect);
                        break;

                    case ShapeType.Hexagon:
                        DrawHexagon(g, brush, pen, rect);
                        break;

                    // Fewer than three points enclose no area, so smaller polygons draw nothing.
                    case ShapeType.Polygon:
                        if (shape.Points != null && shape.Points.Count > 2)
                        {
                            if (brush != null) g.FillPolygon(brush, shape.Points.ToArray());
                            g.DrawPolygon(pen, shape.Points.ToArray());
                        }
                        break;

                    case ShapeType.Arrow:
                        DrawArrow(g, pen, shape.Start, shape.End);
                        break;
                    case ShapeType.RoundedRectangle:
                        // 15 is passed as the corner arc size; DrawRoundedRectangle treats it as
                        // the arc's diameter.
                        DrawRoundedRectangle(g, brush, pen, rect, 15);
                        break;

                    case ShapeType.Text:
                        if (!string.IsNullOrEmpty(shape.Text) && shape.Font != null)
                        {
                            // Text uses the fill colour when it is solid; with a gradient fill or
                            // no fill it is drawn in the outline colour.
                            if (brush is SolidBrush)
                            {
                                g.DrawString(shape.Text, shape.Font, brush, rect);
                            }
                            else
                            {
                                using (var textBrush = new SolidBrush(shape.Color))
                                {
                                    g.DrawString(shape.Text, shape.Font, textBrush, rect);
                                }
                            }
                        }
                        break;
                }
            }

            brush?.Dispose();
        }
        /// <summary>
        /// Apex at the top centre, base along the bottom edge. For rect (0,0,100,80) the points are
        /// (50,0), (100,80) and (0,80).
        /// </summary>
        private void DrawTriangle(Graphics g, Brush brush, Pen pen, Rectangle rect)
        {
            Point[] points = new Point[]
            {
                new Point(rect.X + rect.Width / 2, rect.Y),
                new Point(rect.X + rect.Width, rect.Y + rect.Height),
                new Point(rect.X, rect.Y + rect.Height)
            };

            if (brush != null) g.FillPolygon(brush, points);
            g.DrawPolygon(pen, points);
        }

        /// <summary>
        /// Ten points alternate between outer radius Width / 2 and inner radius Width / 4, 36
        /// degrees apart, starting straight up. Both radii come from the width alone with integer
        /// division, so the height only places the centre. For rect (0,0,100,100) the first point
        /// is (50, 50 - 50) = (50,0).
        /// </summary>
        private void DrawStar(Graphics g, Brush brush, Pen pen, Rectangle rect)
        {
            Point[] points = new Point[10];
            for (int i = 0; i < 10; i++)
            {
                double angle = i * Math.PI / 5;
                double radius = (i % 2 == 0) ? rect.Width / 2 : rect.Width / 4;
                points[i] = new Point(
                    rect.X + rect.Width / 2 + (int)(radius * Math.Cos(angle - Math.PI / 2)),
                    rect.Y + rect.Height / 2 + (int)(radius * Math.Sin(angle - Math.PI / 2))
                );
            }

            if (brush != null) g.FillPolygon(brush, points);
            g.DrawPolygon(pen, points);
        }

        private Point[] CalculateStarPoints(Rectangle rect)
        {
            Point[] points = new Point[10];
            double angleOffset = Math.PI / 5;

            for (int i = 0; i < 10; i++)
            {
                double radius = (i % 2 == 0) ? rect.Width / 2 : rect.Width / 4;
                points[i] = new Point(
                    rect.X + rect.Width / 2 + (int)(radius * Math.Cos(i * angleOffset - Math.PI / 2)),
                    rect.Y + rect.Height / 2 + (int)(radius * Math.Sin(i * angleOffset - Math.PI / 2))
                );
            }

            return points;
        }


        /// <summary>
        /// Six vertices every 60 degrees, starting at the middle of the right edge; x uses half the
        /// width and y half the height, so the hexagon stretches to fill the box. For rect
        /// (0,0,100,60) the first two are (100,30) and (50 + 25, 30 + 25) = (75,55).
        /// </summary>
        private void DrawHexagon(Graphics g, Brush brush, Pen pen, Rectangle rect)
        {
            Point[] points = new Point[6];
            for (int i = 0; i < 6; i++)
            {
                double angle = i * Math.PI / 3;
                points[i] = new Point(
                    rect.X + rect.Width / 2 + (int)((rect.Width / 2) * Math.Cos(angle)),
                    rect.Y + rect.Height / 2 + (int)((rect.Height / 2) * Math.Sin(angle))
                );
            }
            if (brush != null) g.FillPolygon(brush, points);
            g.DrawPolygon(pen, points);
        }
        /// <summary>
        /// Draws the shaft, then a filled head arrowSize back from End at 30 degrees either side of
        /// the direction from start to end. The head size is the larger of 10 and three pen widths:
        /// pen 2 gives 10, pen 5 gives 15.
        /// </summary>
        private void DrawArrow(Graphics g, Pen pen, Point start, Point end)
        {
            g.DrawLine(pen, start, end);

            // Защита от невидимой головы стрелки
            float arrowSize = Math.Max(10, pen.Width * 3);
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            PointF[] arrowHead = new PointF[3];
            arrowHead[0] = end;
            arrowHead[1] = new PointF(
                end.X - arrowSize * (float)Math.Cos(angle - Math.PI / 6),
                end.Y - arrowSize * (float)Math.Sin(angle - Math.PI / 6)
            );
            arrowHead[2] = new PointF(
                end.X - arrowSize * (float)Math.Cos(angle + Math.PI / 6),
                end.Y - arrowSize * (float)Math.Sin(angle + Math.PI / 6)
            );
            // The head is filled solid with the pen colour, so the dash style affects only the
            // shaft.
            using (var brush = new SolidBrush(pen.Color))
            {
                g.FillPolygon(brush, arrowHead);
            }
        }

        /// <summary>
        /// Turns two corners into a rectangle of non-negative size, so drags in any direction work.
        /// Corners (50,10) and (20,40) give X 20, Y 10, Width 30, Height 30.
        /// </summary>
        private Rectangle GetRectangle(Point p1, Point p2)
        {
            return new Rectangle(
                Math.Min(p1.X, p2.X),
                Math.Min(p1.Y, p2.Y),
                Math.Abs(p1.X - p2.X),
                Math.Abs(p1.Y - p2.Y)
            );
        }

        /// <summary>
        /// Прямоугольник со скруглёнными углами.
        /// </summary>
        /// <param name="g">графика</param>
        /// <param name="brush">заливка</param>
        /// <param name="pen">контур</param>
        /// <param name="rect">прямоугольник</param>
        /// <param name="radius">размер скругления</param>
        private void DrawRoundedRectangle(Graphics g, Brush brush, Pen pen, Rectangle rect, int radius)
        {
            // Each corner is an arc inside a radius-by-radius square, running clockwise from the
            // top-left at 180 degrees; consecutive arcs in one figure are joined by straight
            // edges, and CloseFigure adds the left edge.
            GraphicsPath path = new GraphicsPath();
            path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
            path.AddArc(rect.Right - radius, rect.Y, radius, radius, 270, 90);
            path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
            path.AddArc(rect.X, rect.Bottom - radius, radius, radius, 90, 90);
            path.CloseFigure();

            if (brush != null) g.FillPath(brush, path);
            g.DrawPath(pen, path);
            path.Dispose();
        }



        #region File Operations
        /// <summary>
        /// Writes the whole shapes list as indented JSON. isModified is cleared only after the
        /// write succeeds; a cancelled dialog or a failed write leaves it set, which
        /// MainForm_FormClosing relies on.
        /// </summary>
        private void tsbSave_Click(object sender, EventArgs e)
        {
            try
            {
                using (var sfd = new SaveFileDialog { Filter = "Документ (*.json)|*.json" })
                {
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // Сохранять всё, что есть в схеме.
                        var options = new JsonSerializerOptions { WriteIndented = true };
                        string jsonString = JsonSerializer.Serialize(shapes, options);
                        File.WriteAllText(sfd.FileName, jsonString);
                        isModified = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка сохранения: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The file is read and parsed before anything else changes, so a read or parse error
        /// leaves the drawing and the history as they were.
        /// </summary>
        private void tsbLoad_Click(object sender, EventArgs e)
        {
            try
            {
                using (var ofd = new OpenFileDialog { Filter = "Документ (*.json)|*.json" })
                {
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        var json = File.ReadAllText(ofd.FileName);
                        var loaded = JsonSerializer.Deserialize<List<Shape>>(json);
                        // The snapshot is taken only after a successful parse, so Ctrl+Z brings
                        // back the drawing from before the load.
                        SaveState();
                        shapes = loaded;
                        // Восстановление шрифта
                        foreach (var shape in shapes)
                        {
                            shape.RestoreFont();
                        }
                        pnlCanvas.Invalidate();
                        // The drawing now matches the file on disk, so it counts as unmodified.
                        isModified = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка загрузки: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the list in place, after an undo snapshot.
        /// </summary>
        private void tsbClear_Click(object sender, EventArgs e)
        {
            SaveState();
            shapes.Clear();
            pnlCanvas.Invalidate();
            isModified = true;
        }
        #endregion

        /// <summary>
        /// Yes saves, Cancel keeps the form open, and No falls through both branches and lets the
        /// form close without saving.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isModified)
            {
                var result = MessageBox.Show("Сохранить изменения перед выходом?", "Внимание", MessageBoxButtons.YesNoCancel);
                // Answering Yes runs the save dialog. If that save does not happen, the form stays
                // open.
                if (result == DialogResult.Yes) { tsbSave_Click(null, null); e.Cancel = isModified; }
                else if (result == DialogResult.Cancel) e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles canvas clicks while no move is armed: a pipette sample, a right-click hit test
        /// that opens the menu, or a left click that drops the selection.
        /// </summary>
        private void PnlCanvas_MouseClick(object sender, MouseEventArgs e)
        {
            // In pipette mode a left click samples one pixel and leaves pipette mode straight
            // away.
            if (isColorPicking && e.Button == MouseButtons.Left) 
            {
                GetColorFromCanvas(e.Location);
                isColorPicking = false;
                pnlCanvas.Cursor = Cursors.Default;
                tsbPipette.Checked = false;
            }
            else if (e.Button == MouseButtons.Right) // Открываем меню правой кнопкой мыши.
            {
                // Ищем фигуру под курсором
                foreach (Shape shape in shapes)
                {
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        if (shape.Type == ShapeType.Line)
                            path.AddLine(shape.Start, shape.End);
                        else
                            path.AddRectangle(GetRectangle(shape.Start, shape.End));

                        using (Pen pen = new Pen(shape.Color, shape.Thickness + 5)) // Увеличиваем ширину для удобства
                        {
                            // The path holds canvas coordinates, so the click goes through
                            // ToCanvas for the test, while the menu opens at the raw panel point.
                            if (path.IsOutlineVisible(ToCanvas(e.Location), pen))
                            {
                                selectedShape = shape;
                                pnlCanvas.Invalidate();
                                shapeContextMenu.Show(pnlCanvas, e.Location);
                                return;
                            }
                        }
                    }
                }

                selectedShape = null; // если кликнули в пустом месте
                pnlCanvas.Invalidate();
            }
            else if (e.Button == MouseButtons.Left) // Сброс выделения левой кнопкой
            {
                selectedShape = null;
                pnlCanvas.Invalidate();
            }
        }
        /// <summary>
        /// Renders the panel as shown, zoom included, into a bitmap and reads the pixel under the
        /// click; GetPixel throws for a point outside the bitmap, and the catch reports it.
        /// </summary>
        private void GetColorFromCanvas(Point location)
        {
            try
            {
                using (Bitmap canvasBitmap = new Bitmap(pnlCanvas.Width, pnlCanvas.Height))
                {
                    pnlCanvas.DrawToBitmap(canvasBitmap, pnlCanvas.ClientRectangle);

                    Color selectedColor = canvasBitmap.GetPixel(location.X, location.Y);

                    // Визуализация цвета
                    SetSelectedColor(selectedColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка пипетки: {ex.Message}");
            }
        }

        /// <summary>
        /// Selects the matching toolbar colour, comparing ARGB values so that named and unnamed
        /// colours of the same value match; a colour not yet listed is appended and selected, so
        /// new shapes use it.
        /// </summary>
        private void SetSelectedColor(Color color)
        {
            // Установка цвета в ComboBox
            foreach (var item in tcmbColor.Items)
            {
                if (item is Color c && c.ToArgb() == color.ToArgb())
                {
                    tcmbColor.SelectedItem = item;
                    return;
                }
            }

            // Если цвет не найден, добавляем и устанавливаем его
            tcmbColor.Items.Add(color);
            tcmbColor.SelectedItem = color;
        }

        /// <summary>
        /// The Ctrl shortcuts run the same handlers as the context menu items; Delete repeats the
        /// steps of DeleteShape_Click. Saving has no shortcut, since Ctrl+S opens the line style
        /// dialog.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.S:
                        ChangeStyle_Click(sender, e);
                        break;
                    case Keys.T:
                        ChangeThickness_Click(sender, e);
                        break;
                    case Keys.C:
                        FillColor_Click(sender, e);
                        break;
                    case Keys.G:
                        FillGradient_Click(sender, e);
                        break;
                    case Keys.R:
                        ChangeColor_Click(sender, e);
                        break;
                    case Keys.M:
                        MoveShape_Click(sender, e);
                        break;
                    case Keys.Z:
                        Undo();
                        break;
                    case Keys.Y:
                        Redo();
                        break;
                }
            }
            else if (e.KeyCode == Keys.Delete && selectedShape != null)
            {
                SaveState();
                shapes.Remove(selectedShape);
                selectedShape = null;
                isModified = true;
                pnlCanvas.Invalidate();
            }
        }

        private void tcmbColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;

            ComboBox comboBox = (ComboBox)sender;
            using (SolidBrush brush = new SolidBrush((Color)comboBox.Items[e.Index]))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }

        private void tcmbStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;

            ComboBox comboBox = (ComboBox)sender;
            using (Pen pen = new Pen(Color.Black, 2))
            {
                pen.DashStyle = (DashStyle)comboBox.Items[e.Index];
                e.Graphics.DrawLine(pen, e.Bounds.Left + 5, e.Bounds.Top + 5, e.Bounds.Right - 5, e.Bounds.Top + 5);
            }
        }






        /// <summary>
        /// Enters pipette mode; clearing isDrawing stops a drag in progress from stretching
        /// further. The hand cursor and checked button show the mode until a click ends it.
        /// </summary>
        private void TsbPipette_Click(object sender, EventArgs e)
        {
            isColorPicking = true;
            isDrawing = false;
            pnlCanvas.Cursor = Cursors.Hand;
            tsbPipette.Checked = true;
            // Запускаем режим пипетки.
        }

        /// <summary>
        /// Samples from its own rendering of the shape list: the shapes are drawn onto a
        /// panel-sized bitmap with no zoom or scroll transform and without the pending shape, then
        /// the pixel at position is read.
        /// </summary>
        private void PickColor(Point position)
        {
            try
            {
                using (Bitmap colorMap = new Bitmap(pnlCanvas.Width, pnlCanvas.Height))
                using (Graphics g = Graphics.FromImage(colorMap))
                {
                    // Рисуем текущую схему
                    foreach (Shape shape in shapes)
                    {
                        DrawShape(g, shape);
                    }
                    // Цвет пикселя в точке
                    Color pickedColor = colorMap.GetPixel(position.X, position.Y);
                    SetSelectedColor(pickedColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при выборе цвета: " + ex.Message);
            }
            finally
            {
                // The finally block leaves pipette mode whether or not the sample worked.
                isColorPicking = false;
                pnlCanvas.Cursor = Cursors.Default;
                tsbPipette.Checked = false;
            }
        }

    }
}
