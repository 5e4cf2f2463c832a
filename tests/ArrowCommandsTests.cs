using System.Drawing;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using UTMPlusArrow;
using Xunit;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>The drawing side of the Export job, on a drawing of the AutoCAD stand-in.</summary>
    public class ArrowCommandsTests
    {
        [Fact]
        public void ExportPolylinePngSavesAPictureInTheRectanglesProportions()
        {
            string pngPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            try
            {
                new ArrowCommands().ExportPolylinePng(new Point3d(538000, 3950000, 0), new Point3d(538200, 3950100, 0), pngPath);

                using (var picture = new Bitmap(pngPath))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, picture.RawFormat.Guid);
                    // The ratio is exact: the scale is PictureSize / max(200, 100) = 1000 / 200 =
                    // 5, so the bitmap is Round(200 × 5) by Round(100 × 5), that is 1000 by 500,
                    // and 1000 / 500 is 2.0.
                    Assert.Equal(2.0, (double)picture.Width / picture.Height);
                }
            }
            finally
            {
                // Runs even when an assertion fails. File.Delete does not throw for a path that
                // was never written.
                File.Delete(pngPath);
            }
        }

        [Fact]
        public void RestorePolylineWidthPutsTheWidthBack()
        {
            var doc = AcApplication.DocumentManager.MdiActiveDocument;
            // The width starts at 2, so reading back 0.25 can only come from RestorePolylineWidth.
            var parcel = new Polyline { Closed = true, ConstantWidth = 2 };
            parcel.AddVertexAt(0, new Point2d(538000, 3950000), 0, 0, 0);
            parcel.AddVertexAt(1, new Point2d(538040, 3950000), 0, 0, 0);
            parcel.AddVertexAt(2, new Point2d(538040, 3950030), 0, 0, 0);
            ObjectId parcelId;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                parcelId = ((BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(parcel);
                tr.Commit();
            }

            new ArrowCommands().RestorePolylineWidth(parcelId, 0.25);

            // The parcel instance itself can be checked, because the stub's ObjectId holds the
            // entity and GetObject hands that same object back.
            Assert.Equal(0.25, parcel.ConstantWidth);
        }
    }
}
