// Stand-in for Mono.Android's Android.Graphics, Android.Graphics.Drawables and Android.Media: value objects with no pixels; drawing does nothing.
using System;
using System.Globalization;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var argb = ResourceRegistry.ParseColor(colorString)
                ?? throw new ArgumentException("Unknown color: " + colorString, nameof(colorString));
            return new Color(argb);
        }

        public int ToArgb() => _argb;

        public bool Equals(Color other) => _argb == other._argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => _argb;

        public static bool operator ==(Color a, Color b) => a._argb == b._argb;

        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public override string ToString() => "#" + _argb.ToString("X8", CultureInfo.InvariantCulture);
    }

    public partial class Bitmap : Java.Lang.Object, IParcelable
    {
        readonly Config _config;

        internal Bitmap(int width, int height, Config config, string source)
        {
            Width = width;
            Height = height;
            _config = config;
            StandInSource = source;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>Where the pixels would have come from (an image URL), or null.</summary>
        internal string StandInSource { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config, null);
        }

        public Config GetConfig() => _config;

        public void Recycle()
        {
        }

        public sealed partial class Config : Java.Lang.Enum
        {
            Config(string name)
                : base(name)
            {
            }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");
        }
    }

    public partial class Shader : Java.Lang.Object
    {
        public sealed partial class TileMode : Java.Lang.Enum
        {
            TileMode(string name)
                : base(name)
            {
            }

            public static TileMode Clamp { get; } = new TileMode("CLAMP");
        }
    }

    public partial class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY)
        {
        }
    }

    public partial class ColorFilter : Java.Lang.Object
    {
    }

    public sealed partial class BlendMode : Java.Lang.Enum
    {
        BlendMode(string name)
            : base(name)
        {
        }

        public static BlendMode SrcIn { get; } = new BlendMode("SRC_IN");
    }

    public sealed partial class BlendModeColorFilter : ColorFilter
    {
        /// <summary>
        /// The color and mode are discarded in this stub; Android's filter keeps both and tints
        /// with them.
        /// </summary>
        public BlendModeColorFilter(Color color, BlendMode mode)
        {
        }
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public sealed partial class Mode : Java.Lang.Enum
        {
            Mode(string name)
                : base(name)
            {
            }

            public static Mode SrcIn { get; } = new Mode("SRC_IN");
        }
    }

    public partial class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public virtual bool AntiAlias { get; set; }

        public virtual Shader SetShader(Shader shader)
        {
            return shader;
        }
    }

    public partial class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
        }

        /// <summary>
        /// Always returns 1, whereas Android returns the save count, which grows with each nested
        /// Save.
        /// </summary>
        public virtual int Save() => 1;

        public virtual void Restore()
        {
        }

        public virtual void Translate(float dx, float dy)
        {
        }

        public virtual void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }
    }

    [Register("android/graphics/PointF", DoNotGenerateAcw = true)]
    public partial class PointF : Java.Lang.Object
    {
        internal PointF()
        {
        }
    }

    public sealed partial class Rect : Java.Lang.Object
    {
        internal Rect()
        {
        }

        public int Left { get; set; }
    }

    public partial class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
    }

    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif");

        /// <summary>
        /// The style is ignored and only the family name is kept, whereas Android applies the
        /// requested weight and slant.
        /// </summary>
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName);

        /// <summary>No font file is read: the typeface only remembers its path.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path);

        public override string ToString() => Name;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public virtual void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public virtual Color Color { get; }
    }
}

namespace Android.Media
{
    public abstract partial class Image : Java.Lang.Object
    {
    }
}
