/*
 * Picks the side rater for a layout style; Connector shares the dual in-line rater with
 * DualInLine.
 */
using System;
using SchLibGenerationTool.Model;

namespace SchLibGenerationTool.Raters
{
    public static class PinRaterFactory
    {
        public static PinRaterBase Create(PinLayoutStyles style, int pinNumber)
        {
            switch (style)
            {
                case PinLayoutStyles.SingleInLine:
                    return new SingleInLinePinRater(pinNumber);
                case PinLayoutStyles.DualInLine:
                case PinLayoutStyles.Connector:
                    return new DualInLinePinRater(pinNumber);
                case PinLayoutStyles.QuadSide:
                    return new QuadSidePinRater(pinNumber);
                case PinLayoutStyles.ConnectorZigZag:
                    return new ConnectorZigZagPinRater(pinNumber);
                default:
                    // Manual and any undefined value have no rater and throw here.
                    throw new ArgumentOutOfRangeException(string.Format("PinLayoutStyles has no rater for {0}", style));
            }
        }
    }
}
