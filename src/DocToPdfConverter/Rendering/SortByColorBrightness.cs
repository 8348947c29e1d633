using System.Collections.Generic;
using Syncfusion.DocIO.DLS;
using System.Drawing;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Class used to sort border color based on Brightness
    /// </summary>
    internal class SortByColorBrightness : IComparer<Border>
    {
        #region Public Method

        /// <summary>
        /// Compares the color.
        /// </summary>
        /// <param name="firstBorder">border 1.</param>
        /// <param name="secondBorder">border 2.</param>
        /// <returns>Returns the comparison result.</returns>
        public int Compare(Border firstBorder, Border secondBorder)
        {
            // A null on either side compares equal.
            if (firstBorder != null && secondBorder != null)
            {
                Color origin = firstBorder.Color;
                Color toCompare = secondBorder.Color;
                // Brightness weighs green twice and ranges from 0 to 1020. For example, white
                // gives 1020, pure green 510 and pure red 255.
                int firstValue = origin.R + origin.B + 2 * origin.G;
                int secondValue = toCompare.R + toCompare.B + 2 * toCompare.G;
                // The result is reversed so brighter colors sort first.
                if (firstValue < secondValue)
                    return 1;
                else if (firstValue > secondValue)
                    return -1;
                else
                    return 0;
            }
            else
                return 0;
        }
        #endregion
    }
}
