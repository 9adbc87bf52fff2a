// Stand-in for Altium Designer's schematic library objects: plain in-memory objects behind the
// SCH interfaces. They keep the state they are given; the editor, painting and undo are not here.
using System.Collections.Generic;
using System.Linq;
using DXP;
using EDP;

namespace SCH
{
    /// <summary>An object of the library, with the objects it holds.</summary>
    public abstract class SchObject : ISch_BasicContainer
    {
        protected SchObject(TObjectId objectId)
        {
            ObjectId = objectId;
        }

        public TObjectId ObjectId { get; }

        public int OwnerPartId { get; set; }

        public int DisplayMode { get; set; }

        public Point Location { get; set; } = new Point();

        public virtual IEnumerable<SchObject> Walk()
        {
            return Enumerable.Empty<SchObject>();
        }

        public ISch_Iterator SchIterator_Create()
        {
            return new SchIterator(Walk());
        }

        public void SchIterator_Destroy(ref ISch_Iterator iterator)
        {
            iterator = null;
        }

        public Point GetState_Location()
        {
            return Location;
        }

        public void SetState_Location(Point location)
        {
            Location = location;
        }

        public int GetState_OwnerPartId()
        {
            return OwnerPartId;
        }

        public void SetState_OwnerPartId(int partId)
        {
            OwnerPartId = partId;
        }

        public void SetState_OwnerPartDisplayMode(int displayMode)
        {
            DisplayMode = displayMode;
        }
    }

    /// <summary>Walks the objects given, keeping those in its filter.</summary>
    public class SchIterator : ISch_Iterator
    {
        private readonly IEnumerable<SchObject> objects;
        private readonly TObjectSet filter = new TObjectSet();
        private IEnumerator<SchObject> current;

        public SchIterator(IEnumerable<SchObject> objects)
        {
            this.objects = objects;
        }

        /// <summary>
        /// The depth is ignored in this stub. A component's iterator yields only its own objects,
        /// and the library's yields each component followed by its objects. In Altium, the depth
        /// decides whether nested objects are visited.
        /// </summary>
        public void SetState_IterationDepth(int depth)
        {
        }

        public void AddFilter_ObjectSet(TObjectSet objectSet)
        {
            filter.UnionWith(objectSet);
        }

        public ISch_BasicContainer FirstSchObject()
        {
            current = objects.Where(m => filter.Count == 0 || filter.Contains(m.ObjectId)).ToList().GetEnumerator();
            return NextSchObject();
        }

        public ISch_BasicContainer NextSchObject()
        {
            return current != null && current.MoveNext() ? current.Current : null;
        }
    }

    public class SchComponent : SchObject, ISch_Component
    {
        public readonly List<SchObject> Objects = new List<SchObject>();

        public SchComponent() : base(TObjectId.eSchComponent)
        {
            PartCount = 1;
            CurrentPartId = 1;
        }

        public int PartCount { get; private set; }

        public int CurrentPartId { get; set; }

        public override IEnumerable<SchObject> Walk()
        {
            return Objects;
        }

        public int GetState_CurrentPartID()
        {
            return CurrentPartId;
        }

        public void SetState_CurrentPartID(int partId)
        {
            CurrentPartId = partId;
        }

        public int GetState_DisplayMode()
        {
            return DisplayMode;
        }

        public void SetState_DisplayMode(int displayMode)
        {
            DisplayMode = displayMode;
        }

        public int GetState_PartCountNoPart0()
        {
            return PartCount;
        }

        public void AddPart()
        {
            PartCount++;
            CurrentPartId = PartCount;
        }

        public void AddSchObject(ISch_BasicContainer schObject)
        {
            var pin = schObject as SchPin;
            if (pin != null)
            {
                pin.Owner = this;
            }

            Objects.Add((SchObject) schObject);
        }
    }

    public class SchPin : SchObject, ISch_Pin
    {
        public SchPin() : base(TObjectId.eSchPin)
        {
        }

        public int PinLength { get; set; }

        public int DesignatorFontId { get; set; }

        public TRotationBy90 Orientation { get; set; }

        public string Designator { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public TPinElectrical Electrical { get; set; }

        public SchComponent Owner { get; set; }

        public int GetState_Designator_CustomFontID()
        {
            return DesignatorFontId;
        }

        public int GetState_PinLength()
        {
            return PinLength;
        }

        public TRotationBy90 GetState_Orientation()
        {
            return Orientation;
        }

        public void SetState_Orientation(int orientation)
        {
            Orientation = (TRotationBy90) orientation;
        }

        public string GetState_Designator()
        {
            return Designator;
        }

        public void SetState_Designator(string designator)
        {
            Designator = designator;
        }

        public string GetState_Name()
        {
            return Name;
        }

        public void SetState_Name(string name)
        {
            Name = name;
        }

        public string GetState_Description()
        {
            return Description;
        }

        public void SetState_Description(string description)
        {
            Description = description;
        }

        public TPinElectrical GetState_Electrical()
        {
            return Electrical;
        }

        public void SetState_Electrical(TPinElectrical electrical)
        {
            Electrical = electrical;
        }

        public ISch_Component OwnerSchComponent()
        {
            return Owner;
        }
    }

    public class SchRectangle : SchObject, ISch_Rectangle
    {
        public SchRectangle() : base(TObjectId.eSchRectangle)
        {
        }

        public int AreaColor { get; set; }

        public int Color { get; set; }

        public Point Corner { get; set; } = new Point();

        public int GetState_AreaColor()
        {
            return AreaColor;
        }

        public void SetState_AreaColor(int color)
        {
            AreaColor = color;
        }

        public int GetState_Color()
        {
            return Color;
        }

        public void SetState_Color(int color)
        {
            Color = color;
        }

        public Point GetState_Corner()
        {
            return Corner;
        }

        public void SetState_Corner(Point corner)
        {
            Corner = corner;
        }
    }

    /// <summary>A schematic library document; it is also its own view.</summary>
    public class SchLibDocument : SchObject, ISch_Lib, IServerDocument, IServerDocumentView
    {
        public readonly List<SchComponent> Components = new List<SchComponent>();

        public SchLibDocument() : base(TObjectId.eSchComponent)
        {
        }

        public SchComponent CurrentComponent { get; set; }

        public override IEnumerable<SchObject> Walk()
        {
            return Components.SelectMany(m => new SchObject[] { m }.Concat(m.Walk()));
        }

        public string GetKind()
        {
            return "SCHLIB";
        }

        public IServerDocument GetOwnerDocument()
        {
            return this;
        }

        public TUnitSystem GetState_UnitSystem()
        {
            // Always imperial in this stub, unlike Altium, which returns the document's own unit
            // system.
            return TUnitSystem.eImperial;
        }

        public ISch_Component GetState_Current_SchComponent()
        {
            return CurrentComponent;
        }

        public void SetState_Current_SchComponent(ISch_Component component)
        {
            CurrentComponent = (SchComponent) component;
        }

        public void AddSchComponent(ISch_Component component)
        {
            Components.Add((SchComponent) component);
        }

        public int GetState_CurrentSchComponentPartId()
        {
            return CurrentComponent == null ? 0 : CurrentComponent.CurrentPartId;
        }

        public void SetState_CurrentSchComponentPartId(int partId)
        {
            if (CurrentComponent != null)
            {
                CurrentComponent.CurrentPartId = partId;
            }
        }

        public ISch_Iterator SchLibIterator_Create()
        {
            return SchIterator_Create();
        }

        /// <summary>
        /// Copies nothing in this stub. In Altium it moves the components' primitives between the
        /// library and its editor.
        /// </summary>
        public void TransferComponentsPrimitivesBackFromEditor()
        {
        }

        public void TransferComponentsPrimitivesToEditor()
        {
        }

        /// <summary>
        /// Does nothing here, where Altium repaints the document.
        /// </summary>
        public void GraphicallyInvalidate()
        {
        }
    }

    /// <summary>Records the objects registered with it.</summary>
    public class RobotManager : ISch_RobotManager
    {
        public readonly List<object> Registered = new List<object>();

        public void SendMessage(object source, object destination, int message, object data)
        {
            // Only the data argument is recorded. Source, destination and message are ignored,
            // unlike Altium's robot manager, which passes the message on to the server.
            Registered.Add(data);
        }
    }

    /// <summary>Measures text with a fixed character width.</summary>
    public class DocumentPainter : IDocumentPainterView
    {
        public const int CharacterWidth = 500000;

        public void GetStringMaxMin(Point location, string text, int fontId, out Rect rect)
        {
            // The font is ignored: the Rect gets the location's X plus 500000 for each character,
            // so "VCC" at X 0 gives 1500000. Altium measures with the font. Null text counts as no
            // characters.
            rect = new Rect(location.GetX() + (text ?? string.Empty).Length * CharacterWidth);
        }
    }

    /// <summary>The schematic server: makes objects and hands over the current document.</summary>
    public class SchServer : ISch_ServerInterface
    {
        public const int DefaultPinLength = 3000000;

        public SchServer(SchLibDocument document)
        {
            Document = document;
        }

        public SchLibDocument Document { get; set; }

        public RobotManager RobotManager { get; } = new RobotManager();

        public ISch_BasicContainer SchObjectFactory(TObjectId objectId, TObjectCreationMode creationMode)
        {
            switch (objectId)
            {
                case TObjectId.eSchComponent:
                    return new SchComponent();
                case TObjectId.eSchPin:
                    return new SchPin { PinLength = DefaultPinLength, DesignatorFontId = 1 };
                default:
                    return new SchRectangle { AreaColor = 0xB0FFFF, Color = 0x80 };
            }
        }

        /// <summary>
        /// The unit system is ignored, and objects get the same fixed defaults as from
        /// SchObjectFactory.
        /// </summary>
        public ISch_BasicContainer SchObjectFactoryBySettings(TObjectId objectId, TUnitSystem unitSystem)
        {
            return SchObjectFactory(objectId, TObjectCreationMode.eCreateDefault);
        }

        public ISch_Document GetCurrentSchDocument()
        {
            return Document;
        }

        public IDocumentPainterView CreateDocumentPainter()
        {
            return new DocumentPainter();
        }

        public ISch_RobotManager GetState_RobotManager()
        {
            return RobotManager;
        }
    }
}
