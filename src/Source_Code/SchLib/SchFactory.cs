/*
 * Builds schematic objects through the server interface, using its default settings for the chosen
 * unit system. Pin and rectangle coordinates come from a CalcEngine. The constructor creates one
 * sample pin just to read the default designator font id and pin length. CalcEngine then reads
 * those values back through GetPinCustomFontId and GetPinLength, so the factory must exist before
 * the engine. CreatePin maps a model pin onto a server pin. AddOrUpdateRect reuses the body
 * rectangle of the component's current part, or creates one and attaches it.
 */
using System;
using DXP;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Model;
using SchLibGenerationTool.Source_Code.SchLib;
using SCH;

namespace SchLibGenerationTool.SchLib
{
    public class SchFactory
    {
        private readonly ISch_ServerInterface server;
        private readonly int customFontId;
        private readonly int pinLength;
        private readonly TUnitSystem unitSystem;

        /// <summary>
        /// Конструктор фабрики
        /// </summary>
        /// <param name="server">Серверный интерфейс</param>
        /// <param name="unitSystem">Установленная единица измерения</param>
        public SchFactory(ISch_ServerInterface server, TUnitSystem unitSystem)
        {
            this.unitSystem = unitSystem;
            this.server = server;
            // The sample pin is only read from and is not added to any component.
            var pin = CreatrPin(unitSystem);
            customFontId = pin.GetState_Designator_CustomFontID();
            pinLength = pin.GetState_PinLength();
        }

        /// <summary>
        /// Получает текущий компонент
        /// </summary>
        /// <param name="currentLib">Активная библиотека</param>
        /// <returns></returns>
        public ISch_Component GetComponent(ISch_Lib currentLib)
        {
            var component = currentLib.GetState_Current_SchComponent();
            return component;
        }

        /// <summary>
        /// Создает компонент
        /// </summary>
        /// <returns></returns>
        public ISch_Component CreateComponent()
        {
            // New components start on part 1 in display mode 0; AddOrUpdateRect copies both onto a
            // rectangle it registers.
            var component = (ISch_Component) server.SchObjectFactory(TObjectId.eSchComponent,
                TObjectCreationMode.eCreateDefault);
            component.SetState_CurrentPartID(1);
            component.SetState_DisplayMode(0);
            return component;
        }

        /// <summary>
        /// Создает и настраивает пин
        /// </summary>
        /// <param name="pin">Данные о создаваемом пине</param>
        /// <param name="engine">Движок вычислений</param>
        /// <returns></returns>
        public ISch_Pin CreatePin(Pin pin, CalcEngine engine)
        {
            if (pin == null)
                throw new ArgumentNullException(nameof(pin));

            if (engine == null)
                throw new ArgumentNullException(nameof(engine));

            // The pin is returned unattached, so adding it to a component is left to the caller. A
            // pin the engine did not lay out gets the shifted origin.
            var sPin = CreatrPin(unitSystem);
            var position = engine.GetPinPosition(pin);
            sPin.SetState_Location(new Point(position));
            sPin.SetState_Orientation((int) pin.Side.ConvertOrientation());
            sPin.SetState_Designator(pin.Designator);
            sPin.SetState_Description(pin.Description);
            sPin.SetState_Name(pin.DisplayName);
            sPin.SetState_Electrical(pin.ElectricalType);
            return sPin;
        }

        /// <summary>
        /// Добавляет или обновляет область компонента
        /// </summary>
        /// <param name="component">Текущий компонент</param>
        /// <param name="engine">Движок вычислений</param>
        /// <returns></returns>
        public ISch_Rectangle AddOrUpdateRect(ISch_Component component, CalcEngine engine)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            if (engine == null)
                throw new ArgumentNullException(nameof(engine));

            bool shouldRegister = false;
            var rect = FindRect(component);
            if (rect == null)
            {
                // ReSharper disable once RedundantCast
                rect = (ISch_Rectangle) SchObjectFactory<ISch_Rectangle>(TObjectId.eSchRectangle);
                shouldRegister = true;
            }
            else
            {
                // ReSharper disable once RedundantCast
                var blueprint = (ISch_Rectangle) SchObjectFactory<ISch_Rectangle>(TObjectId.eSchRectangle);
                rect.SetState_AreaColor(blueprint.GetState_AreaColor());
                rect.SetState_Color(blueprint.GetState_Color());
            }

            // Both corners are reset from the engine on every call, whether the rectangle is new
            // or reused.
            rect.SetState_Location(new Point(engine.GetComponentStartPosition()));
            rect.SetState_Corner(new Point(engine.GetComponentEndPosition()));

            // Only a new rectangle needs its owner part and display mode set and needs adding; a
            // reused one was found by matching the current part.
            if (shouldRegister)
            {
                rect.SetState_OwnerPartId(component.GetState_CurrentPartID());
                rect.SetState_OwnerPartDisplayMode(component.GetState_DisplayMode());
                component.AddSchObject(rect);
            }

            return rect;
        }

        public int GetPinCustomFontId()
        {
            return customFontId;
        }

        public int GetPinLength()
        {
            return pinLength;
        }

        private ISch_Pin CreatrPin(TUnitSystem unitSystem)
        {
            // ReSharper disable once RedundantCast
            return (ISch_Pin) SchObjectFactory<ISch_Pin>(TObjectId.eSchPin);
        }

        /// <summary>
        /// Returns a rectangle whose owner part id equals the component's current part, or null
        /// when none matches; null entries are skipped.
        /// </summary>
        private ISch_Rectangle FindRect(ISch_Component component)
        {
            ISch_Rectangle result = null;

            component.ItemAction<ISch_Rectangle>(TObjectId.eSchRectangle, rect =>
            {
                if (rect == null || rect.GetState_OwnerPartId() != component.GetState_CurrentPartID())
                    return false;

                result = rect;
                return true;
            });

            return result;
        }

        /// <summary>
        /// The result is cast to T, so an object of another type from the server raises
        /// InvalidCastException here.
        /// </summary>
        private T SchObjectFactory<T>(TObjectId objectId) where T : ISch_BasicContainer
        {
            return (T) server.SchObjectFactoryBySettings(objectId, unitSystem);
        }
    }
}
