/*
 * Alternates sides by number: odd designators go Left and even ones go Right, e.g. 3 Left and 4
 * Right; a negative odd number gives -1 and goes Right.
 */
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    public class ConnectorZigZagPinRater : PinRaterBase
    {
        public ConnectorZigZagPinRater(int pinNumber) : base(pinNumber)
        {
        }

        protected override Sides ComputePinSide(int designator)
        {
            return designator % 2 == 1 ? Sides.Left : Sides.Right;
        }
    }
}
