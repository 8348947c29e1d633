using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>The sheets one engine knows, each with its reference token such as "!0!".</summary>
    internal class GridSheetFamilyItem
    {
        internal Hashtable TokenToParentObject { get; } = new Hashtable();
        internal Dictionary<ICalcData, string> ParentObjectToToken { get; } = new Dictionary<ICalcData, string>();
        internal Dictionary<string, string> SheetNameToToken { get; } = new Dictionary<string, string>();
    }
}
