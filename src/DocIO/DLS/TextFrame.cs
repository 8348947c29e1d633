/*
 * Stores how a shape lays out its text in the keyed property store it inherits from FormatBase:
 * autofit flags, upright text, wrapping, direction and vertical alignment. Its inner margins are
 * kept in a separate object. Each property reads and writes one integer key, and an unset key
 * falls back to GetDefValue.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>How a shape holds its text: margins, autofit, direction.</summary>
    internal class TextFrame : FormatBase
    {
        /// <summary>
        /// These keys index the property store, and each must stay unique within this class.
        /// </summary>
        internal const int ShapeAutoFitKey = 0, NoAutoFitKey = 1, NormalAutoFitKey = 2, UprightKey = 3, NoWrapKey = 4,
            TextDirectionKey = 5, TextVerticalAlignmentKey = 6;

        internal TextFrame(object owner) : base(null, owner)
        {
            InternalMargin = new InternalMargin(this);
        }

        internal InternalMargin InternalMargin { get; private set; }
        /// <summary>The shape grows to fit its text (spAutoFit).</summary>
        internal bool ShapeAutoFit { get => Get<bool>(ShapeAutoFitKey); set => Set(ShapeAutoFitKey, value); }
        internal bool NoAutoFit { get => Get<bool>(NoAutoFitKey); set => Set(NoAutoFitKey, value); }
        /// <summary>The text shrinks to fit the shape (normAutofit).</summary>
        internal bool NormalAutoFit { get => Get<bool>(NormalAutoFitKey); set => Set(NormalAutoFitKey, value); }
        /// <summary>The text stays upright when the shape rotates.</summary>
        internal bool Upright { get => Get<bool>(UprightKey); set => Set(UprightKey, value); }
        internal bool NoWrap { get => Get<bool>(NoWrapKey); set => Set(NoWrapKey, value); }
        internal TextDirection TextDirection { get => Get<TextDirection>(TextDirectionKey); set => Set(TextDirectionKey, value); }
        internal VerticalAlignment TextVerticalAlignment { get => Get<VerticalAlignment>(TextVerticalAlignmentKey); set => Set(TextVerticalAlignmentKey, value); }

        internal TextFrame Clone(object owner)
        {
            // After the store is cloned, the margins are cloned with the new frame as their owner,
            // so the copy gets margins that belong to it.
            TextFrame f = (TextFrame)CloneFor(owner);
            f.InternalMargin = (InternalMargin)InternalMargin.CloneFor(f);
            return f;
        }

        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                case TextDirectionKey: return TextDirection.Horizontal;
                case TextVerticalAlignmentKey: return VerticalAlignment.Top;
                // Every other key is a boolean flag, so false is its default.
                default: return false;
            }
        }
    }
}
