using System.Collections.Generic;

namespace Syncfusion.OfficeChart
{
    /// <summary>A cell or block of cells of a chart's worksheet; enumerates its cells.</summary>
    public interface IRange : IEnumerable<IRange>
    {
        /// <summary>Address without the sheet name, such as A1 or A1:B3.</summary>
        string AddressLocal { get; }
        /// <summary>The value: double, string, bool or null; a formula cell gives its computed value.</summary>
        object Value2 { get; set; }
    }
}
