using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program keeps its lists and settings in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldeTec.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Puts the program's settings folder in a fresh temporary directory, or in the given one
        /// (to start a data set again).
        /// </summary>
        static void UseHome(string home)
        {
            home = home ?? Path.Combine(Path.GetTempPath(), "eldetec-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        /// <summary>
        /// Starts the program's data core as the main window does.
        /// </summary>
        public static App NewApp(string home = null)
        {
            UseHome(home);
            App app = new App(null);
            app.Startup();
            return app;
        }

        /// <summary>
        /// Opens the main window as the program starts it.
        /// </summary>
        public static MainForm StartWindow(string home = null)
        {
            ForgetClosedWindows();
            UseHome(home);
            // As Application.Run does: background work (the tree counts) completes on this thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MainForm form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Closes the window and, as a new process would start without them, takes closed windows'
        /// handlers off the program's static events.
        /// </summary>
        public static void CloseWindow(MainForm form)
        {
            if (form != null && !form.IsDisposed)
                form.Close();
            // The quit the closed window posts is taken off the queue, so the next window's first
            // dialog is not ended by it.
            Application.DoEvents();
            ForgetClosedWindows();
        }

        static void ForgetClosedWindows()
        {
            foreach (Type type in new[] { typeof(App), typeof(Sync.ToodleSyncManager), typeof(Task) })
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (field.GetValue(null) is Delegate handlers)
                        field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(h => !(h.Target is Control)).ToArray()));
            // So is the filter trees' count state: a count that a closed window left running never completes.
            foreach (FieldInfo field in typeof(FilterTreeView).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (!field.IsInitOnly && !field.IsLiteral)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        /// <summary>
        /// Runs the action; each modal window that it opens is passed to respond, which must close
        /// it (the newest first, so respond may answer a window it opens the same way). Returns the
        /// number of windows answered.
        /// </summary>
        public static int AnswerDialogs(Action action, Action<Form> respond)
        {
            int answered = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Reverse())
                {
                    if (form.Modal && form.Visible)
                    {
                        timer.Stop();
                        answered++;
                        respond(form);
                        timer.Start();
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return answered;
        }
    }
}
