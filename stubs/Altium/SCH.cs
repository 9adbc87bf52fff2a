// Stand-in for Altium Designer's SCH API: the types and interfaces the plug-in and the stand-in
// host call, and nothing else. SchObjects.cs holds the plain in-memory objects behind them.
using System.Collections.Generic;
using DXP;
using EDP;

namespace SCH
{
    /// <summary>
    /// Declares the contracts the plug-in uses for schematic libraries: object kinds, rotation
    /// steps, containers walked through filtered iterators, the library, component, pin and
    /// rectangle states, and a server that creates objects and hands over the current document.
    /// Only TObjectSet has behaviour, as a hash set of object kinds. GlobalVars.SchServer holds
    /// whatever server was assigned and is null until then.
    /// </summary>
    public enum TObjectId
    {
        eSchComponent,
        eSchPin,
        eSchRectangle,
        ePin = eSchPin
    }

    public class TObjectSet : HashSet<TObjectId>
    {
    }

    public enum TObjectCreationMode
    {
        eCreateDefault
    }

    public enum TRotationBy90
    {
        eRotate0,
        eRotate90,
        eRotate180,
        eRotate270
    }

    public static class GlobalVars
    {
        public static ISch_ServerInterface SchServer { get; set; }
    }

    public interface ISch_BasicContainer
    {
        ISch_Iterator SchIterator_Create();

        void SchIterator_Destroy(ref ISch_Iterator iterator);
    }

    public interface ISch_Iterator
    {
        void SetState_IterationDepth(int depth);

        void AddFilter_ObjectSet(TObjectSet objectSet);

        ISch_BasicContainer FirstSchObject();

        ISch_BasicContainer NextSchObject();
    }

    public interface ISch_Document : ISch_BasicContainer
    {
    }

    public interface ISch_Lib : ISch_Document
    {
        TUnitSystem GetState_UnitSystem();

        ISch_Component GetState_Current_SchComponent();

        void SetState_Current_SchComponent(ISch_Component component);

        void AddSchComponent(ISch_Component component);

        int GetState_CurrentSchComponentPartId();

        void SetState_CurrentSchComponentPartId(int partId);

        ISch_Iterator SchLibIterator_Create();

        void TransferComponentsPrimitivesBackFromEditor();

        void TransferComponentsPrimitivesToEditor();

        void GraphicallyInvalidate();
    }

    public interface ISch_Component : ISch_BasicContainer
    {
        int GetState_CurrentPartID();

        void SetState_CurrentPartID(int partId);

        int GetState_DisplayMode();

        void SetState_DisplayMode(int displayMode);

        int GetState_PartCountNoPart0();

        void AddPart();

        void AddSchObject(ISch_BasicContainer schObject);
    }

    public interface ISch_Pin : ISch_BasicContainer
    {
        int GetState_Designator_CustomFontID();

        int GetState_PinLength();

        Point GetState_Location();

        void SetState_Location(Point location);

        TRotationBy90 GetState_Orientation();

        void SetState_Orientation(int orientation);

        string GetState_Designator();

        void SetState_Designator(string designator);

        string GetState_Name();

        void SetState_Name(string name);

        string GetState_Description();

        void SetState_Description(string description);

        TPinElectrical GetState_Electrical();

        void SetState_Electrical(TPinElectrical electrical);

        int GetState_OwnerPartId();

        void SetState_OwnerPartId(int partId);

        void SetState_OwnerPartDisplayMode(int displayMode);

        ISch_Component OwnerSchComponent();
    }

    public interface ISch_Rectangle : ISch_BasicContainer
    {
        int GetState_AreaColor();

        void SetState_AreaColor(int color);

        int GetState_Color();

        void SetState_Color(int color);

        Point GetState_Location();

        void SetState_Location(Point location);

        void SetState_Corner(Point corner);

        int GetState_OwnerPartId();

        void SetState_OwnerPartId(int partId);

        void SetState_OwnerPartDisplayMode(int displayMode);
    }

    public interface ISch_RobotManager
    {
        void SendMessage(object source, object destination, int message, object data);
    }

    public interface IDocumentPainterView
    {
        void GetStringMaxMin(Point location, string text, int fontId, out Rect rect);
    }

    public interface ISch_ServerInterface
    {
        ISch_BasicContainer SchObjectFactory(TObjectId objectId, TObjectCreationMode creationMode);

        ISch_BasicContainer SchObjectFactoryBySettings(TObjectId objectId, TUnitSystem unitSystem);

        ISch_Document GetCurrentSchDocument();

        IDocumentPainterView CreateDocumentPainter();

        ISch_RobotManager GetState_RobotManager();
    }
}
