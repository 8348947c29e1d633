/*
 * A style that always reports its type as a character style.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class WCharacterStyle : Style
    {
        internal WCharacterStyle(WordDocument doc) : base(doc) { }

        internal override StyleType StyleType => StyleType.CharacterStyle;
    }
}
