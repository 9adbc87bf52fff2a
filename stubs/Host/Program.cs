// Stand-in for the host program (Altium Designer): one empty SchLib document, a button that runs
// the plug-in's start command, and a listing of the library after each run.
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DXP;
using SCH;

namespace Host
{
    /// <summary>
    /// Sets up one empty SchLib document as both the schematic server's library and the client's
    /// current view, with analytics enabled, before the form opens. The form's button runs the
    /// Symbol Wizard command and then lists each component's rectangles and pins, the commands run
    /// and the analytics recorded.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var library = new SchLibDocument();
            SCH.GlobalVars.SchServer = new SchServer(library);
            DXP.GlobalVars.Client = new Client { CurrentView = library };
            var analytics = new AnalyticsMonitor { Enabled = true };
            DXP.GlobalVars.AnalyticsMonitor = analytics;

            Application.EnableVisualStyles();
            var listing = new TextBox
            {
                Name = "listing",
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9)
            };
            var button = new Button { Name = "symbolWizardButton", Text = "Symbol Wizard", Dock = DockStyle.Top, Height = 32 };
            button.Click += (s, e) =>
            {
                SchLibGenerationTool.Commands.SymbolWizard();
                listing.Text = List(library, analytics);
            };

            var form = new Form { Text = "Host - SchLib", Width = 720, Height = 480 };
            form.Controls.Add(listing);
            form.Controls.Add(button);
            Application.Run(form);
        }

        private static string List(SchLibDocument library, AnalyticsMonitor analytics)
        {
            var text = new StringBuilder();
            foreach (var component in library.Components)
            {
                text.AppendLine(string.Format("Component: {0} part(s), current part {1}", component.PartCount, component.CurrentPartId));
                foreach (var rect in component.Objects.OfType<SchRectangle>())
                {
                    text.AppendLine(string.Format("  Rectangle part {0}: location ({1}, {2}) corner ({3}, {4})", rect.OwnerPartId,
                        rect.Location.GetX(), rect.Location.GetY(), rect.Corner.GetX(), rect.Corner.GetY()));
                }

                foreach (var pin in component.Objects.OfType<SchPin>())
                {
                    text.AppendLine(string.Format("  Pin part {0}: {1} '{2}' {3} {4} at ({5}, {6})", pin.OwnerPartId, pin.Designator,
                        pin.Name, pin.Electrical, pin.Orientation, pin.Location.GetX(), pin.Location.GetY()));
                }
            }

            text.AppendLine("Commands run:");
            DXP.Utils.CommandsRun.ForEach(m => text.AppendLine("  " + m));
            text.AppendLine("Analytics:");
            analytics.Tracked.ForEach(m => text.AppendLine("  " + m));
            return text.ToString();
        }
    }
}
