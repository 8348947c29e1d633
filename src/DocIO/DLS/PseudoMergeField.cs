/*
 * Parses field text once, in the constructor, into either a merge field name or a plain value.
 * Afterwards only Value can change, and FitMailMerge shows whether a name was found.
 */
using System;

namespace Syncfusion.DocIO.DLS
{
    internal class PseudoMergeField
    {
        bool m_fitMailMerge = false;
        string m_name;
        string m_value;

        #region Properties
        internal string Name
        {
            get { return m_name; }
        }
        internal string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        internal bool FitMailMerge
        {
            get { return m_fitMailMerge; }
        }

        #endregion

        #region ctor
        /// <summary>
        /// Instantiates a new instance of the PseudoMergeField class with the specified field text.
        /// </summary>
        /// <param name="fieldText"> field text </param>
        internal PseudoMergeField(string fieldText)
        {
            // On null input, Name and Value stay null and FitMailMerge stays false.
            if (fieldText == null)
                return;
            if (fieldText.IndexOf("MERGEFIELD") == -1)
            {
                // Example: `say "hi" now` splits into three parts, so Value is hi. Text with no
                // quotes is kept whole and trimmed, and any other number of quotes gives an empty
                // Value.
                string[] arr = fieldText.Split('"');
                if (arr.Length == 1)
                    m_value = fieldText.Trim();
                else
                    if (arr.Length == 3)
                    m_value = arr[1];
                else
                    m_value = string.Empty;
            }
            else
            {
                // The opening quote is optional but a closing quote is required, so `MERGEFIELD
                // City` does not match and Name stays null.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("MERGEFIELD\\s+\"?([^\"]+)\"");
                
                System.Text.RegularExpressions.Match match = regex.Match(fieldText);
                
                if (match.Success && match.Groups.Count > 1)
                {
                    m_name = match.Groups[1].Value;
                    // Fit the base criteria for a text based MergeField. Able to export field instance.
                    m_fitMailMerge = true;
                }
            }
        }
        #endregion
    }
}
