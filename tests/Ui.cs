using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// Windows Forms and GDI+ under Mono want one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Conferences.Tests
{
    static class Ui
    {
        /// <summary>
        /// Runs action on this thread and, while it runs, hands each form that opens (message
        /// boxes included) once to onForm. Returns the forms handled, in order.
        /// </summary>
        public static List<Form> Run(Action action, Action<Form> onForm)
        {
            List<Form> before = Application.OpenForms.Cast<Form>().ToList(), seen = new List<Form>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f) && !seen.Contains(f)).ToList())
                    {
                        seen.Add(form);
                        // Handled after this tick, so that a dialog it opens still gets ticks.
                        form.BeginInvoke(onForm, form);
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        public static T Control<T>(Form form, string name) where T : Control => (T)form.Controls[name];
    }
}
