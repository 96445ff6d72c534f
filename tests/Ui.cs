using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using aip6;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives Form1 as a user does: through the events it registers, raised by reflection, and
/// answers its modal dialogs from a Windows Forms timer.
/// </summary>
public class Ui : IDisposable
{
    public readonly Form1 Form = new Form1();

    public Ui()
    {
        Form.Show();
        Application.DoEvents();
    }

    public void Dispose()
    {
        Field<bool>("isModified", false);
        Form.Dispose();
    }

    public T Field<T>(string name) => (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

    public void Field<T>(string name, T value) => typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);

    public List<Shape> Shapes => Field<List<Shape>>("shapes");
    public Panel Canvas => Field<Panel>("pnlCanvas");

    public static void Raise(Control control, string method, EventArgs e) =>
        typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });

    public void Mouse(string method, MouseButtons button, Point p, int delta = 0) =>
        Raise(method == "OnMouseWheel" ? (Control)Form : Canvas, method, new MouseEventArgs(button, 1, p.X, p.Y, delta));

    public void Drag(Point from, Point to)
    {
        Mouse("OnMouseDown", MouseButtons.Left, from);
        Mouse("OnMouseMove", MouseButtons.Left, to);
        Mouse("OnMouseUp", MouseButtons.Left, to);
    }

    public void Key(Keys keys) => Raise(Form, "OnKeyDown", new KeyEventArgs(keys));

    /// <summary>
    /// Answers the modal dialogs that open next, one answer each, in order.
    /// </summary>
    public static void Answer(params Action<Form>[] answers)
    {
        var queue = new Queue<Action<Form>>(answers);
        Form last = null;
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (dialog == null || dialog == last || queue.Count == 0) return;
            last = dialog;
            dialog.BeginInvoke(queue.Dequeue(), dialog);
            if (queue.Count == 0) timer.Dispose();
        };
        timer.Start();
    }

    public static Action<Form> Close(DialogResult result) => f => f.DialogResult = result;

    /// <summary>
    /// Types into the dialog's editable text field (a file name, a thickness) and presses its button.
    /// </summary>
    public static Action<Form> Enter(string text, string button) => f =>
    {
        var controls = f.Controls.Cast<Control>();
        controls.First(c => c is TextBox || c is ComboBox combo && combo.DropDownStyle == ComboBoxStyle.DropDown).Text = text;
        controls.OfType<Button>().First(b => b.Text == button).PerformClick();
    };

    /// <summary>
    /// Notes the message box's text (Mono's MessageBoxForm keeps it in msgbox_text) and closes it.
    /// </summary>
    public static Action<Form> Note(List<string> seen) => f =>
    {
        seen.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
        f.DialogResult = DialogResult.OK;
    };
}
