/*
 * A RelativeLayout that draws a rectangular outline inset by its own margin values. It also draws
 * two vertical ticks, one from the top edge and one from the bottom edge, and a short horizontal
 * dash through the centre. The paint is set up once in the constructor, and OnDraw works out every
 * coordinate again from the current size on each pass.
 */
using Android.Content;
using Android.Util;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;

namespace VelvoVia.Droid
{
    [Register("com/dalvetec/velvovia/droid/TimeDisplayLayout")]
    public class TimeDisplayLayout : RelativeLayout
    {
        Paint linePaint;
        Color backColor;
        Color lineColor;

        public TimeDisplayLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // ViewGroups skip OnDraw by default; without this call none of the lines would be
            // drawn.
            SetWillNotDraw(false);
            backColor = new Color(CommonStyleGuide.BackgroundGreenColor.ARGB);
            lineColor = new Color(CommonStyleGuide.DefaultColor.ARGB);
            linePaint = new Paint(PaintFlags.AntiAlias);
            linePaint.Color = lineColor;
            linePaint.StrokeWidth = 2;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The cast requires margin-capable layout parameters from the parent, otherwise it
            // throws; the view's own margins are then used as insets inside its bounds.
            var param = (MarginLayoutParams)LayoutParameters;

            var leftCoord = param.LeftMargin;
            var topCoord = param.TopMargin;
            var bottomCoord = Height - param.BottomMargin;
            var rightCoord = Width - param.RightMargin;

            canvas.DrawLine(leftCoord, topCoord, rightCoord, topCoord, linePaint);
            canvas.DrawLine(leftCoord, topCoord, leftCoord, bottomCoord, linePaint);
            canvas.DrawLine(rightCoord, bottomCoord, rightCoord, topCoord, linePaint);
            canvas.DrawLine(rightCoord, bottomCoord, leftCoord, bottomCoord, linePaint);

            var centerX = (rightCoord - leftCoord) / 2 + leftCoord;
            var centerY = (bottomCoord - topCoord) / 2 + topCoord;
            // The ticks reach a third of the height from each edge, with 2 px added towards the
            // centre. For top 0 and bottom 90: topY = 30 - 2 = 28, bottomY = 60 + 2 = 62 and
            // centerY = 45, and the dash spans centerX ± 14.
            var topY = (bottomCoord - topCoord) / 3 + topCoord - 2;
            var bottomY = (int)((bottomCoord - topCoord) * (2f / 3)) + topCoord + 2;
            var leftX = centerX - 14;
            var rightX = centerX + 14;

            canvas.DrawLine(centerX, topCoord, centerX, topY, linePaint);
            canvas.DrawLine(centerX, bottomY, centerX, bottomCoord, linePaint);
            canvas.DrawLine(leftX, centerY, rightX, centerY, linePaint);
        }
    }
}
