// Stand-in for AutoCAD's managed API: AutoCAD is a CAD host that no registry serves and that is not
// rebuilt here. It holds only the members that the plug-in and the example call, over a small
// drawing held in memory: polylines of straight sides, lines and texts. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double DistanceTo(Point3d point) =>
            Math.Sqrt((point.X - X) * (point.X - X) + (point.Y - Y) * (point.Y - Y) + (point.Z - Z) * (point.Z - Z));
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    /// <summary>Names one object of the drawing in memory.</summary>
    public struct ObjectId
    {
        internal ObjectId(DBObject target)
        {
            Target = target;
        }

        internal DBObject Target { get; }

        public bool IsErased => Target != null && Target.IsErased;
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }
        internal bool IsErased { get; private set; }

        public void Erase() => IsErased = true;
    }

    public abstract class Entity : DBObject
    {
    }

    public class Polyline : Entity
    {
        private readonly List<Point2d> vertices = new List<Point2d>();

        public bool Closed { get; set; }
        public double ConstantWidth { get; set; }
        public int NumberOfVertices => vertices.Count;

        /// <summary>Sides are straight: the bulge and the widths of a vertex are not kept.</summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, pt);

        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, 0);

        /// <summary>The shoelace area of the ring, closed or not.</summary>
        public double Area =>
            Math.Abs(vertices.Select((p, i) => p.X * vertices[(i + 1) % vertices.Count].Y - vertices[(i + 1) % vertices.Count].X * p.Y).Sum()) / 2;

        public double Length =>
            Enumerable.Range(0, Closed ? vertices.Count : Math.Max(0, vertices.Count - 1))
                .Sum(i => GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % vertices.Count)));

        public Extents3d GeometricExtents =>
            new Extents3d(new Point3d(vertices.Min(p => p.X), vertices.Min(p => p.Y), 0),
                          new Point3d(vertices.Max(p => p.X), vertices.Max(p => p.Y), 0));
    }

    public class Line : Entity
    {
        public Line(Point3d startPoint, Point3d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public string TextString { get; set; }
        public double Height { get; set; }
    }

    public class BlockTableRecord : DBObject
    {
        private readonly List<Entity> entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            entity.ObjectId = new ObjectId(entity);
            entities.Add(entity);
            return entity.ObjectId;
        }
    }

    public class ViewTableRecord : DBObject
    {
        public Point2d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Database
    {
        private readonly BlockTableRecord modelSpace = new BlockTableRecord();

        public Database()
        {
            modelSpace.ObjectId = new ObjectId(modelSpace);
        }

        public ObjectId CurrentSpaceId => modelSpace.ObjectId;
    }

    /// <summary>Changes go straight to the drawing in memory, so committing has nothing to do.</summary>
    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        /// <summary>As in AutoCAD, opening an erased object throws unless openErased is true.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) =>
            !openErased && id.IsErased ? throw new InvalidOperationException("eWasErased") : id.Target;

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel
    }

    public class PromptEntityOptions
    {
        internal readonly List<Type> AllowedClasses = new List<Type>();

        public PromptEntityOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; }
        internal string RejectMessage { get; private set; }

        public void SetRejectMessage(string message) => RejectMessage = message;

        public void AddAllowedClass(Type type, bool match) => AllowedClasses.Add(type);
    }

    public class PromptEntityResult
    {
        public PromptStatus Status { get; internal set; }
        public ObjectId ObjectId { get; internal set; }
    }

    public class PromptIntegerOptions
    {
        public PromptIntegerOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; }
    }

    public class PromptIntegerResult
    {
        public PromptStatus Status { get; internal set; }
        public int Value { get; internal set; }
    }

    /// <summary>
    /// The console stands for the command line. Prompts answer from what the caller queued with
    /// QueueInput, in order: an ObjectId is a pick, an int is typed. A prompt that finds nothing
    /// queued, or an answer of the wrong kind, is cancelled. A pick of a class that the options do
    /// not allow is refused and the next answer is taken, as AutoCAD asks again.
    /// </summary>
    public class Editor
    {
        private readonly Queue<object> input = new Queue<object>();
        private ViewTableRecord view = new ViewTableRecord();

        public void QueueInput(object answer) => input.Enqueue(answer);

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            Console.WriteLine(options.Message);
            while (input.Count > 0 && input.Peek() is ObjectId id)
            {
                input.Dequeue();
                if (id.Target != null && (options.AllowedClasses.Count == 0 || options.AllowedClasses.Contains(id.Target.GetType())))
                    return new PromptEntityResult { Status = PromptStatus.OK, ObjectId = id };
                Console.WriteLine(options.RejectMessage);
            }
            return new PromptEntityResult { Status = PromptStatus.Cancel };
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            Console.WriteLine(options.Message);
            if (input.Count > 0 && input.Peek() is int value)
            {
                input.Dequeue();
                return new PromptIntegerResult { Status = PromptStatus.OK, Value = value };
            }
            return new PromptIntegerResult { Status = PromptStatus.Cancel };
        }

        public ViewTableRecord GetCurrentView() =>
            new ViewTableRecord { CenterPoint = view.CenterPoint, Width = view.Width, Height = view.Height };

        public void SetCurrentView(ViewTableRecord value) => view = value;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Document
    {
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();
        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>The renderer is not rebuilt: the picture is a blank bitmap of the size asked.</summary>
        public Bitmap CapturePreviewImage(uint width, uint height) => new Bitmap((int)width, (int)height);
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public static class Application
    {
        public static void ShowModelessWindow(Window window) => window.Show();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}
