using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Fill of a shape or picture: solid colour, gradient or picture.</summary>
    internal class FillFormat
    {
        internal bool Fill { get; set; } = true;
        internal Color Color { get; set; } = Color.Empty;
        /// <summary>Second colour (pattern foreground, or the colour of a two-colour fill).</summary>
        internal Color ForeColor { get; set; } = Color.Empty;
        internal FillType FillType { get; set; } = FillType.FillSolid;
        /// <summary>Transparency in percent.</summary>
        internal float Transparency { get; set; }
        internal GradientFill GradientFill { get; set; }
        /// <summary>The image of a picture fill.</summary>
        internal ImageRecord ImageRecord { get; set; }
        internal BlipFormat BlipFormat { get; private set; } = new BlipFormat();
        /// <summary>The fill comes from the shape's defaults, not from the document.</summary>
        internal bool IsDefaultFill { get; set; }

        internal FillFormat Clone()
        {
            FillFormat f = (FillFormat)MemberwiseClone();
            f.BlipFormat = BlipFormat.Clone();
            if (GradientFill != null) f.GradientFill = GradientFill.Clone();
            return f;
        }
    }

    /// <summary>Adjustments of a fill picture.</summary>
    internal class BlipFormat
    {
        /// <summary>Transparency in percent.</summary>
        internal float Transparency { get; set; }
        internal BlipTransparency BlipTransparency { get; set; } = BlipTransparency.Automatic;
        internal ImageEffect ImageEffect { get; private set; } = new ImageEffect();

        internal BlipFormat Clone()
        {
            BlipFormat b = (BlipFormat)MemberwiseClone();
            b.ImageEffect = (ImageEffect)ImageEffect.CloneFor(null);
            return b;
        }
    }

    /// <summary>Brightness of a picture, in percent (50 means unchanged).</summary>
    internal class ImageEffect : FormatBase
    {
        internal const int BrightnessKey = 3;

        internal ImageEffect() : base(null, null) { }

        internal float Brightness { get => Get<float>(BrightnessKey); set => Set(BrightnessKey, value); }

        protected override object GetDefValue(int key) => 50f;
    }

    internal class GradientFill
    {
        /// <summary>The stops, in order of position.</summary>
        internal List<GradientStop> GradientStops { get; private set; } = new List<GradientStop>();
        /// <summary>Direction of a linear gradient in degrees.</summary>
        internal float Angle { get; set; }

        internal GradientFill Clone()
        {
            GradientFill g = (GradientFill)MemberwiseClone();
            g.GradientStops = new List<GradientStop>(GradientStops);
            return g;
        }
    }
}
