/*
 * Holds the settings of one content control: identity, appearance, locking, check box states, list
 * entries, date settings, document parts, data binding and raw property XML. Clone gives a copy
 * whose character format, check box states, list entries, mapping and property dictionary are
 * separate objects. SetOwner moves the properties and their mapping to another control together.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Symbol and font of one state of a check box content control.</summary>
    internal class CheckBoxState
    {
        internal string Value { get; set; }
        internal string Font { get; set; }
    }

    /// <summary>The properties of a content control (sdtPr).</summary>
    internal class ContentControlProperties
    {
        /// <summary>
        /// Created on the first read of XmlProps, so a control without raw properties never
        /// allocates the dictionary and Clone copies it only when it exists.
        /// </summary>
        private Dictionary<string, Stream> m_xmlProps;

        internal ContentControlProperties(WordDocument doc, object owner)
        {
            Owner = owner;
            CharacterFormat = new WCharacterFormat(doc);
        }

        /// <summary>The content control these properties belong to.</summary>
        internal object Owner { get; private set; }
        internal ContentControlType Type { get; set; } = ContentControlType.RichText;
        internal string ID { get; set; }
        internal string Tag { get; set; }
        internal string Title { get; set; }
        internal ContentControlAppearance Appearance { get; set; } = ContentControlAppearance.BoundingBox;
        internal Color Color { get; set; } = Color.Empty;
        /// <summary>Run format of the control's content (sdtPr/rPr).</summary>
        internal WCharacterFormat CharacterFormat { get; private set; }
        internal bool LockContentControl { get; set; }
        internal bool LockContents { get; set; }
        internal bool Unlocked { get; set; }
        internal bool IsTemporary { get; set; }
        internal bool HasPlaceHolderText { get; set; }
        internal string PlaceHolderDocPartId { get; set; }
        internal bool Multiline { get; set; }
        internal bool Bibliograph { get; set; }
        internal bool Citation { get; set; }
        internal bool IsChecked { get; set; }
        /// <summary>
        /// Each control starts with its own state objects for checked and unchecked, holding a
        /// symbol and a font; Clone copies both values into new objects, so editing one control's
        /// states never changes another's.
        /// </summary>
        internal CheckBoxState CheckedState { get; private set; } = new CheckBoxState { Value = "\u2612", Font = "MS Gothic" };
        internal CheckBoxState UncheckedState { get; private set; } = new CheckBoxState { Value = "\u2610", Font = "MS Gothic" };
        internal ContentControlListItems ContentControlListItems { get; private set; } = new ContentControlListItems();
        internal string FullDate { get; set; }
        internal string DateDisplayFormat { get; set; }
        internal LocaleIDs DateDisplayLocale { get; set; }
        internal ContentControlDateStorageFormat DateStorageFormat { get; set; } = ContentControlDateStorageFormat.DateStorageDateTime;
        internal CalendarType DateCalendarType { get; set; }
        internal DocPartObj DocPartObj { get; set; }
        internal DocPartList DocPartList { get; set; }
        internal ContentRepeatingType ContentRepeatingType { get; set; } = ContentRepeatingType.None;
        internal XmlMapping XmlMapping { get; set; }
        /// <summary>Raw sdtPr elements kept as they were read.</summary>
        internal Dictionary<string, Stream> XmlProps => m_xmlProps ?? (m_xmlProps = new Dictionary<string, Stream>());

        /// <summary>A copy that the same control owns.</summary>
        internal ContentControlProperties Clone()
        {
            // MemberwiseClone copies every value and reference at once; the lines below replace
            // the mutable parts that must not be shared between the two controls.
            ContentControlProperties p = (ContentControlProperties)MemberwiseClone();
            p.CharacterFormat = (WCharacterFormat)CharacterFormat.CloneFor(null);
            p.CheckedState = new CheckBoxState { Value = CheckedState.Value, Font = CheckedState.Font };
            p.UncheckedState = new CheckBoxState { Value = UncheckedState.Value, Font = UncheckedState.Font };
            p.ContentControlListItems = ContentControlListItems.Clone();
            // The mapping is cloned with the current Owner; to put the copy on another control,
            // call SetOwner so the copy and its mapping point at that control.
            if (XmlMapping != null) p.XmlMapping = XmlMapping.Clone(Owner);
            // A new dictionary with the same entries: keys can be added or removed on either side
            // independently, but the Stream objects themselves are shared.
            if (m_xmlProps != null) p.m_xmlProps = new Dictionary<string, Stream>(m_xmlProps);
            return p;
        }

        internal void SetOwner(object owner)
        {
            // Owner and the mapping's owner are set together, so they stay equal after a move.
            Owner = owner;
            if (XmlMapping != null) XmlMapping.Owner = owner;
        }
    }
}
