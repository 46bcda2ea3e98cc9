// Stand-in for the maker's plotting controllers (Mivotor.Common.Plotting.Controllers) and the host's chromatogram view mouse controllers (ChromatogramView.Controllers): the dispatcher hands the viewer's mouse events to the controller of the renderable under the mouse, which captures the mouse until it lets go.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.Plotting.Model;

namespace Mivotor.Common.Plotting.Controllers
{
    public class ViewEventArgs
    {
        public ViewEventArgs(Point2D screenPoint, HitInfoCollection hits, Keys modifierKeys)
        {
            ScreenPoint = screenPoint;
            Hits = hits;
            ModifierKeys = modifierKeys;
        }

        public Point2D ScreenPoint { get; private set; }
        public HitInfoCollection Hits { get; private set; }
        public Keys ModifierKeys { get; private set; }
    }

    public class MouseViewEventArgs : ViewEventArgs
    {
        public MouseViewEventArgs(Point2D screenPoint, HitInfoCollection hits, Keys modifierKeys, MouseButtons button)
            : base(screenPoint, hits, modifierKeys)
        {
            Button = button;
        }

        public MouseButtons Button { get; private set; }
    }

    /// <summary>What the view shows while the mouse is over a renderable: a status text and a cursor.</summary>
    public class Presentation
    {
        public Presentation(string statusText, Cursor cursor)
        {
            StatusText = statusText;
            Cursor = cursor;
        }

        public string StatusText { get; private set; }
        public Cursor Cursor { get; private set; }
    }

    public abstract class Controller
    {
        internal void MouseDown(EventDispatcher d, MouseViewEventArgs a) { OnMouseDown(d, a); }
        internal void MouseMove(EventDispatcher d, MouseViewEventArgs a) { OnMouseMove(d, a); }
        internal void MouseUp(EventDispatcher d, MouseViewEventArgs a) { OnMouseUp(d, a); }
        internal void DoCancel(EventDispatcher d, ViewEventArgs a) { Cancel(d, a); }
        internal Presentation Present(EventDispatcher d, ViewEventArgs a) { return GetPresentation(d, a); }

        protected virtual void OnMouseDown(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
        }

        protected virtual void OnMouseMove(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
        }

        protected virtual void OnMouseUp(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
        }

        protected virtual void Cancel(EventDispatcher dispatcher, ViewEventArgs args)
        {
        }

        protected virtual Presentation GetPresentation(EventDispatcher dispatcher, ViewEventArgs args)
        {
            return null;
        }
    }

    public class EventDispatcher
    {
        private readonly List<KeyValuePair<Renderable, Controller>> m_Controllers = new List<KeyValuePair<Renderable, Controller>>();
        private Controller m_Captured;

        public void Add(Renderable renderable, Controller controller)
        {
            m_Controllers.Add(new KeyValuePair<Renderable, Controller>(renderable, controller));
        }

        public void Clear()
        {
            m_Controllers.Clear();
            m_Captured = null;
        }

        public bool IsCapturedBy(Controller controller)
        {
            return m_Captured == controller;
        }

        public void Capture(Controller controller)
        {
            m_Captured = controller;
        }

        public void Release(Controller controller)
        {
            if (m_Captured == controller)
                m_Captured = null;
        }

        /// <summary>The renderables under the point, topmost first.</summary>
        public HitInfoCollection HitTest(Point2D screenPoint)
        {
            var hits = new HitInfoCollection();
            for (int i = m_Controllers.Count - 1; i >= 0; i--)
            {
                var hit = m_Controllers[i].Key.HitTest(screenPoint);
                if (hit != null)
                    hits.Add(hit);
            }
            return hits;
        }

        private Controller Target(HitInfoCollection hits)
        {
            if (m_Captured != null)
                return m_Captured;
            var first = hits.FirstOrDefault();
            return first == null ? null : m_Controllers.LastOrDefault(c => c.Key == first.Renderable).Value;
        }

        public Presentation MouseDown(MouseViewEventArgs args)
        {
            var target = Target(args.Hits);
            target?.MouseDown(this, args);
            return target?.Present(this, args);
        }

        public Presentation MouseMove(MouseViewEventArgs args)
        {
            var target = Target(args.Hits);
            target?.MouseMove(this, args);
            return target?.Present(this, args);
        }

        public void MouseUp(MouseViewEventArgs args)
        {
            m_Captured?.MouseUp(this, args);
        }

        public void Cancel(ViewEventArgs args)
        {
            m_Captured?.DoCancel(this, args);
        }
    }
}

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controllers
{
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Model;
    using Mivotor.Common.Plotting.Controllers;

    public static class ChromatogramViewCursors
    {
        public static Cursor BaselineLevelCursor { get { return Cursors.SizeNS; } }
        public static Cursor BaselineEdgeLeftCursor { get { return Cursors.SizeNWSE; } }
        public static Cursor BaselineEdgeRightCursor { get { return Cursors.SizeNESW; } }
    }

    /// <summary>Drags a renderable of a chromatogram plot: where the mouse went down (on the screen and in the renderable's data) and whether it has moved since.</summary>
    public abstract class BaseMouseController : Controller
    {
        protected Point2D m_MouseScreenPoint;
        protected Point2D m_MouseClientPoint;

        protected BaseMouseController(Renderable controlledRenderable, IPlot plot)
        {
            ControlledRenderable = controlledRenderable;
            Plot = plot;
        }

        public Renderable ControlledRenderable { get; private set; }
        public IPlot Plot { get; private set; }
        public bool HasMoved { get; private set; }
        public abstract Renderable Curve { get; }
        public abstract IChromatogram Chromatogram { get; }

        public string SignalUnit
        {
            get { return Chromatogram?.SignalReader?.SignalAxis?.Unit ?? ""; }
        }

        protected Point2D GetParentClientPoint(Point2D screenPoint)
        {
            return ControlledRenderable.TransformToScreen.ApplyInverse(screenPoint);
        }

        /// <summary>The data rectangle the plot shows.</summary>
        protected Rectangle2D ViewedViewport()
        {
            return TransformableUtilities.GetVisibleLocalRectangle(ControlledRenderable);
        }

        protected string PositionDescription(Point2D screenPoint)
        {
            var p = GetParentClientPoint(screenPoint);
            return string.Format(CultureInfo.CurrentCulture, "{0:0.000} min, {1:0.000} {2}  ", p.X, p.Y, SignalUnit);
        }

        protected virtual void ActivateController(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
            m_MouseScreenPoint = args.ScreenPoint;
            m_MouseClientPoint = GetParentClientPoint(args.ScreenPoint);
            HasMoved = false;
            dispatcher.Capture(this);
        }

        protected virtual void DeactivateController(EventDispatcher dispatcher, ViewEventArgs args)
        {
            HasMoved = false;
            dispatcher.Release(this);
        }

        protected override void OnMouseDown(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
            ActivateController(dispatcher, args);
        }

        protected override void OnMouseMove(EventDispatcher dispatcher, MouseViewEventArgs args)
        {
            if (args.ScreenPoint.GetDistance(m_MouseScreenPoint) > 0)
                HasMoved = true;
        }
    }
}
