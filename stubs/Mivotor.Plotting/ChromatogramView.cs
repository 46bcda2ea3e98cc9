// Stand-in for the host's chromatogram view (Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView): the plot that keeps the chromatograms handed to it, the wizard's adapter that builds a plot model of them (one plot area, a curve per chromatogram), and the viewer control that draws it and hands the mouse to the dispatcher.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Plotting.Controllers;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Views;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model
{
    public enum EditingTools
    {
        Pan,
        Zoom,
    }

    public class PlotStyle
    {
        public bool DrawPeakCaliper { get; set; }
        public bool HideTubesInsideFraction { get; set; }
        public bool DrawBaseline { get; set; }
        public bool DrawPeakDelimiter { get; set; }
        public bool DrawPeakLabel { get; set; }
        public bool DrawErrors { get; set; }
        public bool TimeScaleSeconds { get; set; }
        public string CaptionFormulaLeft { get; set; }
        public string CaptionFormulaRight { get; set; }
    }

    public class ChromatogramDescription
    {
        public ChromatogramDescription(IChromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }

        public IChromatogram Chromatogram { get; private set; }
        public Exception Error { get { return Chromatogram.Error; } }
    }

    public interface IPlot
    {
        PlotStyle Style { get; }
        EventDispatcher EventDispatcher { get; }
    }

    /// <summary>The chromatograms overlaid in a plot, the selected one, and the plot area built of them.</summary>
    public class Plot : IPlot
    {
        public Plot(PlotStyle style, EventDispatcher dispatcher)
        {
            Style = style;
            EventDispatcher = dispatcher;
        }

        public PlotStyle Style { get; private set; }
        public EventDispatcher EventDispatcher { get; private set; }
        public List<ChromatogramDescription> OverlaidChromatogramList { get; } = new List<ChromatogramDescription>();
        public IChromatogram SelectedChromatogram { get; set; }
        public Brush BackgroundColor { get; set; }
        public PlotArea Renderable { get; internal set; }
        public event EventHandler Rebuild;

        public void AddChromatogram(IChromatogram chromatogram)
        {
            OverlaidChromatogramList.Add(new ChromatogramDescription(chromatogram));
            Rebuild?.Invoke(this, EventArgs.Empty);
        }

        internal void Clear()
        {
            OverlaidChromatogramList.Clear();
            SelectedChromatogram = null;
        }
    }

    public interface IWizardPlotViewAdapterInterface
    {
        bool Visible { get; set; }
        PlotStyle Style { get; }
        EditingTools EditingTool { get; set; }
        Plot ChromatogramPlot { get; }
        EventDispatcher EventDispatcher { get; }
        void AddChromatogram(IChromatogram chromatogram);
        void RemoveAllChromatograms();
        PlotModel CreatePlotModel();
        PlotModel CreateErrorPlotModel(Exception error);
        void SynchronizePlotAreasAndMainCanvasTransformations();
        void UpdateScaleDefinition();
        void ShowHideOverviewPlots();
    }

    public static class PlotViewAdapterFactory
    {
        public static IWizardPlotViewAdapterInterface CreateWizardPlotViewAdapter()
        {
            return new WizardPlotViewAdapter();
        }

        private class WizardPlotViewAdapter : IWizardPlotViewAdapterInterface
        {
            public WizardPlotViewAdapter()
            {
                ChromatogramPlot = new Plot(Style, EventDispatcher);
            }

            public bool Visible { get; set; }
            public PlotStyle Style { get; } = new PlotStyle();
            public EditingTools EditingTool { get; set; }
            public Plot ChromatogramPlot { get; private set; }
            public EventDispatcher EventDispatcher { get; } = new EventDispatcher();

            public void AddChromatogram(IChromatogram chromatogram)
            {
                ChromatogramPlot.AddChromatogram(chromatogram);
            }

            public void RemoveAllChromatograms()
            {
                ChromatogramPlot.Clear();
            }

            /// <summary>One plot area holding a curve per chromatogram with a signal; it shows all their points.</summary>
            public PlotModel CreatePlotModel()
            {
                EventDispatcher.Clear();
                var area = new PlotArea();
                var all = new List<Point2D>();
                foreach (var description in ChromatogramPlot.OverlaidChromatogramList)
                {
                    var reader = description.Chromatogram.Error == null ? description.Chromatogram.SignalReader : null;
                    if (reader == null)
                        continue;
                    var points = Enumerable.Range(0, reader.Count).Select(i => new Point2D(reader[i].X * (Style.TimeScaleSeconds ? 60 : 1), reader[i].Y)).ToList();
                    all.AddRange(points);
                    bool selected = description.Chromatogram == ChromatogramPlot.SelectedChromatogram;
                    area.Content.Add(new CurveRenderable(points) { Tag = description, Pen = selected ? Pens.DarkBlue : Pens.Gray });
                }
                if (all.Count > 0)
                {
                    double yMin = all.Min(p => p.Y), yMax = all.Max(p => p.Y), margin = (yMax - yMin) * 0.05;
                    area.VisibleRectangle = new Rectangle2D(new Range(all.Min(p => p.X), all.Max(p => p.X)), new Range(yMin - margin, yMax + margin));
                }
                ChromatogramPlot.Renderable = area;
                return new PlotModel(area, null);
            }

            public PlotModel CreateErrorPlotModel(Exception error)
            {
                EventDispatcher.Clear();
                ChromatogramPlot.Renderable = null;
                return new PlotModel(null, error);
            }

            public void SynchronizePlotAreasAndMainCanvasTransformations()
            {
            }

            public void UpdateScaleDefinition()
            {
            }

            public void ShowHideOverviewPlots()
            {
            }
        }
    }
}

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls
{
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;

    /// <summary>Draws its plot model (or its error) and hands the mouse to the dispatcher; the status text goes to the status display.</summary>
    public class ChromatogramPlotViewer : UserControl
    {
        private PlotModel m_Plot;

        public ChromatogramPlotViewer()
        {
            DoubleBuffered = true;
        }

        public PlotModel Plot
        {
            get { return m_Plot; }
            set
            {
                m_Plot = value;
                Invalidate();
            }
        }

        public EventDispatcher EventDispatcher { get; set; }
        public object ChangeCommandTarget { get; set; }
        public IStatusDisplay StatusDisplay { get; set; }
        public Color BackgroundGradientColor1 { get; set; }
        public Color BackgroundGradientColor2 { get; set; }
        public HelpTopicId HelpTopic { get; set; }

        private Matrix2D DataToScreen()
        {
            var visible = m_Plot.Root.VisibleRectangle;
            // Screen y grows downwards: the top of the data goes to the top of the control.
            var m = Matrix2D.Map(visible, new Rectangle2D(new Range(10, Math.Max(11, ClientSize.Width - 10)), new Range(10, Math.Max(11, ClientSize.Height - 10))));
            return new Matrix2D(m.ScaleX, -m.ScaleY, m.OffsetX, ClientSize.Height - m.OffsetY);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Mono paints a viewer taken off its window (a page not shown) when it is invalidated, Windows does not: such a viewer neither draws nor raises Paint.
            if (FindForm() == null)
                return;
            base.OnPaint(e);
            if (m_Plot == null)
                return;
            if (m_Plot.Error != null || m_Plot.Root == null)
            {
                e.Graphics.DrawString(m_Plot.Error?.Message ?? "", Font, Brushes.DarkRed, 10, 10);
                return;
            }
            var rc = new RenderContext(e.Graphics, Font, DataToScreen());
            m_Plot.Root.Arrange(rc, m_Plot.Root.VisibleRectangle);
            m_Plot.Root.Render(rc);
        }

        private MouseViewEventArgs Args(MouseEventArgs e)
        {
            var point = new Point2D(e.X, e.Y);
            return new MouseViewEventArgs(point, EventDispatcher.HitTest(point), ModifierKeys, e.Button);
        }

        private void Present(Presentation presentation)
        {
            Cursor = presentation?.Cursor ?? Cursors.Arrow;
            StatusDisplay?.Show(presentation?.StatusText);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (EventDispatcher != null && m_Plot?.Root != null)
                Present(EventDispatcher.MouseDown(Args(e)));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (EventDispatcher != null && m_Plot?.Root != null)
            {
                Present(EventDispatcher.MouseMove(Args(e)));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (EventDispatcher != null && m_Plot?.Root != null)
            {
                EventDispatcher.MouseUp(Args(e));
                Invalidate();
            }
        }
    }
}

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    internal static class NamespaceMarker
    {
    }
}
