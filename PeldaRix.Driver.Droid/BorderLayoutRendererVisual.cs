/*
 * Builds a rounded background for a TkBorderLayout view from Android GradientDrawables and sets
 * padding so content sits inside the stroke. A second helper clips a canvas to the rounded padded
 * area.
 */
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PeldaRix.Driver.Droid
{
    public static class BorderLayoutRendererVisual
    {
        public static void UpdateBackground(TkBorderLayout border, Android.Views.View view)
        {
            // No border once the renderer has been detached from its element.
            if (border == null) return;
            Thickness stroke = border.StrokeThickness;
            Android.Content.Context context = view.Context;
            GradientDrawable strokeDrawable = null;

            // HorizontalThickness is Left+Right and VerticalThickness Top+Bottom, so any positive
            // side adds a stroke layer.
            if (stroke.HorizontalThickness + stroke.VerticalThickness > 0)
            {
                strokeDrawable = new GradientDrawable();
                strokeDrawable.SetColor(border.BackgroundColor.ToAndroid());
                // The stroke width is one value for all sides: the thickest side, e.g.
                // Thickness(1,2,3,4) gives 4 units, converted to pixels.
                strokeDrawable.SetStroke((int)(context.ToPixels(stroke.ThickestSide())), border.Stroke.ToAndroid());
                strokeDrawable.SetCornerRadius((float)border.CornerRadius);
            }

            GradientDrawable backgroundDrawable = new GradientDrawable();
            backgroundDrawable.SetColor(border.BackgroundColor.ToAndroid());
            backgroundDrawable.SetCornerRadius((float)border.CornerRadius);

            if (strokeDrawable != null)
            {
                LayerDrawable layerDrawable = new LayerDrawable(new Drawable[] { strokeDrawable, backgroundDrawable });
                // The background layer covers the stroke layer except the inset margins, so, with
                // stroke (1,2,3,4), 1, 2, 3 and 4 units of stroke show on left, top, right and
                // bottom.
                layerDrawable.SetLayerInset(1,                                                 // Inset the middle layer
                    (int)context.ToPixels(stroke.Left),   (int)context.ToPixels(stroke.Top),   // ...by the stroke's Thickness
                    (int)context.ToPixels(stroke.Right),  (int)context.ToPixels(stroke.Bottom));
                view.Background = layerDrawable;
           }
            else
            {
                view.Background = backgroundDrawable;
            }
            // Padding adds stroke and element padding per side, e.g. stroke 2 plus padding 4 gives
            // 6 units, converted to pixels.
            view.SetPadding(
                (int)context.ToPixels(stroke.Left + border.Padding.Left),
                (int)context.ToPixels(stroke.Top + border.Padding.Top),
                (int)context.ToPixels(stroke.Right + border.Padding.Right),
                (int)context.ToPixels(stroke.Bottom + border.Padding.Bottom));
        }

        private static double ThickestSide(this Thickness t)
        {
            return new double[] { t.Left, t.Top, t.Right, t.Bottom }.Max();
        }

        public static void SetClipPath(this BorderLayoutRenderer br, Canvas canvas)
        {
            Path clipPath = new Path();
            // CornerRadius is used as given while the padding is converted to pixels; e.g. radius
            // 10, thickest padding 4 at a density of 2 gives 10 - 8 = 2.
            float radius = (float)br.Element.CornerRadius - br.Context.ToPixels(br.Element.Padding.ThickestSide());

            int w = br.Width;
            int h = br.Height;

            // The clip rectangle is the view's bounds minus its current padding, so content over
            // the padding is cut away.
            clipPath.AddRoundRect(new RectF(
                br.ViewGroup.PaddingLeft,
                br.ViewGroup.PaddingTop,
                w - br.ViewGroup.PaddingRight,
                h - br.ViewGroup.PaddingBottom), radius, radius, Path.Direction.Cw);

            canvas.ClipPath(clipPath);
        }


    }
}
