using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;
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

        /// <summary>Selects the first channel's row and drags the middle of the line that the last preview run draws for it from the line up to 20; says what a pixel is worth.</summary>
        private static double Drag<T>(Editor editor, int row, Func<T, Point2D[]> ends) where T : Renderable
        {
            var grid = editor.Find<Control>(PeakDetection, "m_PeakDetectionGrid").Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid.Rows[row].Cells[1];
            var viewer = editor.Find<ChromatogramPlotViewer>(PeakDetection, "plotViewer");
            T line = null;
            for (int i = 0; i < 200 && (line == null || editor.Find<Label>(PeakDetection, "m_LabelErrorMessages").Text != "OK"); i++, Thread.Sleep(50))
            {
                Application.DoEvents();
                viewer.Refresh();
                line = viewer.Plot?.Root?.Select<T>().FirstOrDefault();
            }
            var screen = line.TransformToScreen;
            var end = ends(line);
            var at = new Point2D((end[0].X + end[1].X) / 2, (end[0].Y + end[1].Y) / 2);
            Mouse(viewer, "OnMouseDown", screen.Apply(at));
            Mouse(viewer, "OnMouseMove", screen.Apply(new Point2D(at.X, 10)));
            Mouse(viewer, "OnMouseUp", screen.Apply(new Point2D(at.X, 20)));
            return 1 / Math.Abs(screen.ScaleY);
        }

        private static double Written(Editor editor, string property) => double.Parse(editor.Steps()
            .Single(s => s.StartsWith("DeviceCommands 0.000 FC.DetectionChannel1." + property + " = ")).Split(' ')[4], System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>In the preview, the peak start threshold's line, dragged up to 20 mAU, writes the channel's threshold;
        /// the drift compensation line (its own controller), dragged up to 20 mAU, its baseline offset.</summary>
        [Fact]
        public void DraggedLinesWriteTheChannelsValues()
        {
            using (var editor = new Editor(preview: true))
            {
                editor.Enter(General);
                editor.Click(General, "m_RadioButtonFractionCollectionModeByPeak");
                editor.Enter(PeakDetection);
                double pixel = Drag<ThresholdLineRenderable>(editor, 2, l => new[] { l.StartPoint, l.EndPoint });
                Assert.InRange(Written(editor, "PeakStartThreshold"), 20 - pixel, 20 + pixel);
                // The last row: the baseline offset.
                pixel = Drag<DriftCompensationLineRenderable>(editor, 9, l => new[] { l.StartPoint, l.EndPoint });
                Assert.InRange(Written(editor, "BaselineOffset"), 20 - pixel, 20 + pixel);
            }
        }
    }
}
