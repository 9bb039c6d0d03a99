using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The program keeps its lists and settings in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldeTec.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Starts the program's data core as the main window does, with its settings folder in a
        /// fresh temporary directory, or in the given one (to start a data set again).
        /// </summary>
        public static App NewApp(string home = null)
        {
            home = home ?? Path.Combine(Path.GetTempPath(), "eldetec-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            App app = new App(null);
            app.Startup();
            return app;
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
