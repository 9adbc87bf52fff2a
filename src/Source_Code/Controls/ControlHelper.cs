using System.Drawing;

namespace SchLibGenerationTool.Controls
{
    public static class ControlHelper
    {
        /// <summary>
        ///     Draws a drop-down arrow in the middle of the bounds, greyed when disabled.
        /// </summary>
        public static void DrawArrow(Graphics graphics, Rectangle bounds, bool enabled)
        {
            var x = bounds.Left + bounds.Width / 2;
            var y = bounds.Top + bounds.Height / 2;
            var arrow = new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
            using (var brush = new SolidBrush(enabled ? SystemColors.ControlText : SystemColors.GrayText))
            {
                graphics.FillPolygon(brush, arrow);
            }
        }
    }
}
