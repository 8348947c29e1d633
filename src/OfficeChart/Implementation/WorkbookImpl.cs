using System.Collections.Generic;
using Syncfusion.OfficeChart.Calculate;
using Syncfusion.OfficeChart.Implementation.XmlSerialization;

namespace Syncfusion.OfficeChart.Implementation
{
    /// <summary>The workbook that holds a chart's data.</summary>
    internal class WorkbookImpl
    {
        private CalcEngine m_calcEngine;

        internal WorkbookImpl()
        {
            DataHolder = new FileDataHolder(this);
        }

        internal FileDataHolder DataHolder { get; }
        internal List<WorksheetImpl> Worksheets { get; } = new List<WorksheetImpl>();
        /// <summary>Defined names and their references.</summary>
        internal Dictionary<string, string> Names { get; } = new Dictionary<string, string>();
        /// <summary>Theme fonts by script (latin, ea, cs).</summary>
        internal Dictionary<string, FontImpl> MajorFonts { get; set; }
        internal Dictionary<string, FontImpl> MinorFonts { get; set; }

        /// <summary>The formula engine over all sheets; made on first use after the sheets are read.</summary>
        internal CalcEngine CalcEngine
        {
            get
            {
                if (m_calcEngine == null)
                {
                    m_calcEngine = new CalcEngine(Worksheets.Count > 0 ? Worksheets[0] : null);
                    foreach (WorksheetImpl sheet in Worksheets)
                        m_calcEngine.RegisterGridAsSheet(sheet.Name, sheet);
                    foreach (KeyValuePair<string, string> name in Names)
                        m_calcEngine.NamedRanges[name.Key] = name.Value;
                }
                return m_calcEngine;
            }
        }

        internal WorksheetImpl AddWorksheet(string name)
        {
            WorksheetImpl sheet = new WorksheetImpl(this, name);
            Worksheets.Add(sheet);
            m_calcEngine = null;
            return sheet;
        }

        /// <summary>A font like baseFont (or the default font); the chart workbook keeps no font table, so bAddToCollection changes nothing.</summary>
        internal FontImpl CreateFont(FontImpl baseFont, bool bAddToCollection)
        {
            FontImpl font = new FontImpl();
            if (baseFont != null)
            {
                font.FontName = baseFont.FontName;
                font.Size = baseFont.Size;
            }
            return font;
        }

        /// <summary>The range a chart formula such as 'Sheet 1'!$B$2:$B$5 names; null when no sheet has that name.</summary>
        internal IRange GetRange(string formula)
        {
            formula = formula.Trim('(', ')', '=');
            int bang = formula.LastIndexOf('!');
            if (bang < 1 || formula.IndexOf(',') > -1)
                return null;
            string sheetName = formula.Substring(0, bang).Trim('\'').Replace("''", "'");
            WorksheetImpl sheet = Worksheets.Find(s => string.Equals(s.Name, sheetName, System.StringComparison.OrdinalIgnoreCase));
            return sheet == null ? null : sheet[formula.Substring(bang + 1)];
        }
    }
}
