using System.Text;

namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>Evaluates a cell function over each cell of a range inside an array formula.</summary>
    internal class ArrayParser
    {
        private CalcEngine m_engine;

        internal ArrayParser(CalcEngine engine)
        {
            m_engine = engine;
        }

        /// <summary>
        /// Returns the per-cell results as a quoted ';' list when the call is nested in another
        /// function; at the outer level (or for one cell) it returns empty and the caller uses the
        /// first cell.
        /// </summary>
        internal string ComputeInteriorFunction(string arg, string functionName, int level)
        {
            string[] cells = m_engine.GetCellsFromArgs(arg.Replace(CalcEngine.TIC, string.Empty));
            if (level <= 1 || cells.Length < 2)
                return string.Empty;
            StringBuilder list = new StringBuilder();
            foreach (string cell in cells)
                list.Append(list.Length > 0 ? ";" : string.Empty).Append(m_engine.LibraryFunctions[functionName](cell));
            return CalcEngine.TIC + list + CalcEngine.TIC;
        }
    }
}
