using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.DDK.V2.FractionCollection.Components;
using Xunit;

namespace FractionCollection.Components.Tests
{
    public class ThresholdLineTests
    {
        private const int General = 0, PeakDetection = 2;

        private static void Mouse(Control viewer, string raise, Point2D at)
        {
            typeof(Control).GetMethod(raise, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(viewer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(at.X), (int)Math.Round(at.Y), 0) });
            Application.DoEvents();
        }

        /// <summary>Job 5 in the preview: the peak start threshold's line, dragged up to 20 mAU, writes the channel's threshold.</summary>
        [Fact]
        public void DraggedThresholdLineWritesTheChannelsValue()
        {
            using (var editor = new Editor())
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "samples", "007", "purification.seq")))
                    dir = Path.GetDirectoryName(dir);
                editor.Method.ParentLocation = new Uri(Path.Combine(dir, "samples", "007", "purification.seq"));
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                var grid = editor.Find<Control>(PeakDetection, "m_PeakDetectionGrid").Controls.OfType<DataGridView>().Single();
                grid.CurrentCell = grid.Rows[2].Cells[1];
                var viewer = editor.Find<ChromatogramPlotViewer>(PeakDetection, "plotViewer");
                ThresholdLineRenderable line = null;
                // The line of the last preview run, drawn.
                for (int i = 0; i < 200 && (line == null || editor.Find<Label>(PeakDetection, "m_LabelErrorMessages").Text != "OK"); i++, Thread.Sleep(50))
                {
                    Application.DoEvents();
                    viewer.Refresh();
                    line = viewer.Plot?.Root?.Select<ThresholdLineRenderable>().FirstOrDefault();
                }
                var screen = line.TransformToScreen;
                double x = (line.StartPoint.X + line.EndPoint.X) / 2;
                Mouse(viewer, "OnMouseDown", screen.Apply(new Point2D(x, line.Level)));
                Mouse(viewer, "OnMouseMove", screen.Apply(new Point2D(x, 10)));
                Mouse(viewer, "OnMouseUp", screen.Apply(new Point2D(x, 20)));
                string written = editor.Steps().Single(s => s.StartsWith("DeviceCommands 0.000 FC.DetectionChannel1.PeakStartThreshold = "));
                double pixel = 1 / Math.Abs(screen.ScaleY);
                Assert.InRange(double.Parse(written.Split(' ')[4], System.Globalization.CultureInfo.InvariantCulture), 20 - pixel, 20 + pixel);
            }
        }
    }
}
