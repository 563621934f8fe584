using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Enterprise.Tests.LorbeDor
{
    /// <summary>
    /// Drives modal forms from a test: show() runs on the test thread while a timer takes the
    /// steps in order, each on the first open form of its kind. Message boxes are answered by
    /// the text of the button to press.
    /// </summary>
    internal static class Ui
    {
        internal class Step
        {
            public Func<Form, bool> Match;
            public Action<Form> Act;
            public string Name;
        }

        public static Step On<T>(Action<T> act) where T : Form
        {
            return new Step { Name = typeof(T).Name, Match = f => f is T, Act = f => act((T)f) };
        }

        public static Step Answer(string button, Action<string> text = null)
        {
            return new Step
            {
                Name = "MessageBox " + button,
                Match = f => f.GetType().Name == "MessageBoxForm",
                Act = f =>
                {
                    if (text != null) text(MessageText(f));
                    Button b = All(f).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == button);
                    if (b != null) b.PerformClick(); else f.Close();
                }
            };
        }

        /// <summary>Types a file name into the open-file dialog and presses Open.</summary>
        public static Step PickFile(string path)
        {
            return new Step
            {
                Name = "Open " + path,
                Match = f => f.GetType().Name == "DialogForm",
                Act = f =>
                {
                    All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(All(f).OfType<Button>().First(b => b.Text == "Open"), new object[] { EventArgs.Empty });
                }
            };
        }

        static string MessageText(Form f)
        {
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return fi != null ? Convert.ToString(fi.GetValue(f)) : f.Text;
        }

        internal static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        public static void Drive(Action show, params Step[] steps)
        {
            Queue<Step> queue = new Queue<Step>(steps);
            DateTime until = DateTime.Now.AddSeconds(30);
            bool timedOut = false;
            string openAtTimeout = "";
            Exception failure = null;
            Timer t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                if (DateTime.Now > until)
                {
                    timedOut = true;
                    openAtTimeout = string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + (f.Visible ? "" : " (hidden)")));
                    t.Stop();
                    foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList()) f.Close();
                    return;
                }
                if (queue.Count == 0) return;
                Step step = queue.Peek();
                // Only the last form opened is acted on, and only once it shows, so a step waits
                // while a dialog above it is open or closing.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (form == null || !form.Visible || !form.IsHandleCreated || !Shown(form) || !step.Match(form)) return;
                queue.Dequeue();
                // Posted, so the timer is free to take the next step while this one waits in a
                // dialog of its own.
                form.BeginInvoke(new Action(() =>
                {
                    try { step.Act(form); }
                    catch (Exception ex)
                    {
                        failure = failure ?? ex;
                        until = DateTime.MinValue;
                    }
                }));
            };
            t.Start();
            try { show(); }
            finally { t.Stop(); t.Dispose(); }
            if (failure != null) throw new InvalidOperationException("Form step failed", failure);
            if (timedOut) throw new TimeoutException("Form steps left: " + string.Join(", ", queue.Select(q => q.Name)) + "; open: " + openAtTimeout);
            if (queue.Count > 0) throw new InvalidOperationException("Form steps not taken: " + string.Join(", ", queue.Select(q => q.Name)));
        }

        // Mono marks a form once its Load has run and Shown was raised.
        static readonly FieldInfo shownRaised = typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance);

        static bool Shown(Form f)
        {
            return shownRaised == null || (bool)shownRaised.GetValue(f);
        }

        /// <summary>Calls a form's private handler or reads its private field.</summary>
        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Click(Form f, string name)
        {
            // OnClick rather than PerformClick, which does nothing for a button the layout leaves hidden.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Button>(f, name), new object[] { EventArgs.Empty });
        }
    }
}
