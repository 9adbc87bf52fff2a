/*
 * Computes a schematic symbol's body rectangle and every pin location from pin names, sides and
 * ordering, all in one constructor pass. It measures the widest name per side first, since those
 * widths pad the body and fix the start corner. Then it walks each side's pins to record every
 * pin's offset along its edge and to size the body. From that it derives the end corner, and
 * finally turns each offset into an absolute point. The getters read these results back, adding
 * whatever offset was last given to AddShift. The end corner has a smaller Y than the start, so
 * the body extends downward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DXP;
using SchLibGenerationTool.Model;
using SchLibGenerationTool.Source_Code.Model;
using SchLibGenerationTool.SchLib;
using SCH;
using Point = DXP.Point;

namespace SchLibGenerationTool.Source_Code.SchLib
{
    public class CalcEngine
    {
        /// <summary>
        /// Pin pitch: neighbouring pins on a side are one Step apart, and one empty Step is kept
        /// before the first pin and after the last.
        /// </summary>
        private const int Step = 1000000;

        private const int MinWidth = Step*2;

        // ReSharper disable once RedundantNameQualifier
        private static readonly SPoint EmptyPoint = new SPoint();

        private const int MinHeight = Step*2;

        private readonly SchFactory factory;

        /// <summary>
        /// Start corner of the body: X equals one pin length, and Y is one Step plus the widest
        /// top-side name.
        /// </summary>
        private readonly SPoint defaultPosition;

        /// <summary>
        /// Signed offset of each pin along its edge, keyed by pin Id and filled during the span
        /// calculations; left and top offsets are negative.
        /// </summary>
        private readonly Dictionary<Guid, int> pinsShifts = new Dictionary<Guid, int>();

        /// <summary>
        /// Absolute positions before the shift is applied, keyed by pin Id and filled once by
        /// CalcPinsPosition.
        /// </summary>
        private readonly Dictionary<Guid, SPoint> pinsPositions = new Dictionary<Guid, SPoint>();

        private SPoint endPosition;

        /// <summary>
        /// Widest display name per side, rounded up to a multiple of Step/100; these widths are
        /// added to the body's width and height.
        /// </summary>
        private int leftMaxText;

        private int rightMaxText;

        private int topMaxText;

        private int bottomMaxText;

        // ReSharper disable once RedundantNameQualifier
        private Size shift = Size.Empty;

        public CalcEngine(PinsInfo pinsInfo, IDocumentPainterView documentPainterView, SchFactory factory)
        {
            if (pinsInfo == null)
                throw new ArgumentNullException(nameof(pinsInfo));

            if (documentPainterView == null)
                throw new ArgumentNullException(nameof(documentPainterView));

            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            this.factory = factory;

            // Order matters. defaultPosition needs topMaxText, and the two span calculations fill
            // pinsShifts. CalcEndPosition needs the text widths and defaultPosition, and
            // CalcPinsPosition needs all of them.
            CalcMaxText(pinsInfo, documentPainterView);

            defaultPosition = new SPoint()
            {
                X = factory.GetPinLength(),
                Y = Step + topMaxText
            };

            int componentHeight = CalcPinsHeight(pinsInfo);
            int componentWidth = CalcPinsWidth(pinsInfo);

            endPosition = CalcEndPosition(componentWidth, componentHeight, pinsInfo);

            CalcPinsPosition(pinsInfo);
        }

        public SPoint GetComponentStartPosition()
        {
            return ApplyShift(defaultPosition);
        }

        public SPoint GetComponentEndPosition()
        {
            return ApplyShift(endPosition);
        }

        public SPoint GetPinPosition(Pin pin)
        {
            if (pin == null)
                throw new ArgumentNullException(nameof(pin));

            // A pin the constructor did not lay out gets the origin, still offset by the current
            // shift.
            if (pinsPositions.ContainsKey(pin.Id))
            {
                return ApplyShift(pinsPositions[pin.Id]);
            }

            return ApplyShift(EmptyPoint);
        }

        /// <summary>
        /// Replaces any earlier shift rather than adding to it, and affects only getter calls made
        /// afterwards.
        /// </summary>
        public void AddShift(Size shift)
        {
            this.shift = shift;
        }

        /// <summary>
        /// Rounds up to the next multiple of minLength, so Round(1234567, 10000) gives 1240000.
        /// Exact multiples and negative values come back unchanged, and a zero minLength throws
        /// DivideByZeroException.
        /// </summary>
        private static int Round(int value, int minLength)
        {
            int remainder = value%minLength;
            if (remainder > 0)
                value += minLength - remainder;
            return value;
        }

        /// <summary>
        /// Connector layouts place right-side pins from the top edge downward; every other layout
        /// stacks them upward from the bottom edge.
        /// </summary>
        private static bool IsRightFromTop(PinsInfo pinsInfo)
        {
            // ReSharper disable once ConvertSwitchStatementToSwitchExpression
            switch (pinsInfo.PinLayoutStyle)
            {
                case PinLayoutStyles.Connector:
                case PinLayoutStyles.ConnectorZigZag:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Orders one side's pins by Position, or by GroupName then Position when groups are used,
        /// so each group stays contiguous; a null pin list yields an empty list.
        /// </summary>
        private static List<Pin> GetPinsBySide(PinsInfo pinsInfo, Sides side)
        {
            if (pinsInfo.Pins == null)
                return new List<Pin>();

            var temp = pinsInfo.Pins.Where(m => m.Side == side);
            if (pinsInfo.UseGroups)
            {
                return temp
                    .OrderBy(m => m.GroupName)
                    .ThenBy(m => m.Position)
                    .ToList();
            }
            return temp.OrderBy(m => m.Position).ToList();
        }

        /// <summary>
        /// Measures the text at the origin in the pin font and takes the right edge of the
        /// resulting box as its width.
        /// </summary>
        private static int GetTextSize(string text, IDocumentPainterView documentPainterView, int customFontId, Point location)
        {
            documentPainterView.GetStringMaxMin(location, text, customFontId, out var size);
            return size.GetX2();
        }

        private void CalcPinsPosition(PinsInfo pinsInfo)
        {
            if (pinsInfo.Pins == null)
                return;

            foreach (var pin in pinsInfo.Pins)
            {
                // Every pin has a shift here because the constructor ran CalcShiftPins for all
                // four sides; a pin on any other side already threw in CalcMaxText, and duplicate
                // Ids make the Add below throw.
                int shift = pinsShifts[pin.Id];
                var position = EmptyPoint;

                // Example with no names: defaultPosition.Y is Step, so the first left pin, shift
                // -Step, lands at Y 0. Bottom pins run rightward from the left edge past the left
                // names. Top pins run leftward from the right edge inside the right names.
                switch (pin.Side)
                {
                    case Sides.Bottom:
                        position.X = defaultPosition.X + leftMaxText + shift;
                        position.Y = endPosition.Y;
                        break;
                    case Sides.Right:
                        position.X = endPosition.X;
                        // Right pins start one name width inside either the top or the bottom
                        // edge, with the shift's sign set to match in CalcPinsHeight.
                        if (IsRightFromTop(pinsInfo))
                            position.Y = defaultPosition.Y - topMaxText + shift;
                        else
                            position.Y = endPosition.Y + bottomMaxText + shift;
                        break;
                    case Sides.Top:
                        position.X = endPosition.X - rightMaxText + shift;
                        position.Y = defaultPosition.Y;
                        break;
                    case Sides.Left:
                        position.X = defaultPosition.X;
                        position.Y = defaultPosition.Y + shift - topMaxText;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(string.Format("Sides does not contain {0}", pin.Side));
                }

                pinsPositions.Add(pin.Id, position);
            }
        }

        private void CalcMaxText(PinsInfo pinsInfo, IDocumentPainterView documentPainterView)
        {
            int customFontId = factory.GetPinCustomFontId();
            var location = new Point();

            if (pinsInfo.Pins != null)
            {
                foreach (var pin in pinsInfo.Pins)
                {
                    int displayNameSize = GetTextSize(pin.DisplayName, documentPainterView, customFontId, location);

                    // ReSharper disable once SwitchStatementMissingSomeCases
                    switch (pin.Side)
                    {
                        case Sides.Bottom:
                            if (bottomMaxText < displayNameSize)
                                bottomMaxText = displayNameSize;
                            break;
                        case Sides.Right:
                            if (rightMaxText < displayNameSize)
                                rightMaxText = displayNameSize;
                            break;
                        case Sides.Top:
                            if (topMaxText < displayNameSize)
                                topMaxText = displayNameSize;
                            break;
                        case Sides.Left:
                            if (leftMaxText < displayNameSize)
                                leftMaxText = displayNameSize;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(string.Format("Sides does not contain {0}",
                                pin.Side));
                    }
                }
            }

            // Step/100 is 10000, so every side width becomes a multiple of 10000.
            leftMaxText = Round(leftMaxText, Step/100);
            rightMaxText = Round(rightMaxText, Step/100);
            topMaxText = Round(topMaxText, Step/100);
            bottomMaxText = Round(bottomMaxText, Step/100);
        }

        /// <summary>
        /// Width comes from the longer of the bottom and top spans; the top uses a negative step
        /// because top pins run leftward from the right edge.
        /// </summary>
        private int CalcPinsWidth(PinsInfo pinsInfo)
        {
            int result = CalcShiftPins(pinsInfo, Sides.Bottom, Step);

            int temp = CalcShiftPins(pinsInfo, Sides.Top, -Step);
            if (result < temp)
                result = temp;

            return result;
        }

        /// <summary>
        /// Left pins run down from the top, hence -Step; right pins run down or up depending on
        /// IsRightFromTop.
        /// </summary>
        private int CalcPinsHeight(PinsInfo pinsInfo)
        {
            int result = CalcShiftPins(pinsInfo, Sides.Left, -Step);

            int temp = IsRightFromTop(pinsInfo) ? -Step : Step ;
            temp = CalcShiftPins(pinsInfo, Sides.Right, temp);

            if (result < temp)
                result = temp;

            return result;
        }

        /// <summary>
        /// Adds step for each pin in side order, or twice step when the group changes after the
        /// first pin, and records each running total as that pin's shift. With step -Step and
        /// groups A, A, B the shifts are -1, -2 and -4 Steps. One closing step then gives a span of
        /// 5 Steps, and an empty side returns 0.
        /// </summary>
        private int CalcShiftPins(PinsInfo pinsInfo, Sides side, int step)
        {
            // ReSharper disable once RedundantAssignment
            var pins = GetPinsBySide(pinsInfo, side);

            int result = 0;
            string groupName = string.Empty;

            for (int i = 0; i < pins.Count; i++)
            {
                var pin = pins[i];

                if (pinsInfo.UseGroups)
                {
                    if (string.Equals(groupName, pin.GroupName))
                    {
                        result += step;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            result += step;
                        }
                        else
                        {
                            result += step*2;
                        }

                        groupName = pin.GroupName;

                    }
                }
                else
                {
                    result += step;
                }

                AddPinPosition(pin, result);
            }

            if (result != 0)
            {
                result += step;
                result = Math.Abs(result);
            }

            return Math.Abs(result);
        }

        /// <summary>
        /// Keeps the first shift recorded for an Id and ignores later ones.
        /// </summary>
        private void AddPinPosition(Pin pin, int shift)
        {
            if (pinsShifts.ContainsKey(pin.Id))
                return;

            pinsShifts.Add(pin.Id, shift);
        }

        /// <summary>
        /// Empty sides count as the minimum span. Height is top names plus span plus bottom names,
        /// and width is left names plus span plus right names, each at least two Steps.
        /// </summary>
        private SPoint CalcEndPosition(int pinsWidth, int pinsHeight, PinsInfo pinsInfo)
        {
            int width = MinWidth;
            int height = MinHeight;

            if (pinsHeight == 0)
                pinsHeight = MinHeight;

            if (pinsWidth == 0)
                pinsWidth = MinWidth;

            int tempHeight = topMaxText + pinsHeight + bottomMaxText;
            if (height < tempHeight)
                height = tempHeight;

            int tempWidth = leftMaxText + pinsWidth + rightMaxText;
            if (width < tempWidth)
                width = tempWidth;

            // For snap correction
            int pinLength = factory.GetPinLength();

            // With right or bottom pins present, width or height is rounded up to a multiple of
            // pin length. For example, 4,560,000 with a pin length of 3,000,000 becomes 6,000,000,
            // so those pins sit a pin-length multiple from the start corner.
            if (pinsInfo.Pins != null)
            {
                if (pinsInfo.Pins.Any(m => m.Side == Sides.Right))
                    width = Round(width, pinLength);

                if (pinsInfo.Pins.Any(m => m.Side == Sides.Bottom))
                    height = Round(height, pinLength);
            }

            return new SPoint()
            {
                X = defaultPosition.X + width,
                Y = defaultPosition.Y - height
            };
        }

        /// <summary>
        /// Adds the current shift to the point; with no shift set, the point is returned as given.
        /// </summary>
        private SPoint ApplyShift(SPoint point)
        {
            if (shift == Size.Empty)
            {
                return point;
            }

            point.X += shift.Width;
            point.Y += shift.Height;

            return point;
        }
    }
}
