using System.Collections.Generic;

namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>Cached first-column values of one lookup table.</summary>
    internal class LookUps
    {
        internal List<string> LinearLookUpList { get; set; }
        internal Dictionary<string, int> MatchLookUpList { get; set; }
    }
}
