/*
 * Shows a closed boundary from the drawing as a flat 3D sketch with numbered vertices and a
 * movable center, lists every side in a grid, and exports that table with a summary and a picture
 * of the drawing to a spreadsheet. The constructor shifts the points toward the origin so the
 * viewport works with small numbers, and keeps that shift so a click can be turned back into
 * drawing coordinates. The center point and its latitude and longitude are shared by the click
 * handler, the UTM toggle and the export, so a center picked in the viewport reaches both the
 * plotted marks and the workbook. The toggle and the export create marks in the drawing through
 * the same command object, and ids kept from the toggle let unchecking or exporting erase them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using HelixToolkit.Wpf;
using Autodesk.AutoCAD.Geometry;
using UTMPlusArrow.Configuration;
using Oware;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows.Media;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenXml = DocumentFormat.OpenXml;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Color = System.Windows.Media.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MessageBox = System.Windows.MessageBox;
using Autodesk.AutoCAD.DatabaseServices;

namespace UTMPlusArrow
{
    public partial class frmVertexData : Window
    {
        /// <summary>
        /// Latitude and longitude of the current center, converted from its UTM coordinates as
        /// northern hemisphere; updated when a new center is picked.
        /// </summary>
        public double lat { get; private set; }
        public double lng { get; private set; }
        /// <summary>
        /// Opposite corners of the area handed to the PNG export; set once by the constructor.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3d Corner1 { get; private set; }
        public Autodesk.AutoCAD.Geometry.Point3d Corner2 { get; private set; }

        /// <summary>
        /// Names offered for each side's border type; filled from the saved settings and refilled
        /// by RefreshBorderTypesFromSettings.
        /// </summary>
        public ObservableCollection<string> BorderTypes { get; } = new ObservableCollection<string>();
        /// <summary>
        /// Boundary points in drawing coordinates, with the last point repeating the first; used
        /// for the grid lengths and for plotting.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point3d> realPoints;
        /// <summary>
        /// The same points flattened to z = 0 and shifted toward the origin for the viewport.
        /// </summary>
        List<System.Windows.Media.Media3D.Point3D> normalizedPoints;
        SphereVisual3D centerSphere;
        /// <summary>
        /// Minimum x, y and z of the flattened boundary points; the click handler adds it to a
        /// viewport point to get drawing coordinates.
        /// </summary>
        Vector3D normalizationOffset;
        /// <summary>
        /// _scaleFactor sizes the spheres and label gaps; _perimeter and _area are the measures
        /// passed in, plotted and exported.
        /// </summary>
        double _scaleFactor, _perimeter, _area;
        /// <summary>
        /// UTM zone number used in every conversion to latitude and longitude.
        /// </summary>
        int _zone;
        Oware.LatLngUTMConverter _utmConverter;

        /// <summary>
        /// One row per side, built once by FillDataGrid, bound to the grid and read back by the
        /// export.
        /// </summary>
        private List<VertexRowData> rowDataList = new List<VertexRowData>();
        ArrowCommands _cmds = new ArrowCommands();
        /// <summary>
        /// Center in drawing coordinates; replaced when the user picks a new one, and used for
        /// plotting and for the export summary.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point3d _centerPoint;
        private ObjectId _polylineId;
        /// <summary>
        /// Width the polyline had when the window opened; the export gives it back to the polyline.
        /// </summary>
        private double _originalPolylineWidth;
        /// <summary>
        /// Set by the center button so that the next left click in the viewport moves the center.
        /// </summary>
        bool isSettingCenter = false;
        /// <summary>
        /// Ids of the marks created while the UTM toggle is checked; null when none are kept.
        /// </summary>
        private List<ObjectId> _createdIds;

        /// <summary>
        /// Expects a non-empty point list whose last point repeats the first: Min throws on an
        /// empty list, and the drawing and grid loops skip the final point as the closing
        /// duplicate.
        /// </summary>
        public frmVertexData(List<Autodesk.AutoCAD.Geometry.Point3d> points
            , double area, double perimeter, Autodesk.AutoCAD.Geometry.Point3d centerPoint
            , int zone, Autodesk.AutoCAD.Geometry.Point3d corner1
            , Autodesk.AutoCAD.Geometry.Point3d corner2, ObjectId polyId, double initialWidth)
        {
            InitializeComponent();
            realPoints = points;
            _polylineId = polyId;
            _originalPolylineWidth = initialWidth;
            txtArea.Text = $"{area:F2} m²";
            txtPerimeter.Text = $"{perimeter:F2} m";
            txtCenter.Text = $"{centerPoint.X:F2}, {centerPoint.Y:F2}";

            _perimeter = perimeter;
            _area = area;
            _centerPoint = centerPoint;

            _zone = zone;
            _utmConverter = new Oware.LatLngUTMConverter("WGS 84");
            var latLng = _utmConverter.convertUtmToLatLng(centerPoint.X, centerPoint.Y, _zone, "N");
            lat = latLng.Lat;
            lng = latLng.Lng;

            this.Corner1 = corner1;
            this.Corner2 = corner2;

            // Z is dropped so the sketch stays flat even when the boundary has elevation.
            var media3dPoints = ConvertToMedia3D_2D(points);
            double minX = media3dPoints.Min(p => p.X);
            double minY = media3dPoints.Min(p => p.Y);
            double minZ = media3dPoints.Min(p => p.Z);
            normalizationOffset = new Vector3D(minX, minY, minZ);
            // The center is appended as the last item so it is shifted together with the boundary,
            // then split off again by index.
            media3dPoints.Add(new Point3D(centerPoint.X, centerPoint.Y, 0));
            var normalized = NormalizePoints(media3dPoints);

            // With 5 boundary points the shifted list has 6 items: items 0 to 4 are the boundary
            // and item 5 is the center.
            normalizedPoints = normalized.Take(points.Count).ToList();
            Point3D normalizedCenter = normalized[points.Count];

            // Scale grows with the size and is clamped to 0.2 to 5: a 350 m perimeter gives 3.5, a
            // 10 m one 0.1 raised to 0.2, and a 900 m one 9 lowered to 5.
            _scaleFactor = perimeter / 100;
            _scaleFactor = Math.Max(.2, Math.Min(_scaleFactor, 5));
            DrawPolyline(normalizedPoints, normalizedCenter);

            FillDataGrid();
            Settings settings = SettingsProvider.Load();
            foreach (var type in settings.BorderTypes)
                BorderTypes.Add(type);

            // Binding to the window itself exposes BorderTypes to the XAML.
            this.DataContext = this;

            helixViewport.MouseDown += HelixViewport_MouseDown;
            // Lets CurrentPosition hold the point under the cursor when the click handler reads
            // it.
            helixViewport.CalculateCursorPosition = true;
        }

        /// <summary>
        /// Adds a green center sphere, one blue line list holding every side, and a red sphere and
        /// a number label at each vertex, then sets a top-down camera and zooms to the padded
        /// bounds.
        /// </summary>
        private void DrawPolyline(List<Point3D> polylinePoints, Point3D centerNormalized)
        {
            // Fewer than two points cannot form a side, so nothing is drawn.
            if (polylinePoints == null || polylinePoints.Count < 2)
            {
                MessageBox.Show("Polyline is empty or invalid.");
                return;
            }

            double defaultRadius = 0.6;
            // Sphere radius follows the scale: 0.6 × 3.5 = 2.1 for a 350 m perimeter.
            double dynamicRadius = defaultRadius * _scaleFactor;

            centerSphere = new SphereVisual3D
            {
                Center = centerNormalized,
                Radius = dynamicRadius,
                Fill = System.Windows.Media.Brushes.Green
            };
            helixViewport.Children.Add(centerSphere);

            var viewportLines = new LinesVisual3D
            {
                Thickness = Properties.Settings.Default.LineThickness,
                Color = System.Windows.Media.Colors.Blue
            };

            var bounds = GetBounds(polylinePoints);
            // The last point repeats the first, so it gets no sphere of its own; each pair adds
            // one segment to the line list.
            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                var pt1 = polylinePoints[i];
                var pt2 = polylinePoints[i + 1];
                viewportLines.Points.Add(pt1);
                viewportLines.Points.Add(pt2);

                var vertexSphere = new SphereVisual3D
                {
                    Center = pt1,
                    Radius = dynamicRadius,
                    Fill = System.Windows.Media.Brushes.Red
                };
                helixViewport.Children.Add(vertexSphere);
            }
            helixViewport.Children.Add(viewportLines);


            // Labels sit 2.5 sphere radii from their vertex, 5.25 with a 2.1 radius.
            double textFixedRadius = (dynamicRadius * 2.5);

            for (int i = 0; i < polylinePoints.Count - 1; i++)
            {
                var pt = polylinePoints[i];
                // For the first vertex the previous one is taken at Count - 2, skipping the
                // repeated closing point; the direction from the previous to the next vertex,
                // turned 90° in the plane, pushes the label off to one side of the corner.
                var prev = (i == 0) ? polylinePoints[polylinePoints.Count - 2] : polylinePoints[i - 1];
                var next = polylinePoints[(i + 1) % polylinePoints.Count];
                Vector3D edgeDir = next - prev;
                edgeDir.Normalize();
                Vector3D normal = new Vector3D(-edgeDir.Y, edgeDir.X, 0);
                normal.Normalize();

                Point3D textPos = pt + (normal * textFixedRadius);

                var vertexLabel = new BillboardTextVisual3D
                {
                    Text = (i + 1).ToString(),
                    Position = textPos,
                    Foreground = System.Windows.Media.Brushes.Black,
                    FontSize = 14,
                    FontWeight = System.Windows.FontWeights.Bold
                };
                helixViewport.Children.Add(vertexLabel);
            }

            // The camera looks straight down the z axis at the flat sketch; ZoomExtents then fits
            // the view to the bounds.
            helixViewport.Camera = new PerspectiveCamera
            {
                Position = new Point3D(0, 0, 500),
                LookDirection = new Vector3D(0, 0, -1),
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 45
            };

            helixViewport.ZoomExtents(bounds);
        }




        /// <summary>
        /// Arms the next left click in the viewport to set a new center and shows the prompt.
        /// </summary>
        private void BtnSetCenter_Click(object sender, RoutedEventArgs e)
        {
            isSettingCenter = true;
            lblChooseCenter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Left clicks count only while a pick is armed, and the pick is disarmed after one click
        /// even when no point was found.
        /// </summary>
        private void HelixViewport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isSettingCenter && e.ChangedButton == MouseButton.Left)
            {
                Point3D? clickPoint = helixViewport.CurrentPosition;

                // With no point under the cursor the center stays as it was.
                if (clickPoint != null && centerSphere != null)
                {
                    centerSphere.Center = clickPoint.Value;

                    // The click point is in the shifted viewport space, so normalizationOffset is
                    // added back to get drawing coordinates. For example, an offset of (500000,
                    // 3500000, 0) and a click at (12.5, 40) give (500012.5, 3500040). The view is
                    // flat, so the center keeps the boundary's elevation.
                    var fixedPoint = new Point3D(clickPoint.Value.X + normalizationOffset.X, clickPoint.Value.Y + normalizationOffset.Y, _centerPoint.Z);

                    _centerPoint = new Autodesk.AutoCAD.Geometry.Point3d(fixedPoint.X, fixedPoint.Y, fixedPoint.Z);

                    txtCenter.Text = $"{fixedPoint.X:F2}, {fixedPoint.Y:F2}";

                    // Latitude and longitude follow the new center so the export shows matching
                    // values.
                    var latLng = _utmConverter.convertUtmToLatLng(fixedPoint.X, fixedPoint.Y, _zone, "N");
                    lat = latLng.Lat;
                    lng = latLng.Lng;
                }
                isSettingCenter = false;
                lblChooseCenter.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Box around the points grown by 40% of its size on every side: x from 0 to 100 becomes
        /// -40 to 140. A flat set has zero size in z, so its z padding is zero too; empty input
        /// gives an empty Rect3D.
        /// </summary>
        private Rect3D GetBounds(System.Collections.Generic.IEnumerable<Point3D> points)
        {
            if (points == null || !points.Any()) return new Rect3D();

            double minX = points.Min(p => p.X), minY = points.Min(p => p.Y), minZ = points.Min(p => p.Z);
            double maxX = points.Max(p => p.X), maxY = points.Max(p => p.Y), maxZ = points.Max(p => p.Z);

            var sizeX = maxX - minX;
            var sizeY = maxY - minY;
            var sizeZ = maxZ - minZ;

            const double padding = 0.4;

            double padX = sizeX * padding;
            double padY = sizeY * padding;
            double padZ = sizeZ * padding;

            return new Rect3D(minX - padX, minY - padY, minZ - padZ,
                              sizeX + 2 * padX, sizeY + 2 * padY, sizeZ + 2 * padZ);
        }

        /// <summary>
        /// Row i describes the side from point i to i + 1 with its start coordinates and its 3D
        /// length as two-decimal text, numbered from 1 to match the viewport labels. The first
        /// configured border type is the default, with a fixed name when the list is empty.
        /// </summary>
        private void FillDataGrid()
        {
            Settings settings = SettingsProvider.Load();
            string defaultType = settings.BorderTypes.FirstOrDefault() ?? "دیوار مشترک";
            for (int i = 0; i < realPoints.Count - 1; i++)
            {
                var pt1 = realPoints[i];
                var pt2 = realPoints[i + 1];
                double dist = pt1.DistanceTo(pt2);

                rowDataList.Add(new VertexRowData
                {
                    Label = (i + 1),
                    X = pt1.X.ToString("F2"),
                    Y = pt1.Y.ToString("F2"),
                    Length = dist.ToString("F2"),
                    BorderType = defaultType
                });
            }

            dataGrid.ItemsSource = rowDataList;
        }

        private List<Point3D> ConvertToMedia3D(List<Autodesk.AutoCAD.Geometry.Point3d> pts)
        {
            return pts.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
        }

        private List<Point3D> ConvertToMedia3D_2D(List<Autodesk.AutoCAD.Geometry.Point3d> pts)
        {
            return pts.Select(p => new Point3D(p.X, p.Y, 0)).ToList();
        }

        /// <summary>
        /// Shifts the points so the minimum on each axis becomes 0: (500100, 3500200) and (500000,
        /// 3500000) give (100, 200) and (0, 0).
        /// </summary>
        private List<Point3D> NormalizePoints(List<Point3D> points)
        {
            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            double minZ = points.Min(p => p.Z);

            return points.Select(p => new Point3D(p.X - minX, p.Y - minY, p.Z - minZ)).ToList();
        }

        /// <summary>
        /// Both output files go to the temp folder and share a time stamp to the second in their
        /// names.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string tempDir = Path.GetTempPath();
            string excelPath = Path.Combine(tempDir, $"GTM_Output_{stamp}.xlsx");
            string pngPath = Path.Combine(tempDir, $"GTM_Output_{stamp}.png");

            List<ObjectId> tempArrowIds = null;
            // While the toggle is checked the marks already exist and are reused; otherwise they
            // are plotted now for the picture.
            if (btnUTM.IsChecked == true)
            {
                tempArrowIds = _createdIds;
            }
            else
            {
                tempArrowIds = _cmds.utmplot(this, realPoints, _perimeter, _area, _centerPoint, _polylineId);
            }
            // The picture is taken before the marks are erased.
            _cmds.ExportPolylinePng(Corner1, Corner2, pngPath);
            // Erasing skips ids that are already erased, so arrows removed in the drawing do not
            // stop the export: opening an erased object with openErased false throws.
            if (tempArrowIds?.Count > 0)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                using (var tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in tempArrowIds)
                    {
                        if (!id.IsErased && tr.GetObject(id, OpenMode.ForWrite, false, true) is Entity ent)
                            ent.Erase();
                    }
                    tr.Commit();
                }
            }
            // The polyline gets back the width it had when the window opened.
            _cmds.RestorePolylineWidth(_polylineId, _originalPolylineWidth);
            ExportExcelWithMap(excelPath, pngPath);
            // The PNG serves only as input to the workbook and is removed once embedded.
            if (File.Exists(pngPath)) File.Delete(pngPath);
            // The kept marks were erased above, so their ids are dropped.
            _createdIds = null;
        }

        /// <summary>
        /// Writes the sides, the area, the perimeter and the center to one worksheet, embeds the
        /// picture at pngPath beside the table, saves the workbook and opens it with the program
        /// that the system has for it.
        /// </summary>
        private void ExportExcelWithMap(string excelPath, string pngPath)
        {
            // Columns A to E hold the table; the columns after them keep the default width, and
            // every row the default height of 20 px.
            double[] tableWidths = { 6, 14, 14, 12, 24 };
            // 9525 EMU make one pixel at 96 dpi.
            const double defaultWidth = 8.43;
            const long rowHeightPx = 20, emuPerPx = 9525;
            // Top-left cell of the picture; only the first letter of its column is used as the
            // column index, so it must be a single-letter column.
            const string pictureCell = "G2";

            using (var document = SpreadsheetDocument.Create(excelPath, OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();
                var columns = new Columns();
                for (int i = 0; i < tableWidths.Length; i++)
                    columns.Append(new Column { Min = (uint)(i + 1), Max = (uint)(i + 1), Width = tableWidths[i], CustomWidth = true });
                worksheetPart.Worksheet = new Worksheet(columns, sheetData);
                workbookPart.Workbook = new Workbook(new Sheets(
                    new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Vertex Data" }));

                string[] header = { "#", "X", "Y", "Length", "Border Type" };
                for (int i = 0; i < header.Length; i++)
                    WriteCellSimple(sheetData, ((char)('A' + i)).ToString(), 1, header[i]);
                // Data starts under the header at row 2; after the loop row is the first free row,
                // 6 when there are 4 sides.
                uint row = 2;
                foreach (VertexRowData rowData in rowDataList)
                {
                    WriteCellSimple(sheetData, "A", row, rowData.Label.ToString());
                    WriteCellSimple(sheetData, "B", row, rowData.X);
                    WriteCellSimple(sheetData, "C", row, rowData.Y);
                    WriteCellSimple(sheetData, "D", row, rowData.Length);
                    WriteCellSimple(sheetData, "E", row++, rowData.BorderType);
                }

                // One empty row, then each value beside its label.
                var summary = new[]
                {
                    ("Area", _area.ToString("F2")), ("Perimeter", _perimeter.ToString("F2")),
                    ("Center X", _centerPoint.X.ToString("F2")), ("Center Y", _centerPoint.Y.ToString("F2")),
                    ("Latitude", lat.ToString("F6")), ("Longitude", lng.ToString("F6"))
                };
                foreach (var (label, value) in summary)
                {
                    // The pre-increment leaves the first free row empty: with row at 6 the summary
                    // fills rows 7 to 12.
                    WriteCellSimple(sheetData, "B", ++row, label);
                    WriteCellSimple(sheetData, "C", row, value);
                }

                DrawingsPart drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
                ImagePart imagePart = drawingsPart.AddImagePart(ImagePartType.Png);
                using (FileStream png = File.OpenRead(pngPath))
                    imagePart.FeedData(png);
                long cx, cy;
                // The extent comes from the PNG's pixel size: 800 × 600 px gives 7,620,000 ×
                // 5,715,000 EMU.
                using (var image = System.Drawing.Image.FromFile(pngPath))
                {
                    cx = image.Width * emuPerPx;
                    cy = image.Height * emuPerPx;
                }

                // The picture is anchored at pictureCell in its own size. Its position on the sheet
                // is the width of the columns before that cell and the height of the rows above it.
                string pictureColumn = GetColumnName(pictureCell);
                // For G2 this gives column index 6 and zero-based row 1.
                int fromColumn = pictureColumn[0] - 'A';
                int fromRow = int.Parse(pictureCell.Substring(pictureColumn.Length)) - 1;
                // Columns A to E use their set widths and F the default: 47 + 103 + 103 + 89 + 173
                // px, plus floor(8.43 × 7 + 5) = 64 for F, total 579 px.
                double leftPx = Enumerable.Range(0, fromColumn)
                    .Sum(i => ColWidthToPx(i < tableWidths.Length ? tableWidths[i] : defaultWidth));

                // A one-cell anchor ties the picture to the cell and keeps the given size; the
                // transform repeats that position in EMU, X = 579 × 9525 = 5,514,975 and Y = 1 ×
                // 20 × 9525 = 190,500.
                drawingsPart.WorksheetDrawing = new Xdr.WorksheetDrawing(new Xdr.OneCellAnchor(
                    new Xdr.FromMarker(new Xdr.ColumnId(fromColumn.ToString()), new Xdr.ColumnOffset("0"),
                        new Xdr.RowId(fromRow.ToString()), new Xdr.RowOffset("0")),
                    new Xdr.Extent { Cx = cx, Cy = cy },
                    new Xdr.Picture(
                        new Xdr.NonVisualPictureProperties(
                            new Xdr.NonVisualDrawingProperties { Id = 2U, Name = "Parcel" },
                            new Xdr.NonVisualPictureDrawingProperties(new A.PictureLocks { NoChangeAspect = true })),
                        new Xdr.BlipFill(new A.Blip { Embed = drawingsPart.GetIdOfPart(imagePart) },
                            new A.Stretch(new A.FillRectangle())),
                        new Xdr.ShapeProperties(
                            new A.Transform2D(new A.Offset { X = (long)leftPx * emuPerPx, Y = fromRow * rowHeightPx * emuPerPx },
                                new A.Extents { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })),
                    new Xdr.ClientData()));
                // This element links the worksheet to its drawing part; without it the picture is
                // not shown.
                worksheetPart.Worksheet.Append(new DocumentFormat.OpenXml.Spreadsheet.Drawing { Id = worksheetPart.GetIdOfPart(drawingsPart) });
            }

            // The workbook lies in the temp folder, so it is handed to the user this way.
            System.Diagnostics.Process.Start(excelPath);
        }
        /// <summary>
        /// Column width in characters to pixels: 7 px per character plus 5 px padding, rounded
        /// down, so 14 gives 103; widths under 1 use 12 px per unit.
        /// </summary>
        double ColWidthToPx(double w) =>
            w < 1 ? w * 12 : System.Math.Floor(w * 7 + 5);

        /// <summary>
        /// Finds or creates the row and cell for col and rowIdx and stores val as text, overwriting
        /// any earlier value. New rows and cells are appended at the end, so calls have to come in
        /// row order and, within a row, in column order for the sheet to stay valid; the callers
        /// here keep that order.
        /// </summary>
        void WriteCellSimple(SheetData sheetData, string col, uint rowIdx, string val)
        {
            var row = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex == rowIdx);
            if (row == null)
            {
                row = new Row { RowIndex = rowIdx };
            }
            // A row found in sheetData already has a parent, so only a new row is appended.
            if (row.Parent == null) sheetData.Append(row);

            string cref = col + rowIdx;
            var cell = row.Elements<Cell>().FirstOrDefault(c => c.CellReference == cref);
            if (cell == null)
            {
                cell = new Cell { CellReference = cref };
            }
            if (cell.Parent == null) row.Append(cell);

            cell.CellValue = new CellValue(val);
            cell.DataType = CellValues.String;
        }

        /// <summary>
        /// Opens the border type editor as a modeless child of this window, with settings loaded
        /// fresh.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            Settings settings = SettingsProvider.Load();
            var settingsForm = new frmVertexItems(settings);
            settingsForm.Owner = this;
            settingsForm.Show();
        }

        /// <summary>
        /// Keeps only the letters of a reference: "G2" gives "G".
        /// </summary>
        private string GetColumnName(string cellReference)
        {
            return new string(cellReference.Where(char.IsLetter).ToArray());
        }

        /// <summary>
        /// Reloads the border type names and refreshes the grid so its cells show the new list.
        /// </summary>
        public void RefreshBorderTypesFromSettings()
        {
            BorderTypes.Clear();
            Settings settings = SettingsProvider.Load();
            foreach (var type in settings.BorderTypes)
                BorderTypes.Add(type);
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Plots the marks for the current center and keeps their ids for later erasing.
        /// </summary>
        private void btnUTM_Checked(object sender, RoutedEventArgs e)
        {
            var ids = _cmds.utmplot(this, realPoints, _perimeter, _area, _centerPoint, _polylineId);
            _createdIds = ids;
        }

        /// <summary>
        /// Erases the kept marks under a document lock; nothing happens when no marks are kept.
        /// </summary>
        private void btnUTM_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_createdIds != null)
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                {
                    using (var tr = doc.TransactionManager.StartTransaction())
                    {
                        // Marks already erased in the drawing are skipped, as in the export.
                        foreach (var id in _createdIds)
                            if (!id.IsErased) tr.GetObject(id, OpenMode.ForWrite).Erase();
                        tr.Commit();
                    }
                }
            }
        }

    }
}
