/*
 * Splits pins into two columns: designators up to half the pin count, rounded up, go on the left
 * and the rest on the right, so 7 pins give 1–4 left and 5–7 right.
 */
using System;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    public class DualInLinePinRater : PinRaterBase
    {
        private readonly int half;

        public DualInLinePinRater(int pinNumber) : base(pinNumber)
        {
            half = (int) Math.Ceiling(pinNumber/2m);
        }

        protected override Sides ComputePinSide(int designator)
        {
            if (half < designator)
                return Sides.Right;
            return Sides.Left;
        }
    }
}
