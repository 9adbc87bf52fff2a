using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    /// <summary>
    ///     Tells the side of each pin for a layout style.
    /// </summary>
    public abstract class PinRaterBase
    {
        protected PinRaterBase(int pinNumber)
        {
        }

        public Sides GetPinSide(int position)
        {
            return ComputePinSide(position);
        }

        protected abstract Sides ComputePinSide(int designator);
    }
}
