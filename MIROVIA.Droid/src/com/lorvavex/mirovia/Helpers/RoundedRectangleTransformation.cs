/*
 * Picasso transformation that returns a copy of the bitmap with its corners rounded by
 * _cornerRadius pixels. The copy is drawn as a rounded rectangle filled through a clamped
 * BitmapShader of the source.
 */
namespace com.lorvavex.mirovia.Helpers
{
    using Android.Graphics;
    using Java.Lang;
    using Square.Picasso;
    using System;
    using Exception = global::System.Exception;
    using Debug = global::System.Diagnostics.Debug;
    using MIROVIA.Common;

    /// <inheritdoc/>
    public class RoundedRectangleTransformation : Java.Lang.Object, ITransformation
    {
        private readonly int _cornerRadius;

        public RoundedRectangleTransformation(int cornerRadius = 4)
        {
            _cornerRadius = cornerRadius;
        }

        public string Key => "roundedCornerAreTheBest";

        public Bitmap Transform(Bitmap source)
        {
            try
            {
                // Same size and pixel config as the source, so only the corners differ.
                var output = Bitmap.CreateBitmap(source.Width, source.Height, source.GetConfig());
                using (var canvas = new Canvas(output))
                using (var paint = new Paint
                {
                    // to remove artifacts around the corners of the bitmap
                    AntiAlias = true
                })
                using (var shape = new BitmapShader(source, Shader.TileMode.Clamp, Shader.TileMode.Clamp))
                {
                    paint.SetShader(shape);

                    var rect = new RectF(0, 0, source.Width, source.Height);

                    canvas.DrawRoundRect(rect, _cornerRadius, _cornerRadius, paint);
                }

                // The source is released once output exists; callers get only the new bitmap.
                source.Recycle();
                source.Dispose();

                return output;
            }
            catch (Exception ex)
            {
                // On failure the source is returned unchanged and is not recycled.
                return source;
            }
        }
    }
}
