// Stand-in for HelixToolkit.Wpf, a 3D rendering toolkit that no registry here serves. It holds only
// the members that the plug-in's windows use: the visuals keep their values and nothing is drawn.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

namespace HelixToolkit.Wpf
{
    [ContentProperty("Children")]
    public class HelixViewport3D : Control
    {
        public Viewport3D Viewport { get; } = new Viewport3D();
        public Visual3DCollection Children => Viewport.Children;

        public ProjectionCamera Camera
        {
            get => Viewport.Camera as ProjectionCamera;
            set => Viewport.Camera = value;
        }

        public bool ShowCoordinateSystem { get; set; }
        public bool CalculateCursorPosition { get; set; }
        /// <summary>
        /// In this stub the value is only stored and never updated from the mouse, unlike
        /// HelixToolkit when CalculateCursorPosition is set.
        /// </summary>
        public Point3D? CurrentPosition { get; set; }

        /// <summary>
        /// Both ZoomExtents overloads do nothing here. HelixToolkit moves the camera to fit the
        /// given bounds or the whole scene.
        /// </summary>
        public void ZoomExtents(Rect3D bounds, double animationTime = 0)
        {
        }

        public void ZoomExtents(double animationTime = 0)
        {
        }
    }

    public class DefaultLights : ModelVisual3D
    {
    }

    public class LinesVisual3D : ModelVisual3D
    {
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public Point3DCollection Points { get; set; } = new Point3DCollection();
    }

    public class SphereVisual3D : ModelVisual3D
    {
        public Point3D Center { get; set; }
        public double Radius { get; set; }
        public Brush Fill { get; set; }
    }

    public class ArrowVisual3D : ModelVisual3D
    {
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; }
        public double Diameter { get; set; }
        public Brush Fill { get; set; }
    }

    public class BillboardTextVisual3D : ModelVisual3D
    {
        public string Text { get; set; }
        public Point3D Position { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public FontWeight FontWeight { get; set; }
        public double FontSize { get; set; }
    }

    public static class Viewport3DHelper
    {
        /// <summary>Nothing is rendered, so no ray is found under the point.</summary>
        public static bool Point2DtoPoint3D(Viewport3D viewport, Point pointIn, out Point3D pointNear, out Point3D pointFar)
        {
            pointNear = pointFar = new Point3D();
            return false;
        }
    }

    public static class Point3DExtensions
    {
        public static double DistanceTo(this Point3D p1, Point3D p2) => (p2 - p1).Length;
    }
}
