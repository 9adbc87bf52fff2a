using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DXP;
using SCH;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SchLibGenerationTool.Tests
{
    /// <summary>
    ///     Opens an empty library on the stand-in server, as the host does, and waits for the view model.
    /// </summary>
    internal static class Library
    {
        public static SchLibDocument Open()
        {
            var library = new SchLibDocument();
            SCH.GlobalVars.SchServer = new SchServer(library);
            DXP.GlobalVars.Client = new Client { CurrentView = library };
            DXP.GlobalVars.AnalyticsMonitor = new AnalyticsMonitor { Enabled = true };
            return library;
        }

        public static SymbolWizardViewModel Wizard(int pinNumber, PinLayoutStyles style)
        {
            var viewModel = new SymbolWizardViewModel();
            viewModel.PinNumber = pinNumber;
            // Each setter is followed by a wait, so the next setter and the test see the view
            // model only after IsBusy has cleared.
            Wait(viewModel);
            viewModel.SelectedPinLayoutStyle = style;
            Wait(viewModel);
            return viewModel;
        }

        public static void Wait(SymbolWizardViewModel viewModel)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            // DoEvents pumps the message loop, letting work queued to the UI thread finish. After
            // 10 seconds the loop stops and the assert fails.
            while (viewModel.IsBusy && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            Assert.False(viewModel.IsBusy);
        }

        public static SchPin[] Pins(SchLibDocument library, int part)
        {
            // Single throws unless the library holds exactly one component.
            return library.Components.Single().Objects.OfType<SchPin>().Where(m => m.OwnerPartId == part).ToArray();
        }

        /// <summary>
        ///     Shows a modal dialog and runs a step on each timer tick while it is open, until the step returns true
        ///     (having closed it); closes it when the steps time out.
        /// </summary>
        public static void WhileModal<T>(Action show, Func<T, bool> step) where T : Form
        {
            var deadline = DateTime.Now.AddSeconds(20);
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                var done = false;
                timer.Tick += (s, e) =>
                {
                    // A WinForms timer ticks on the UI thread, so the ticks run inside the modal
                    // loop that show starts. A tick does nothing until a form of type T is open,
                    // or once a step has returned true.
                    var form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (form == null || done)
                    {
                        return;
                    }

                    done = step(form);
                    // On timeout the form is closed so that show returns, and the assert after it
                    // then fails.
                    if (!done && DateTime.Now > deadline)
                    {
                        done = true;
                        form.Close();
                    }
                };
                timer.Start();
                show();
                Assert.True(DateTime.Now < deadline, "the dialog's steps timed out");
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Find searches every nested control. Single throws unless exactly one control has
            // that name.
            return (T) form.Controls.Find(name, true).Single();
        }
    }
}
