using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Rendering services the document calls back into (set by the converter).</summary>
    internal interface IRendererBaseHelper
    {
        Font GetFallbackFont(Font font, string text, FontScriptType scriptType, WCharacterFormat charFormat, List<FallbackFont> fallbackFonts, Dictionary<string, Stream> fontStreams);
    }
}
