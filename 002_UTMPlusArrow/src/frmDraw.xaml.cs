using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Geometry;
using HelixToolkit.Wpf;
namespace UTMPlusArrow
{
    public partial class frmDraw : Window
    {
        private Point3D selectedCenterPoint;

        public class LineArrows
        {
            public Point3D LineCen { get; set; }
            public List<Visual3D> Arrows { get; set; }
        }
       
        private Point3D selectedLineStartPoint;
        private Point3D selectedLineEndPoint;
        private List<LineArrows> lineArrowsList = new List<LineArrows>();
        private double _area;
        private double _perimeter;
        /// <summary>
        /// This list is static, so it outlives the window and is shared by every frmDraw. Entries
        /// are keyed by a side's center point in normalized coordinates, so a saved mark only
        /// reattaches when a later drawing normalizes to exactly the same midpoint.
        /// </summary>
        public static List<LineData> lineDataList = new List<LineData>();
        private List<Point3D> normalizedPolylinePoints;
        public static Vector3D normalizationOffset; // Store normalization offsets as a Vector3D
        private List<BillboardTextVisual3D> vertexLabels = new List<BillboardTextVisual3D>();
        private List<BillboardTextVisual3D> lengthLabels = new List<BillboardTextVisual3D>();
        private bool lengthsVisible = false;
        private bool vertexLabelsVisible = false;

        public frmDraw(List<Point3d> polylinePoints, double area, double perimeter)
        {
            InitializeComponent();

            _area = area;
            _perimeter = perimeter;

            // Update the info bar
            AreaPerimeterTextBox.Text = $"Area: {_area:F2} m2, Perimeter: {_perimeter:F2} m";

            // Normalize polyline to XY plane, set Z = 0, and store offsets
            List<Point3D> transformedPoints = ConvertToMedia3D_2D(polylinePoints);
            // A polyline with no vertices gives a zero offset, so DrawPolylineOnForm can report it.
            double minX = transformedPoints.DefaultIfEmpty().Min(p => p.X);
            double minY = transformedPoints.DefaultIfEmpty().Min(p => p.Y);
            double minZ = transformedPoints.DefaultIfEmpty().Min(p => p.Z);

            // Store normalization offsets as a Vector3D
            normalizationOffset = new Vector3D(minX, minY, minZ);
            // The offset stored above and the shift here use the same minimums. Points (500,300)
            // and (510,300) give an offset of (500,300,0) and become (0,0) and (10,0). Z is always
            // 0 here because ConvertToMedia3D_2D drops it.
            List<Point3D> normalizedPoints = NormalizePoints(transformedPoints);
            normalizedPolylinePoints = normalizedPoints;

            // Draw polyline in correct view direction without modification
            DrawPolylineOnForm(normalizedPoints);

            helixViewport.PreviewMouseDown += HelixViewport_PreviewMouseDown;
            helixViewport.MouseMove += HelixViewport_MouseMove;
        }
        private void DrawPolylineOnForm(List<Point3D> polylinePoints)
        {
            if (polylinePoints == null || polylinePoints.Count == 0)
            {
                MessageBox.Show("No polyline was selected or the polyline has no vertices.");
                return;
            }

            var linesVisual3D = new LinesVisual3D
            {
                Color = Colors.Blue,
                Thickness = Properties.Settings.Default.LineThickness
            };
            // The outline is the first LinesVisual3D in the viewport, ahead of any saved wall-line
            // mark redrawn below, so ShowLineLengths finds it.
            helixViewport.Children.Add(linesVisual3D);

            var bounds = GetBounds(polylinePoints);

            // Consecutive vertices become one segment each. A closed polyline whose last point
            // repeats the first gets its closing side this way. Spheres go only on start points,
            // so the repeated last vertex gets no second sphere.
            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                var startPoint = new Point3D(polylinePoints[i].X, polylinePoints[i].Y, 0);
                var endPoint = new Point3D(polylinePoints[i + 1].X, polylinePoints[i + 1].Y, 0);

                Point3D centerPoint = CalculateCenterPoint(startPoint, endPoint);
                // Exact Point3D equality, with no tolerance, finds the saved option for this side.
                // A matching entry redraws its mark.
                var lineData = lineDataList.FirstOrDefault(ld => ld.CenterPoint == centerPoint);
                if (lineData != null)
                {
                    DrawArrowAtCenter(startPoint, endPoint, lineData.SelectedOption);
                }

                // Points are added strictly in start/end pairs. FindClosestSegment and
                // ShowLineLengths step through the collection by 2 and depend on this layout.
                linesVisual3D.Points.Add(startPoint);
                linesVisual3D.Points.Add(endPoint);

                var sphere = new SphereVisual3D
                {
                    Center = startPoint,
                    Radius = Properties.Settings.Default.CircleRadius,
                    Fill = Brushes.Red
                };

                helixViewport.Children.Add(sphere);
            }

            // Set camera properties
            helixViewport.Camera = new PerspectiveCamera
            {
                Position = new Point3D(0, -200, 100),
                LookDirection = new Vector3D(-150, 200, -100),
                UpDirection = new Vector3D(0, 0, 1),
                FieldOfView = 45
            };
            // Fits the camera to the outline's bounds with no animation. The near and far planes
            // are set afterwards, so they are the values left on the camera.
            helixViewport.ZoomExtents(bounds, 0);
            helixViewport.Camera.NearPlaneDistance = 0.1;
            helixViewport.Camera.FarPlaneDistance = 10000;
        }
        private void DrawArrowAtCenter(Point3D startPoint, Point3D endPoint, int tag)
        {
            Point3D centerPoint = CalculateCenterPoint(startPoint, endPoint);

            // Any marks already drawn for this side are removed first. Choosing a new option
            // therefore replaces the old symbol instead of stacking on it.
            var existingArrows = lineArrowsList.FirstOrDefault(l => l.LineCen == centerPoint);
            if (existingArrows != null)
            {
                foreach (var arrow in existingArrows.Arrows)
                {
                    helixViewport.Children.Remove(arrow);
                }
                lineArrowsList.Remove(existingArrows);
            }

            Vector3D direction = endPoint - startPoint;
            direction.Normalize();

            // For a side running along (1,0,0), perpendicularLeft is (0,-1,0) and
            // perpendicularRight is (0,1,0). Both keep the side's Z, which is 0 for the drawn
            // outline.
            Vector3D perpendicularLeft = new Vector3D(direction.Y, -direction.X, direction.Z);  // Left perpendicular
            Vector3D perpendicularRight = new Vector3D(-direction.Y, direction.X, direction.Z); // Right perpendicular

            // Define arrow properties based on the configured arrow size
            double arrowLength = Properties.Settings.Default.ArrowSize;
            // With ArrowSize 10, the arrow shaft diameter is 1.5 and the wall stroke thickness is
            // 11.4.
            double arrowDiameter = arrowLength * 0.15;
            double wallLineThickness = arrowLength * 1.14;

            var newArrowVisual3Ds = new List<Visual3D>();

            // Create arrows based on the tag value
            if (tag == 3)
            {
                // Draw arrow on the right side
                var arrow = CreateArrow(centerPoint, perpendicularRight, Brushes.Green, arrowLength, arrowDiameter);
                helixViewport.Children.Add(arrow);
                newArrowVisual3Ds.Add(arrow);
            }
            else if (tag == 4)
            {
                // Draw arrow on the left side
                var arrow = CreateArrow(centerPoint, perpendicularLeft, Brushes.Green, arrowLength, arrowDiameter);
                helixViewport.Children.Add(arrow);
                newArrowVisual3Ds.Add(arrow);
            }
            else if (tag == 1)
            {
                // Arrows on both sides
                var arrowRight = CreateArrow(centerPoint, perpendicularRight, Brushes.Green, arrowLength, arrowDiameter);
                var arrowLeft = CreateArrow(centerPoint, perpendicularLeft, Brushes.Green, arrowLength, arrowDiameter);

                helixViewport.Children.Add(arrowRight);
                helixViewport.Children.Add(arrowLeft);
                newArrowVisual3Ds.Add(arrowRight);
                newArrowVisual3Ds.Add(arrowLeft);
            }
            else if (tag == 2)
            {
                // Two arrows on opposite sides of the line's center
                double offsetDistance = arrowLength * 0.3; // Distance along the line to shift arrows

                // Shift each arrow along the direction of the line
                Point3D offsetPoint = centerPoint + direction * offsetDistance;  // Move north/east
                Point3D oppositeOffsetPoint = centerPoint - direction * offsetDistance; // Move south/west

                // Create arrows at the shifted locations
                var arrowRight = CreateArrow(offsetPoint, perpendicularRight, Brushes.Green, arrowLength, arrowDiameter);
                var arrowLeft = CreateArrow(oppositeOffsetPoint, perpendicularLeft, Brushes.Green, arrowLength, arrowDiameter);

                helixViewport.Children.Add(arrowRight);
                helixViewport.Children.Add(arrowLeft);
                newArrowVisual3Ds.Add(arrowRight);
                newArrowVisual3Ds.Add(arrowLeft);
            }
            else if (tag == 5)
            {
                // Symmetrical parallel lines across the line's center
                double lineLength = arrowLength * 1.0;   // Total length of parallel lines
                double lineSpacing = arrowLength * 0.4;  // Distance between the lines

                // Create a vector for the spacing (perpendicular to the line)
                Vector3D spacingOffset = new Vector3D(-direction.Y, direction.X, 0);
                spacingOffset.Normalize();

                // Calculate shifted center points for both lines
                Point3D shiftedCenterPoint1 = centerPoint + direction * (lineSpacing / 2);
                Point3D shiftedCenterPoint2 = centerPoint - direction * (lineSpacing / 2);

                // Calculate the start and end points for both parallel lines
                Point3D line1Start = shiftedCenterPoint1 - spacingOffset * (lineLength / 2);
                Point3D line1End = shiftedCenterPoint1 + spacingOffset * (lineLength / 2);

                Point3D line2Start = shiftedCenterPoint2 - spacingOffset * (lineLength / 2);
                Point3D line2End = shiftedCenterPoint2 + spacingOffset * (lineLength / 2);

                // Create the first parallel line
                var line1 = new LinesVisual3D
                {
                    Thickness = wallLineThickness,
                    Color = Colors.Green
                };
                line1.Points.Add(line1Start);
                line1.Points.Add(line1End);

                // Create the second parallel line
                var line2 = new LinesVisual3D
                {
                    Thickness = wallLineThickness,
                    Color = Colors.Green
                };
                line2.Points.Add(line2Start);
                line2.Points.Add(line2End);

                // Add both new lines to the viewport
                helixViewport.Children.Add(line1);
                helixViewport.Children.Add(line2);
                newArrowVisual3Ds.Add(line1);
                newArrowVisual3Ds.Add(line2);
            }

            // Store the updated state
            lineArrowsList.Add(new LineArrows { LineCen = centerPoint, Arrows = newArrowVisual3Ds });
        }

        private ArrowVisual3D CreateArrow(Point3D centerPoint, Vector3D direction, Brush color, double length, double diameter)
        {
            return new ArrowVisual3D
            {
                Point1 = centerPoint,
                Point2 = centerPoint + direction * length,
                Diameter = diameter,
                Fill = color
            };
        }
        private void HelixViewport_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var mousePosition = e.GetPosition(helixViewport);
            var hitTestResult = VisualTreeHelper.HitTest(helixViewport, mousePosition);

            // Only mesh hits on the outline's LinesVisual3D select a side. Clicks on spheres,
            // arrows, wall-line marks or empty space are ignored. The red highlight is also a
            // LinesVisual3D, so clicking it resolves to its own single segment.
            if (hitTestResult is RayMeshGeometry3DHitTestResult meshHitResult)
            {
                if (meshHitResult.VisualHit is LinesVisual3D linesVisual3D
                    && !lineArrowsList.Any(l => l.Arrows.Contains(linesVisual3D)))
                {
                    var closestSegment = FindClosestSegment(linesVisual3D, meshHitResult.PointHit);
                    if (closestSegment != null)
                    {
                        Point3D clickedCenterPoint = CalculateCenterPoint(closestSegment.Item1, closestSegment.Item2);
                        // Store the clicked line segment points
                        selectedLineStartPoint = closestSegment.Item1;
                        selectedLineEndPoint = closestSegment.Item2;
                        HighlightSegment(linesVisual3D, closestSegment.Item1, closestSegment.Item2);
                        WallTypeToolbar.Visibility = Visibility.Visible;
                        selectedCenterPoint = clickedCenterPoint;
                        // Checking a radio button here raises RadioButton_Checked, which saves the
                        // same option again and redraws its mark. The stored option stays
                        // unchanged.
                        SetSelectedOption(clickedCenterPoint, closestSegment.Item1, closestSegment.Item2);

                        // Calculate the length
                        double length = closestSegment.Item1.DistanceTo(closestSegment.Item2);
                        LengthTextBox.Text = $"Length: {length:F2} m";
                    }
                }
            }
        }

        private void HelixViewport_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(helixViewport);

            Point3D point1;
            Point3D point2;

            Viewport3DHelper.Point2DtoPoint3D(helixViewport.Viewport, mousePos, out point1, out point2);
        }


        /// <summary>
        /// Unchecking every option before the click lands lets a click on the already-checked
        /// option raise Checked again, so that option is re-saved and redrawn.
        /// </summary>
        private void RadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unselect all radio buttons first
            radioButton1.IsChecked = false;
            radioButton2.IsChecked = false;
            radioButton3.IsChecked = false;
            radioButton4.IsChecked = false;
            radioButton5.IsChecked = false;
        }


        private void SetSelectedOption(Point3D centerPoint, Point3D startPoint, Point3D endPoint)
        {
            ClearRadioButtons();

            var lineData = lineDataList.FirstOrDefault(ld => ld.CenterPoint == centerPoint);
            if (lineData != null)
            {
                switch (lineData.SelectedOption)
                {
                    case 1:
                        radioButton1.IsChecked = true;
                        break;
                    case 2:
                        radioButton2.IsChecked = true;
                        break;
                    case 3:
                        radioButton3.IsChecked = true;
                        break;
                    case 4:
                        radioButton4.IsChecked = true;
                        break;
                    case 5:
                        radioButton5.IsChecked = true;
                        break;
                }
            }
        }

        private void ClearRadioButtons()
        {
            radioButton1.IsChecked = false;
            radioButton2.IsChecked = false;
            radioButton3.IsChecked = false;
            radioButton4.IsChecked = false;
            radioButton5.IsChecked = false;
        }
        private bool ArePointsEqual(Point3D p1, Point3D p2)
        {
            // Each axis must agree within 1e-6.
            return Math.Abs(p1.X - p2.X) < 1e-6 &&
                   Math.Abs(p1.Y - p2.Y) < 1e-6 &&
                   Math.Abs(p1.Z - p2.Z) < 1e-6;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Determine which radio button was checked and set the tag accordingly
            int tag;

            var radioButton = sender as System.Windows.Controls.RadioButton;
            // If the Tag does not parse, tag stays 0. The side is then saved with 0 and its marks
            // are cleared without a replacement.
            int.TryParse(radioButton.Tag.ToString(), out tag);

            // Save the tag value to lineDataList using the stored center point
            SaveLineData(selectedCenterPoint, tag);

            // Draw the arrow with the tag value
            DrawArrowAtCenter(selectedLineStartPoint, selectedLineEndPoint, tag);
        }

        private void SaveLineData(Point3D centerPoint, int selectedOption)
        {
            // Find the existing data if it exists
            var existingData = lineDataList.FirstOrDefault(ld => ld.CenterPoint == centerPoint);

            if (existingData != null)
            {
                // Update existing data
                existingData.SelectedOption = selectedOption;
            }
            else
            {
                // Add new line data
                var lineData = new LineData
                {
                    CenterPoint = centerPoint,
                    SelectedOption = selectedOption
                };
                lineDataList.Add(lineData);
            }
        }

        private Tuple<Point3D, Point3D> FindClosestSegment(LinesVisual3D linesVisual, Point3D hitPoint)
        {
            double minDistance = double.MaxValue;
            Point3D startPoint = new Point3D();
            Point3D endPoint = new Point3D();

            // Steps through start/end pairs, one segment per pair. On equal distances the earlier
            // segment is kept, because the comparison is strict.
            for (int i = 0; i < linesVisual.Points.Count - 1; i += 2)
            {
                var p1 = linesVisual.Points[i];
                var p2 = linesVisual.Points[i + 1];
                var distance = DistancePointToLineSegment(hitPoint, p1, p2);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    startPoint = p1;
                    endPoint = p2;
                }
            }

            return new Tuple<Point3D, Point3D>(startPoint, endPoint);
        }

        private double DistancePointToLineSegment(Point3D p, Point3D v, Point3D w)
        {
            double l2 = (v - w).LengthSquared;

            // A zero-length segment is measured as a point, which avoids dividing by zero.
            if (l2 == 0)
                return (p - v).Length;

            // t is the projection parameter along v→w, clamped to the segment. For p=(5,3),
            // v=(0,0), w=(10,0), t=0.5 and the distance is 3. For p=(12,0), t clamps to 1 and the
            // distance is 2.
            double t = Vector3D.DotProduct(p - v, w - v) / l2;
            t = Math.Max(0, Math.Min(1, t));
            Point3D projection = v + t * (w - v);
            return (p - projection).Length;
        }

        private void HighlightSegment(LinesVisual3D linesVisual, Point3D startPoint, Point3D endPoint)
        {
            ClearHighlight();

            var highlightedLine = new LinesVisual3D
            {
                Color = Colors.Red,
                Thickness = 4 // Making it thicker to highlight
            };

            highlightedLine.Points.Add(startPoint);
            highlightedLine.Points.Add(endPoint);

            helixViewport.Children.Add(highlightedLine);
        }

        internal static Point3D CalculateCenterPoint(Point3D startPoint, Point3D endPoint)
        {
            double centerX = (startPoint.X + endPoint.X) / 2;
            double centerY = (startPoint.Y + endPoint.Y) / 2;
            double centerZ = (startPoint.Z + endPoint.Z) / 2; // Assuming Z value is part of the points
            return new Point3D(centerX, centerY, centerZ);
        }

        private void ClearHighlight()
        {
            // Any red LinesVisual3D counts as a highlight, so only the highlight may use
            // Colors.Red among line visuals.
            var highlights = helixViewport.Children.OfType<LinesVisual3D>()
                                                   .Where(v => v.Color == Colors.Red)
                                                   .ToList();
            foreach (var highlight in highlights)
            {
                helixViewport.Children.Remove(highlight);
            }
        }

        private void ShowCenterPoint(Point3D center)
        {
            string message = $"Center Point:\nX: {center.X}\nY: {center.Y}\nZ: {center.Z}";
            MessageBox.Show(message, "Line Segment Center Point");
        }

        private void HighlightSelectedLine(LinesVisual3D selectedLine)
        {
            // Change the color of the selected line to red
            selectedLine.Color = Colors.Red;
        }
        private void ZoomToPolyline(Point3DCollection points)
        {
            if (points.Count == 0) return;

            double minX = double.MaxValue, minY = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue;

            foreach (var point in points)
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);
                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }

            var center = new Point3D((minX + maxX) / 2, (minY + maxY) / 2, 0);

            // Only acts when the camera is orthographic. The view width is 2.5 times the larger
            // extent: a 40 by 20 outline gives 100.
            if (helixViewport.Camera is OrthographicCamera orthographicCamera)
            {
                orthographicCamera.Position = new Point3D(center.X, center.Y, 100);
                orthographicCamera.LookDirection = new Vector3D(0, 0, -1);
                orthographicCamera.UpDirection = new Vector3D(0, 1, 0);
                orthographicCamera.Width = Math.Max(maxX - minX, maxY - minY) * 2.5;
                helixViewport.ZoomExtents(0);
            }
        }
        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingsWindow = new SettingsWindow();
            settingsWindow.Owner = this;
            settingsWindow.ShowDialog();
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Get the updated values from the settings
            double lineThickness = Properties.Settings.Default.LineThickness;
            double circleRadius = Properties.Settings.Default.CircleRadius;
            double arrowSize = Properties.Settings.Default.ArrowSize;

            // Update existing lines, circles, arrows, and wall lines with the new settings
            UpdatePolylineAppearance(lineThickness, circleRadius, arrowSize);
        }

        private void UpdatePolylineAppearance(double lineThickness, double circleRadius, double arrowSize)
        {
            // Update all existing lines with the new thickness, except the red highlight
            foreach (var line in helixViewport.Children.OfType<LinesVisual3D>().Where(l => l.Color != Colors.Red))
            {
                line.Thickness = lineThickness;
            }

            // Update all existing circles with the new radius
            foreach (var circle in helixViewport.Children.OfType<SphereVisual3D>())
            {
                circle.Radius = circleRadius;
            }

            // Update all existing arrows with the new size
            foreach (var arrow in helixViewport.Children.OfType<ArrowVisual3D>())
            {
                // Ensure arrow is aimed correctly
                Vector3D direction = arrow.Point2 - arrow.Point1;
                direction.Normalize();
                arrow.Point2 = arrow.Point1 + direction * arrowSize;
                arrow.Diameter = arrowSize * 0.15;
            }

            // Refresh wall lines only, keeping arrows unchanged
            RefreshWallLinesOnly(arrowSize);
        }
        private List<Point3D> ConvertToMedia3D_2D(List<Point3d> acadPoints)
        {
            // Convert AutoCAD points to Media3D points with Z = 0
            return acadPoints.Select(p => new Point3D(p.X, p.Y, 0)).ToList();
        }
        private List<Point3D> NormalizePoints(List<Point3D> points)
        {
            if (points == null || points.Count == 0) return points;

            // Find min X and Y to shift to 0,0
            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            double minZ = points.Min(p => p.Z);

            // Shift all points to start at 0,0
            return points.Select(p => new Point3D(p.X - minX, p.Y - minY, p.Z - minZ)).ToList();
        }

        private void RefreshWallLinesOnly(double arrowSize)
        {
            double wallLineThickness = arrowSize * 1.14; // Scale wall line thickness
            double arrowLength = arrowSize;
            double spacing = arrowSize * 0.4;           // Spacing between parallel lines

            foreach (var lineArrow in lineArrowsList)
            {
                // Check if the wall line structure is as expected (two parallel lines)
                if (lineArrow.Arrows.Count == 2 &&
                    lineArrow.Arrows[0] is LinesVisual3D line1 &&
                    lineArrow.Arrows[1] is LinesVisual3D line2 &&
                    line1.Points.Count == 2 &&
                    line2.Points.Count == 2)
                {
                    // Get endpoints of both parallel lines
                    Point3D startPoint1 = line1.Points[0];
                    Point3D endPoint1 = line1.Points[1];
                    Point3D startPoint2 = line2.Points[0];
                    Point3D endPoint2 = line2.Points[1];

                    // Calculate the midpoints for each line
                    Point3D midPoint1 = new Point3D(
                        (startPoint1.X + endPoint1.X) / 2,
                        (startPoint1.Y + endPoint1.Y) / 2,
                        (startPoint1.Z + endPoint1.Z) / 2
                    );
                    Point3D midPoint2 = new Point3D(
                        (startPoint2.X + endPoint2.X) / 2,
                        (startPoint2.Y + endPoint2.Y) / 2,
                        (startPoint2.Z + endPoint2.Z) / 2
                    );

                    // Calculate the center point between both lines
                    Point3D centerPoint = new Point3D(
                        (midPoint1.X + midPoint2.X) / 2,
                        (midPoint1.Y + midPoint2.Y) / 2,
                        (midPoint1.Z + midPoint2.Z) / 2
                    );

                    // Calculate direction and perpendicular vector for the lines
                    Vector3D direction = midPoint1 - midPoint2;
                    direction.Normalize();
                    Vector3D perpendicular = new Vector3D(-direction.Y, direction.X, 0);
                    perpendicular.Normalize();

                    // Calculate the new endpoints for each line
                    Point3D newStart1 = centerPoint + direction * (spacing / 2);
                    Point3D newEnd1 = newStart1 - perpendicular * (arrowLength / 2);
                    newStart1 = newStart1 + perpendicular * (arrowLength / 2);

                    Point3D newStart2 = centerPoint - direction * (spacing / 2);
                    Point3D newEnd2 = newStart2 - perpendicular * (arrowLength / 2);
                    newStart2 = newStart2 + perpendicular * (arrowLength / 2);

                    // Update both lines with the recalculated points
                    line1.Points.Clear();
                    line1.Points.Add(newEnd1);
                    line1.Points.Add(newStart1);
                    line1.Thickness = wallLineThickness;

                    line2.Points.Clear();
                    line2.Points.Add(newEnd2);
                    line2.Points.Add(newStart2);
                    line2.Thickness = wallLineThickness;
                }
            }
        }

        // Utility method to get the bounding box of a set of points
        private Rect3D GetBounds(IEnumerable<Point3D> points)
        {
            if (points == null || !points.Any())
                return new Rect3D();

            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            double minZ = points.Min(p => p.Z);
            double maxX = points.Max(p => p.X);
            double maxY = points.Max(p => p.Y);
            double maxZ = points.Max(p => p.Z);

            return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
        }
        private void BtnToggleWallTypeMenu_Click(object sender, RoutedEventArgs e)
        {
            if (WallTypeToolbar.Visibility == Visibility.Visible)
                HideWallTypeMenu();
            else
                ShowWallTypeMenu();
        }

        private void ShowWallTypeMenu()
        {
            WallTypeToolbar.Visibility = Visibility.Visible;
            DoubleAnimation fadeIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = (Duration)FindResource("AnimationDuration")
            };
            WallTypeToolbar.BeginAnimation(UIElement.OpacityProperty, fadeIn);
        }

        private void HideWallTypeMenu()
        {
            DoubleAnimation fadeOut = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = (Duration)FindResource("AnimationDuration"),
                FillBehavior = FillBehavior.Stop
            };
            // The toolbar collapses only once the fade-out completes, so it stays visible
            // while fading. The opacity then returns to 1, so a side click that shows the
            // toolbar again without ShowWallTypeMenu leaves it opaque.
            fadeOut.Completed += (s, e) => WallTypeToolbar.Visibility = Visibility.Collapsed;
            WallTypeToolbar.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }
        private void BtnToggleLengths_Click(object sender, RoutedEventArgs e)
        {
            if (lengthsVisible)
            {
                HideLineLengths();
                btnToggleLengths.Background = Brushes.LightGray;
            }
            else
            {
                ShowLineLengths();
                btnToggleLengths.Background = Brushes.LightBlue;
            }

            // The flag flips after the labels are shown or hidden, unlike the vertex toggle, which
            // flips first.
            lengthsVisible = !lengthsVisible;
        }

        private void ShowLineLengths()
        {
            // Get the main LinesVisual3D object
            var mainLines = helixViewport.Children.OfType<LinesVisual3D>().FirstOrDefault();

            if (mainLines == null || mainLines.Points.Count < 2)
                return;

            // Loop through line segments, stepping by 2 points (each segment has start and end points)
            for (int i = 0; i < mainLines.Points.Count - 1; i += 2)
            {
                Point3D startPoint = mainLines.Points[i];
                Point3D endPoint = mainLines.Points[i + 1];

                // Calculate the length of the segment
                double length = (endPoint - startPoint).Length;

                // Format the length as a readable text label
                string labelText = $"{length:F2}";

                // Calculate the midpoint of the line segment
                Vector3D direction = endPoint - startPoint;
                direction.Normalize();
                Vector3D offsetDirection = new Vector3D(-direction.Y, direction.X, 0); // Perpendicular offset
                offsetDirection.Normalize();
                // The label sits 3 drawing units to one side of the midpoint, whatever the display
                // settings are.
                double offsetDistance = 3;

                Point3D midPoint = new Point3D(
                    (startPoint.X + endPoint.X) / 2,
                    (startPoint.Y + endPoint.Y) / 2,
                    (startPoint.Z + endPoint.Z) / 2
                );

                Point3D labelPosition = midPoint + offsetDirection * offsetDistance;

                // Create the label (BillboardTextVisual3D for text that faces the camera)
                var lengthLabel = new BillboardTextVisual3D
                {
                    Text = labelText,
                    Position = labelPosition,
                    Foreground = Brushes.DarkGreen,
                    Background = Brushes.White,
                    FontWeight = FontWeights.Bold,
                    FontSize = 12
                };

                // Add label to viewport and track it for removal
                helixViewport.Children.Add(lengthLabel);
                lengthLabels.Add(lengthLabel);
            }
        }

        private void HideLineLengths()
        {
            // Remove all tracked length labels from the viewport
            foreach (var label in lengthLabels)
            {
                helixViewport.Children.Remove(label);
            }
            lengthLabels.Clear();
        }
        private void BtnToggleVertexNumbers_Click(object sender, RoutedEventArgs e)
        {
            // The flag flips before acting, so true means the labels are being shown.
            vertexLabelsVisible = !vertexLabelsVisible;
            if (vertexLabelsVisible)
            {
                this.btnToggleVertexNumbers.Background = Brushes.LightBlue;
                ShowVertexNumbers();
            }
            else
            {
                this.btnToggleVertexNumbers.Background = Brushes.LightGray;
                foreach (var label in vertexLabels) helixViewport.Children.Remove(label);
                vertexLabels.Clear();
            }
        }

        private void ShowVertexNumbers()
        {
            // Assumes a closed polyline whose last point repeats the first. That last point is
            // skipped, and the first vertex wraps to Count-2 for its previous neighbour, so at
            // least two points are needed.
            for (int i = 0; i < normalizedPolylinePoints.Count - 1; i++) // Skip the last point to avoid duplication
            {
                // Vertex position from normalized data
                Point3D vertexPosition = new Point3D(
                    normalizedPolylinePoints[i].X,
                    normalizedPolylinePoints[i].Y,
                    0 // Ensure Z = 0 for consistent placement
                );

                // Calculate the tangent direction using the previous and next points
                Point3D previousPoint = (i == 0)
                    ? normalizedPolylinePoints[normalizedPolylinePoints.Count - 2] // Wrap around for the first point
                    : normalizedPolylinePoints[i - 1];
                Point3D nextPoint = normalizedPolylinePoints[(i + 1) % normalizedPolylinePoints.Count];

                // The label is pushed perpendicular to the chord from the previous vertex to the
                // next one. With CircleRadius 0.5 it sits 2.25 away from the vertex.
                Vector3D tangentDirection = nextPoint - previousPoint;
                tangentDirection.Normalize();

                // Perpendicular direction for label offset
                Vector3D perpendicularDirection = new Vector3D(-tangentDirection.Y, tangentDirection.X, 0);
                perpendicularDirection.Normalize();

                // Fixed offset distance for label placement
                double labelOffsetDistance = Properties.Settings.Default.CircleRadius * 4.5;

                // Apply offset in the perpendicular direction
                Point3D labelPosition = vertexPosition + perpendicularDirection * labelOffsetDistance;

                // Create the label
                var vertexLabel = new BillboardTextVisual3D
                {
                    Text = $"{i + 1}",
                    Position = labelPosition,
                    Foreground = Brushes.Black,
                    Background = Brushes.White,
                    FontWeight = FontWeights.Bold,
                    FontSize = 14
                };

                // Track and add the label to the viewport
                vertexLabels.Add(vertexLabel);
                helixViewport.Children.Add(vertexLabel);
            }
        }

    }
}
