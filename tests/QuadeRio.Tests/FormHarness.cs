// Test helper: builds frmMainControl as Program does, reaches its private members, pumps its
// messages and answers the message boxes it shows, keeping their texts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    /// <summary>
    /// Owns one frmMainControl for one test: its edition flags are set before Show, a 50 ms UI
    /// timer answers every modal window the form opens, and Dispose stops the timer before the form
    /// goes away, so no tick touches a disposed form.
    /// </summary>
    public sealed class FormHarness : IDisposable
    {
        /// <summary>
        /// Includes NonPublic so that Get, Set and Call reach the form's private fields and
        /// methods, and the message box's private text field.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly frmMainControl Form = new frmMainControl();
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Called once per message box with its text, and its result closes that box; tests replace
        /// it to choose No or Cancel.
        /// </summary>
        public Func<string, DialogResult> Answer = text => DialogResult.Yes;
        /// <summary>
        /// A fresh GUID per harness keeps tests from sharing files; Dispose deletes the whole tree.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "quaderio-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The timer keeps ticking while a box is still open, so this set makes sure each window is
        /// answered only once.
        /// </summary>
        readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it still fires inside the nested
        /// message loop of a modal box.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public FormHarness(bool professional = false, bool enterprise = false)
        {
            Directory.CreateDirectory(Root);
            Form.strApplicationTitle = "QuadeRio";
            Form.strMessageBoxCaption = "QuadeRio";
            Form.strInstallationPath = Path.GetDirectoryName(typeof(frmMainControl).Assembly.Location);
            Form.blDemo = true;
            Form.blProfessionalEd = professional;
            Form.blEnterpriseEd = enterprise;
            timer.Tick += delegate { AnswerMessageBoxes(); };
            timer.Start();
            Form.Show();
            // Lets the form finish showing and run its load handlers before the test touches it.
            Application.DoEvents();
        }

        void AnswerMessageBoxes()
        {
            // A copy of the list is taken because answering a box closes it, which changes
            // Application.OpenForms during the loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (box == Form || !box.Modal || !answered.Add(box))
                    continue;
                if (box.GetType().Name != "MessageBoxForm")
                {
                    // A file or folder dialog: accept what was set on it beforehand.
                    Button save = Buttons(box).FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                    // Posted rather than run at once so the tick returns first; the click or
                    // DialogResult is then handled by the dialog's own message loop.
                    box.BeginInvoke(new MethodInvoker(() =>
                    {
                        if (save != null)
                            save.PerformClick();
                        else
                            box.DialogResult = DialogResult.OK;
                    }));
                    continue;
                }
                // Throws if the message box type has no msgbox_text field, which fails the test
                // instead of hanging it.
                string text = (string)box.GetType().GetField("msgbox_text", All).GetValue(box);
                // Locked so a test thread can read Messages while ticks add to it.
                lock (Messages)
                    Messages.Add(text);
                DialogResult answer = Answer(text);
                // Setting DialogResult on a modal form ends its ShowDialog with that value.
                box.BeginInvoke(new MethodInvoker(() => box.DialogResult = answer));
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, since dialog buttons may sit inside panels.
        /// </summary>
        static IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is Button button)
                    yield return button;
                foreach (Button inner in Buttons(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// A misspelt name gives a null FieldInfo and so a NullReferenceException; T must match the
        /// field's type or the cast throws.
        /// </summary>
        public T Get<T>(string name)
        {
            return (T)typeof(frmMainControl).GetField(name, All).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            typeof(frmMainControl).GetField(name, All).SetValue(Form, value);
        }

        public object Call(string name, params object[] args)
        {
            return typeof(frmMainControl).GetMethod(name, All).Invoke(Form, args);
        }

        /// <summary>Writes winmail.dat files below Root\src: Inbox\1.dat (HTML, attachment), Inbox\2.dat (text), Sent\3.dat.</summary>
        public string MakeSource()
        {
            string src = Path.Combine(Root, "src");
            Directory.CreateDirectory(Path.Combine(src, "Inbox"));
            Directory.CreateDirectory(Path.Combine(src, "Sent"));
            DateTime date = new DateTime(2021, 3, 5, 9, 7, 3);
            TnefWriter.Write(Path.Combine(src, "Inbox", "1.dat"), "Quarterly report", "Alice Sender <alice@example.com>",
                new[] { "Bob One <bob@example.com>", "carol@example.com" }, "Report attached.",
                "<html><body><p>Report attached.</p></body></html>", "report.txt", new byte[] { 65, 66, 67 }, date);
            TnefWriter.Write(Path.Combine(src, "Inbox", "2.dat"), "Lunch", "Bob One <bob@example.com>",
                new[] { "alice@example.com" }, "See you at noon.", null, null, null, date.AddDays(1));
            TnefWriter.Write(Path.Combine(src, "Sent", "3.dat"), "Re: Lunch", "alice@example.com",
                new[] { "bob@example.com" }, "Fine.", null, null, null, date.AddDays(2));
            return src;
        }

        /// <summary>Chooses the source folder, the list entry and the destination as a user does.</summary>
        public void Choose(string source, int entry, string destination)
        {
            Call("SelectSourceFolder", source);
            Get<ComboBox>("cmbSaveAs").SelectedIndex = entry;
            if (destination != null)
                Get<TextBox>("txtDestination").Text = destination;
        }

        /// <summary>Presses Convert and pumps messages until the worker has ended.</summary>
        public void Convert()
        {
            Get<Button>("btnConvert").PerformClick();
            Stopwatch watch = Stopwatch.StartNew();
            // After 120 seconds the loop just stops; a still-running worker then shows up as
            // failed assertions, not as an exception here.
            while (watch.Elapsed < TimeSpan.FromSeconds(120))
            {
                Application.DoEvents();
                Thread thread = Get<Thread>("myThread");
                // Work may run on either a plain thread or the BackgroundWorker, so both are
                // checked.
                bool busy = (thread != null && thread.IsAlive) || Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy;
                if (!busy)
                    break;
                Thread.Sleep(20);
            }
            // Extra passes run completion events, such as RunWorkerCompleted, that the worker
            // posted just before it ended.
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
        }

        public string[] Files(string folder, string pattern = "*")
        {
            return Directory.GetFiles(folder, pattern, SearchOption.AllDirectories);
        }

        public void Dispose()
        {
            timer.Dispose();
            Form.Dispose();
            // Errors are swallowed because files written by a conversion may still be held open
            // when the test ends.
            try
            {
                Directory.Delete(Root, true);
            }
            catch
            {
            }
        }
    }
}
