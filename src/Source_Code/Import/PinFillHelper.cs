/*
 * Writes one text value into the matching property of a Pin. Text properties take the value as
 * given. ElectricalType and Side are parsed by case-insensitive enum name, and they leave the pin
 * unchanged and report false when the text matches none of the names.
 */
using System;
using System.Linq;
using EDP;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Model;

namespace SchLibGenerationTool.Import
{
    public static class PinFillHelper
    {
        /// <summary>
        ///     Sets a property of a pin from text.
        /// </summary>
        /// <returns>False when the text is no value of the property, or the property is unknown.</returns>
        public static bool SetPinValue(Pin pin, PinProperty property, string value)
        {
            switch (property)
            {
                // Position is accepted but not written, so the pin keeps its own position.
                case PinProperty.Position:
                    return true;
                case PinProperty.GroupName:
                    pin.GroupName = value;
                    return true;
                case PinProperty.Designator:
                    pin.Designator = value;
                    return true;
                case PinProperty.DisplayName:
                    pin.DisplayName = value;
                    return true;
                case PinProperty.Description:
                    pin.Description = value;
                    return true;
                case PinProperty.ElectricalType:
                    TPinElectrical electricalType;
                    if (!TryParseName(value, out electricalType))
                    {
                        return false;
                    }

                    pin.ElectricalType = electricalType;
                    return true;
                case PinProperty.Side:
                    Sides side;
                    if (!TryParseName(value, out side))
                    {
                        return false;
                    }

                    pin.Side = side;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches the declared name ignoring case before parsing, so numeric text such as "1",
        /// which Enum.TryParse alone would accept, fails here; e.g. "left" finds "Left" and yields
        /// Sides.Left.
        /// </summary>
        private static bool TryParseName<T>(string value, out T result) where T : struct
        {
            result = default(T);
            var name = Enum.GetNames(typeof(T)).FirstOrDefault(m => string.Equals(m, value, StringComparison.OrdinalIgnoreCase));
            return name != null && Enum.TryParse(name, out result);
        }
    }
}
