using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NP3D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaBex.Tests
{
    /// <summary>
    /// Drives the program as a user would: mouse events to the drawing surface, menu clicks, and
    /// answers to modal dialogs through their own controls.
    /// </summary>
    static class Ui
    {
        public static void Mouse(Control target, string evt, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            MethodInfo handler = target.GetType().GetMethod("On" + evt, BindingFlags.NonPublic | BindingFlags.Instance,
                null, new Type[] { typeof(MouseEventArgs) }, null);
            handler.Invoke(target, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        public static void Enter(Control target)
        {
            target.GetType().GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { EventArgs.Empty });
        }

        public static void Click(Control target, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Mouse(target, "MouseMove", x, y, MouseButtons.None);
            Mouse(target, "MouseDown", x, y, button);
            Mouse(target, "MouseUp", x, y, button);
        }

        public static void Drag(Control target, int x1, int y1, int x2, int y2)
        {
            Mouse(target, "MouseDown", x1, y1);
            Mouse(target, "MouseMove", (x1 + x2) / 2, (y1 + y2) / 2);
            Mouse(target, "MouseMove", x2, y2);
            Mouse(target, "MouseUp", x2, y2);
        }

        /// <summary>
        /// The menu item at a path of texts (access keys ignored), from the main menu or a
        /// context menu.
        /// </summary>
        public static ToolStripMenuItem Menu(ToolStrip strip, params string[] path)
        {
            ToolStripItemCollection items = strip.Items;
            ToolStripMenuItem found = null;
            foreach (string text in path)
            {
                found = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
                items = found.DropDownItems;
            }
            return found;
        }

        /// <summary>
        /// Waits, inside the modal loop of the dialog about to open, for a form of type T and
        /// hands it to answer.
        /// </summary>
        public static Timer Answer<T>(Action<T> answer) where T : Form
        {
            return Answer(f => f is T, f => answer((T)f));
        }

        public static Timer Answer(Func<Form, bool> which, Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && which(f));
                if (open == null)
                    return;
                timer.Stop();
                timer.Dispose();
                answer(open);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Answers a message box with the button of the given text.
        /// </summary>
        public static void AnswerMessage(string buttonText, Action<string> seen = null)
        {
            Answer(f => f.GetType().Name.Contains("MessageBox"), f =>
            {
                // the message is drawn by the box itself, so it is read from the box's fields
                if (seen != null)
                    seen(string.Join("\n", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(field => field.FieldType == typeof(string)).Select(field => field.GetValue(f))));
                Controls(f).OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();
            });
        }

        public static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in Controls(c))
                    yield return inner;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static Point2D Screen(TPDrawingSurface surface, Point3D p)
        {
            return surface.worldCamera.point2DFromPoint3D(p);
        }
    }
}
