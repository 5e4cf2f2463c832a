using System;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using UTMPlusArrow;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Example
{
    /// <summary>
    /// Does the host's part: gives the active drawing one closed polyline, a small parcel in UTM
    /// metres, answers the prompts as a user would and runs the plug-in's two commands.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var doc = AcApplication.DocumentManager.MdiActiveDocument;
            var parcel = new Polyline { Closed = true };
            Point2d[] corners =
            {
                new Point2d(538000, 3950000), new Point2d(538042, 3950006),
                new Point2d(538047, 3950038), new Point2d(538021, 3950051), new Point2d(538003, 3950033)
            };
            for (int i = 0; i < corners.Length; i++)
                parcel.AddVertexAt(i, corners[i], 0, 0, 0);

            ObjectId parcelId;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                parcelId = space.AppendEntity(parcel);
                tr.AddNewlyCreatedDBObject(parcel, true);
                tr.Commit();
            }

            // The parcel is picked for POLYVIEW, then for VERTEXDATA, whose zone is 39.
            doc.Editor.QueueInput(parcelId);
            doc.Editor.QueueInput(parcelId);
            doc.Editor.QueueInput(39);

            var app = new Application();
            var commands = new ArrowCommands();
            commands.PolylineView();
            commands.VertexData();
            // The dispatcher runs until the last window is closed.
            app.Run();
        }
    }
}
