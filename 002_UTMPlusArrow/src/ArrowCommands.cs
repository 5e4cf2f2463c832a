using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace UTMPlusArrow
{
    public class ArrowCommands
    {
        /// <summary>The longer side of the exported picture, in pixels.</summary>
        const int PictureSize = 1000;

        /// <summary>
        /// Opens the vertex data window for a picked polyline, its center being the center of its
        /// extents, and the UTM zone typed by the user.
        /// </summary>
        [CommandMethod("VERTEXDATA")]
        public void VertexData()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            PromptEntityResult picked = PickPolyline(doc.Editor);
            if (picked.Status != PromptStatus.OK) return;
            PromptIntegerResult zone = doc.Editor.GetInteger(new PromptIntegerOptions("\nUTM zone: "));
            if (zone.Status != PromptStatus.OK) return;

            frmVertexData window;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var polyline = (Polyline)tr.GetObject(picked.ObjectId, OpenMode.ForRead);
                Point3d min = polyline.GeometricExtents.MinPoint;
                Point3d max = polyline.GeometricExtents.MaxPoint;
                var center = new Point3d((min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2);
                window = new frmVertexData(GetPoints(polyline), polyline.Area, polyline.Length, center,
                    zone.Value, min, max, picked.ObjectId, polyline.ConstantWidth);
                tr.Commit();
            }
            AcApplication.ShowModelessWindow(window);
        }

        /// <summary>Opens the polyline view, where each side gets a wall type.</summary>
        [CommandMethod("POLYVIEW")]
        public void PolylineView()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            PromptEntityResult picked = PickPolyline(doc.Editor);
            if (picked.Status != PromptStatus.OK) return;

            frmDraw window;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var polyline = (Polyline)tr.GetObject(picked.ObjectId, OpenMode.ForRead);
                window = new frmDraw(GetPoints(polyline), polyline.Area, polyline.Length);
                tr.Commit();
            }
            AcApplication.ShowModelessWindow(window);
        }

        static PromptEntityResult PickPolyline(Editor editor)
        {
            var options = new PromptEntityOptions("\nSelect a polyline: ");
            options.SetRejectMessage("\nOnly a polyline can be selected.");
            options.AddAllowedClass(typeof(Polyline), true);
            return editor.GetEntity(options);
        }

        /// <summary>
        /// Both windows expect the last point to close the ring, so a closed polyline repeats its
        /// first vertex at the end. A polyline with no vertices gives an empty list, which the
        /// windows report.
        /// </summary>
        static List<Point3d> GetPoints(Polyline polyline)
        {
            var points = Enumerable.Range(0, polyline.NumberOfVertices).Select(polyline.GetPoint3dAt).ToList();
            if (polyline.Closed && points.Count > 0) points.Add(points[0]);
            return points;
        }

        /// <summary>
        /// Widens the polyline to LineThickness and draws into the current space the mark of each
        /// side's wall type chosen in frmDraw, as frmDraw draws it, and a text at the center with
        /// the area, the perimeter, the latitude and the longitude. Gives back the ids of all that
        /// it added, the polyline aside.
        /// </summary>
        public List<ObjectId> utmplot(frmVertexData window, List<Point3d> points, double perimeter, double area,
            Point3d center, ObjectId polylineId)
        {
            var ids = new List<ObjectId>();
            double arrowSize = Properties.Settings.Default.ArrowSize;
            Vector3D offset = frmDraw.normalizationOffset;
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                void Add(Entity entity)
                {
                    ids.Add(space.AppendEntity(entity));
                    tr.AddNewlyCreatedDBObject(entity, true);
                }
                // The marks are worked out in frmDraw's normalized coordinates and placed back in
                // drawing coordinates by adding the offset.
                Point3d ToDrawing(Point3D p) => new Point3d(p.X + offset.X, p.Y + offset.Y, p.Z + offset.Z);
                // An arrow tapers from twice frmDraw's shaft diameter to its tip.
                void AddArrow(Point3D from, Vector3D direction)
                {
                    Point3d start = ToDrawing(from), tip = ToDrawing(from + direction * arrowSize);
                    var arrow = new Polyline();
                    arrow.AddVertexAt(0, new Point2d(start.X, start.Y), 0, arrowSize * 0.3, 0);
                    arrow.AddVertexAt(1, new Point2d(tip.X, tip.Y), 0, 0, 0);
                    Add(arrow);
                }

                ((Polyline)tr.GetObject(polylineId, OpenMode.ForWrite)).ConstantWidth = Properties.Settings.Default.LineThickness;

                for (int i = 0; i < points.Count - 1; i++)
                {
                    // The side is normalized as frmDraw normalizes it and its center is found by
                    // frmDraw's own method, so that it is exactly the key under which frmDraw saved
                    // the side's wall type.
                    var start = new Point3D(points[i].X - offset.X, points[i].Y - offset.Y, 0);
                    var end = new Point3D(points[i + 1].X - offset.X, points[i + 1].Y - offset.Y, 0);
                    Point3D sideCenter = frmDraw.CalculateCenterPoint(start, end);
                    LineData lineData = frmDraw.lineDataList.FirstOrDefault(ld => ld.CenterPoint == sideCenter);
                    if (lineData == null) continue;

                    Vector3D direction = end - start;
                    direction.Normalize();
                    var right = new Vector3D(-direction.Y, direction.X, 0);
                    Vector3D shift = direction * (arrowSize * 0.3);
                    switch (lineData.SelectedOption)
                    {
                        case 1:
                            AddArrow(sideCenter, right);
                            AddArrow(sideCenter, -right);
                            break;
                        case 2:
                            AddArrow(sideCenter + shift, right);
                            AddArrow(sideCenter - shift, -right);
                            break;
                        case 3:
                            AddArrow(sideCenter, right);
                            break;
                        case 4:
                            AddArrow(sideCenter, -right);
                            break;
                        case 5:
                            // Two wall lines across the side, 0.4 x ArrowSize apart and ArrowSize long.
                            foreach (double along in new[] { 0.2, -0.2 })
                            {
                                Point3D middle = sideCenter + direction * (arrowSize * along);
                                Add(new Line(ToDrawing(middle - right * (arrowSize / 2)), ToDrawing(middle + right * (arrowSize / 2))));
                            }
                            break;
                    }
                }

                Add(new DBText
                {
                    Position = center,
                    Height = arrowSize / 2,
                    TextString = $"Area: {area:F2} m2, Perimeter: {perimeter:F2} m, Lat: {window.lat:F6}, Lng: {window.lng:F6}"
                });
                tr.Commit();
            }
            return ids;
        }

        /// <summary>
        /// Sets the current view to the rectangle between the corners and saves its picture as a
        /// PNG, its sides in the rectangle's proportions.
        /// </summary>
        public void ExportPolylinePng(Point3d corner1, Point3d corner2, string pngPath)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            double width = Math.Abs(corner2.X - corner1.X);
            double height = Math.Abs(corner2.Y - corner1.Y);
            using (doc.LockDocument())
            {
                ViewTableRecord view = doc.Editor.GetCurrentView();
                view.CenterPoint = new Point2d((corner1.X + corner2.X) / 2, (corner1.Y + corner2.Y) / 2);
                view.Width = width;
                view.Height = height;
                doc.Editor.SetCurrentView(view);
            }
            double scale = PictureSize / Math.Max(width, height);
            using (Bitmap picture = doc.CapturePreviewImage((uint)Math.Round(width * scale), (uint)Math.Round(height * scale)))
                picture.Save(pngPath, ImageFormat.Png);
        }

        public void RestorePolylineWidth(ObjectId polylineId, double width)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(polylineId, OpenMode.ForWrite)).ConstantWidth = width;
                tr.Commit();
            }
        }
    }
}
