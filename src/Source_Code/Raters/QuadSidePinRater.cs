/*
 * Spreads pins counter-clockwise around four sides by designator. Pins start on the left, then go
 * to the bottom, then the right, and the remainder go on top.
 */
using System;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    public class QuadSidePinRater : PinRaterBase
    {
        private readonly int left;
        private readonly int bottom;
        private readonly int right;

        public QuadSidePinRater(int pinNumber) : base(pinNumber)
        {
            // Each field is a cumulative upper designator bound, not a side count. With 10 pins,
            // left is ceil(10/4) = 3 and bottom is ceil(7/3) + 3 = 6. Right is ceil(4/2) + 6 = 8,
            // so 9–10 fall on top.
            left = (int) Math.Ceiling(pinNumber/4m);
            bottom = (int)Math.Ceiling((pinNumber - left) / 3m) + left;
            right = (int) Math.Ceiling((pinNumber - bottom)/2m) + bottom;
        }

        protected override Sides ComputePinSide(int designator)
        {
            if (left >= designator)
                return Sides.Left;
            if(bottom >= designator)
                return Sides.Bottom;
            if(right < designator)
                return Sides.Top;
            return Sides.Right;
        }
    }
}
