/*
 * Puts every pin on the left side whatever its designator or the pin count, giving one column.
 */
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    public class SingleInLinePinRater : PinRaterBase
    {
        public SingleInLinePinRater(int pinNumber) : base(pinNumber)
        {
        }

        protected override Sides ComputePinSide(int designator)
        {
            return Sides.Left;
        }
    }
}
