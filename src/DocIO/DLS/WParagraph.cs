/*
 * Holds a paragraph as an ordered list of items plus three formats: the paragraph's own, the
 * paragraph mark's and the list format. From these it derives the paragraph's text, effective list
 * level, heading level and several layout tests. The style is looked up lazily by name and cached,
 * and the paragraph format reads it back through ParaStyle when it inherits values. Both text
 * properties share one recursive walker. Text keeps field codes, while the display variant
 * replaces fields by their results and drops hidden or deleted runs. Cloning builds new items and
 * formats for the copy and points copied fields at the copied marks.
 */
using System.Text;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    internal class WParagraph : TextBodyItem, IWParagraph, IWidgetContainer
    {
        private ParagraphItemCollection m_items;
        private WParagraphFormat m_paraFormat;
        /// <summary>
        /// Character format of the paragraph mark. Its insert and delete flags also count as
        /// revisions of the whole paragraph.
        /// </summary>
        private WCharacterFormat m_breakFormat;
        private WListFormat m_listFormat;
        /// <summary>
        /// The style name exactly as applied. It may name a style the document does not contain.
        /// </summary>
        private string m_styleName;
        /// <summary>
        /// Cached style, filled by ApplyStyle or by the first successful read of ParaStyle.
        /// </summary>
        private WParagraphStyle m_style;

        internal WParagraph(WordDocument doc) : base(doc)
        {
            m_items = new ParagraphItemCollection(doc, this);
            m_paraFormat = new WParagraphFormat(doc, this);
            m_breakFormat = new WCharacterFormat(doc, this);
            m_listFormat = new WListFormat(doc, this);
        }

        public override EntityType EntityType => EntityType.Paragraph;
        public ParagraphItemCollection Items => m_items;
        public EntityCollection ChildEntities => m_items;
        public WParagraphFormat ParagraphFormat => m_paraFormat;
        public WListFormat ListFormat => m_listFormat;
        /// <summary>Format of the paragraph mark.</summary>
        internal WCharacterFormat BreakCharacterFormat => m_breakFormat;
        internal Entity LastItem => m_items.LastItem;
        internal string ParaId { get; set; }
        internal bool HasSDTInlineItem { get; set; }
        /// <summary>True for a paragraph that only ends a section.</summary>
        internal bool SectionEndMark { get; set; }
        internal bool SplitWidgetContainerDrawn { get; set; }
        public string StyleName => m_styleName;

        /// <summary>The paragraph style; the document's Normal style when none (or a missing one) is applied.</summary>
        internal WParagraphStyle ParaStyle
        {
            get
            {
                // The lookup runs only while the cache is empty and a document is attached. A null
                // name means Normal, and an unknown name also falls back to Normal. If even Normal
                // is missing, the cache stays null and the lookup repeats on every later read.
                if (m_style == null && Document != null)
                    m_style = (Document.Styles.FindByName(m_styleName ?? "Normal", StyleType.ParagraphStyle)
                        ?? Document.Styles.FindByName("Normal", StyleType.ParagraphStyle)) as WParagraphStyle;
                return m_style;
            }
        }

        /// <summary>Applies a paragraph style by name (or style id); with resetFormatting, direct paragraph formatting is dropped.</summary>
        internal void ApplyStyle(string styleName, bool resetFormatting)
        {
            Style style = Document?.Styles.FindByName(styleName, StyleType.ParagraphStyle);
            // Stores the matched style's own name, so a match made by id is kept under the real
            // name. A name with no match is kept as given.
            m_styleName = style != null ? style.Name : styleName;
            // This is null when nothing matched or the match is not a paragraph style. The next
            // read of ParaStyle then repeats the lookup from m_styleName.
            m_style = style as WParagraphStyle;
            // Clears only direct paragraph formatting. The list format, the mark format and the
            // items' character formatting are kept.
            if (resetFormatting) m_paraFormat.ClearFormatting();
        }

        /// <summary>The text of the text ranges and symbols, field codes included.</summary>
        internal string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Passing false keeps field-code text and hidden or deleted runs, so for a
                // paragraph with fields this differs from GetDisplayText.
                AppendText(m_items, sb, false);
                return sb.ToString();
            }
            set
            {
                // Every item, including fields, pictures and marks, is replaced by a single text
                // range.
                m_items.Clear();
                WTextRange tr = new WTextRange(Document);
                tr.Text = value;
                m_items.Add(tr);
            }
        }

        /// <summary>The visible text: no field codes, hidden or deleted text.</summary>
        internal string GetDisplayText(ParagraphItemCollection items)
        {
            StringBuilder sb = new StringBuilder();
            AppendText(items, sb, true);
            return sb.ToString();
        }

        /// <summary>
        /// In display mode, a field raises codeDepth until its separator. Example: items [field,
        /// run " PAGE ", separator, run "3", end mark] give the display text "3" and the Text value
        /// " PAGE 3". Inline content controls are walked recursively, each starting again at depth
        /// 0.
        /// </summary>
        private static void AppendText(EntityCollection items, StringBuilder sb, bool displayOnly)
        {
            // Number of field codes open in display mode. It stays 0 when displayOnly is false,
            // because field items are then ignored.
            int codeDepth = 0;
            // When set, items are skipped up to this end mark after a field's stored result has
            // been appended.
            Entity skipUntil = null;
            foreach (Entity e in items)
            {
                if (skipUntil != null)
                {
                    // The end mark itself is skipped as well, and normal processing resumes with
                    // the next item.
                    if (e == skipUntil) skipUntil = null;
                    continue;
                }
                if (e is WFieldMark mark)
                {
                    // A code ends at its field's separator, or at the end mark when the field has
                    // no separator. An end mark that follows a separator leaves the depth
                    // unchanged.
                    if (codeDepth > 0 && (mark.Type == FieldMarkType.FieldSeparator || mark.ParentField?.FieldSeparator == null)) codeDepth--;
                }
                else if (e is WField f && !(f is WTextFormField) && displayOnly)
                {
                    // Only a field outside any code uses its stored result. A nested field, or one
                    // without a result, opens a code region instead, if it has a mark to close it.
                    if (f.HasExplicitResult && codeDepth == 0)
                    {
                        sb.Append(f.FieldResult);
                        skipUntil = f.FieldEnd;
                    }
                    else if (f.FieldEnd != null || f.FieldSeparator != null) codeDepth++;
                }
                else if (e is WTextRange tr && !(e is WField))
                {
                    // Symbols are likewise skipped inside a code, but hidden or deleted symbols
                    // are not filtered.
                    if (displayOnly && (codeDepth > 0 || tr.CharacterFormat.Hidden || tr.IsDeleteRevision)) continue;
                    sb.Append(tr.Text);
                }
                else if (e is WSymbol sym && codeDepth == 0) sb.Append((char)sym.CharacterCode);
                else if (e is InlineContentControl icc) AppendText(icc.ParagraphItems, sb, displayOnly);
            }
        }

        /// <summary>The list format in effect: the paragraph's own, or its style's (basedOn chain).</summary>
        internal WListFormat GetListFormatValue()
        {
            // The paragraph's own list takes precedence, then the first style in the basedOn chain
            // that defines one. If none does, the undefined own format is returned, never null.
            if (m_listFormat.IsListDefined) return m_listFormat;
            for (Style s = ParaStyle; s != null; s = s.BaseStyle)
                if (s is WParagraphStyle ps && ps.ListFormat.IsListDefined) return ps.ListFormat;
            return m_listFormat;
        }

        /// <summary>The list level in effect (null when the paragraph is not in a list).</summary>
        internal WListLevel GetListLevel(WListFormat listFormat)
        {
            // A null argument means the effective list format. With no list style attached, the
            // paragraph has no level.
            if (listFormat == null) listFormat = GetListFormatValue();
            if (listFormat.CurrentListStyle == null) return null;
            int level = listFormat.ListLevelNumber;
            // A level set on the paragraph itself overrides the one on the list format, even when
            // the list comes from the style. With no explicit level anywhere, the level whose
            // linked style name equals this paragraph's style is used.
            if (m_listFormat.HasLevelNumber) level = m_listFormat.ListLevelNumber;
            else if (!listFormat.HasLevelNumber && ParaStyle != null)
                for (int i = 0; i < 9; i++)
                    if (listFormat.GetListLevel(i).ParaStyleName == ParaStyle.Name) { level = i; break; }
            return listFormat.GetListLevel(level);
        }

        /// <summary>The number or bullet text of the paragraph's list level ("" when not in a list).</summary>
        internal string ListString => Document != null ? Document.GetListText(this) : string.Empty;

        /// <summary>Outline level 0-8 of a heading, 9 for body text.</summary>
        internal int GetHeadingLevel(WParagraphStyle style, WParagraph paragraph)
        {
            int level = paragraph.ParagraphFormat.OutlineLevel;
            // Uses the given paragraph and style, not this instance. A built-in heading style
            // overrides only level 9 or above. For example, for "heading 3" the character at index
            // 8 is '3', which gives level 2.
            if (level >= 9 && style != null && style.ParagraphFormat.IsBuiltInHeadingStyle(style.Name)) level = style.Name[8] - '1';
            return level;
        }

        /// <summary>True when the paragraph gives no heading bookmark: outside the main text or without visible text.</summary>
        internal bool OmitHeadingStyles()
        {
            // A header or footer, an owning paragraph item or a table cell anywhere among the
            // owners excludes the paragraph.
            for (Entity e = Owner; e != null; e = e.Owner)
                if (e is HeaderFooter || e is ParagraphItem || e is WTableCell) return true;
            // Otherwise the paragraph is excluded when its display text is whitespace. This also
            // covers text that lives only in field codes or hidden runs.
            return StringParser.IsWhitespace(GetDisplayText(m_items));
        }

        internal bool IsContainDinOffcFont()
        {
            foreach (Entity e in m_items)
                if (e is WTextRange tr)
                {
                    // Checks the render font for each run's script type. Only direct text ranges
                    // are examined, not content controls.
                    string name = tr.CharacterFormat.GetFontNameToRender(tr.ScriptType);
                    if (name == "DIN Offc" || name == "DIN OT") return true;
                }
            return false;
        }

        /// <summary>True when the next paragraph has the same borders and the same left position
        /// (left indent with hanging indent), so both share one border box.</summary>
        internal bool IsAdjacentParagraphHaveSameBorders(WParagraph next, float leftPosition)
        {
            if (next == null) return false;
            WParagraphFormat nf = next.ParagraphFormat;
            Borders a = m_paraFormat.Borders, b = nf.Borders;
            // The top, bottom, left, right and between borders must match in type, width, colour,
            // space and shadow. The other border positions are not compared.
            if (!SameBorder(a.Top, b.Top) || !SameBorder(a.Bottom, b.Bottom) || !SameBorder(a.Left, b.Left) || !SameBorder(a.Right, b.Right)
                || !SameBorder(a.Horizontal, b.Horizontal)) return false;
            // Only a hanging indent moves the next paragraph's left edge. For example, left 36
            // with first line -18 gives 18, while first line +12 gives 36. Left and right edges
            // must match within 0.01 points.
            float nextLeft = nf.LeftIndent + (nf.FirstLineIndent > 0 ? 0 : nf.FirstLineIndent);
            return System.Math.Abs(nextLeft - leftPosition) < 0.01f && System.Math.Abs(nf.RightIndent - m_paraFormat.RightIndent) < 0.01f;
        }

        private static bool SameBorder(Border x, Border y) =>
            x.BorderType == y.BorderType && x.LineWidth == y.LineWidth && x.Color == y.Color && x.Space == y.Space && x.Shadow == y.Shadow;

        /// <summary>True when the paragraph is in a table row of exact height.</summary>
        internal bool IsExactlyRowHeight()
        {
            // Returns false for a paragraph outside a table or in a cell without a row.
            WTableCell cell = GetOwnerEntity() as WTableCell;
            return cell != null && cell.OwnerRow != null && cell.OwnerRow.HeightType == TableRowHeightType.Exactly;
        }

        /// <summary>True when line numbers are shown for this paragraph.</summary>
        internal bool IsLineNumbersEnabled()
        {
            WSection section = GetOwnerSection(this) as WSection;
            // The body check limits line numbers to paragraphs placed directly in the section
            // body, not in tables, headers or footers.
            return section != null && OwnerTextBody == section.Body && section.PageSetup.LineNumberingMode != LineNumberingMode.None
                && !m_paraFormat.SuppressLineNumbers;
        }

        /// <summary>True when the paragraph formatting has a tracked change.</summary>
        internal bool IsChangedPFormat { get; set; }

        internal override bool IsInsertRevision => base.IsInsertRevision || m_breakFormat.IsInsertRevision;
        internal override bool IsDeleteRevision => base.IsDeleteRevision || m_breakFormat.IsDeleteRevision;

        protected override Entity CloneImpl()
        {
            // The copy's items and formats are replaced below so that it owns its own objects.
            WParagraph p = (WParagraph)base.CloneImpl();
            p.m_items = new ParagraphItemCollection(Document, p);
            p.m_items.CloneFrom(m_items);
            // Items are matched by index, so each copied field is pointed at the copied separator
            // and end mark. A mark that is not among this paragraph's items keeps whatever
            // reference cloning gave it.
            for (int i = 0; i < m_items.Count; i++)
                if (m_items[i] is WField f && p.m_items[i] is WField c)
                {
                    int s = m_items.IndexOf(f.FieldSeparator), e = m_items.IndexOf(f.FieldEnd);
                    if (s >= 0) c.FieldSeparator = (WFieldMark)p.m_items[s];
                    if (e >= 0) c.FieldEnd = (WFieldMark)p.m_items[e];
                }
            // Formats are cloned for the new owner. The list format is rebuilt and imported so
            // that it is bound to the copy.
            p.m_paraFormat = (WParagraphFormat)m_paraFormat.CloneFor(p);
            p.m_breakFormat = (WCharacterFormat)m_breakFormat.CloneFor(p);
            p.m_listFormat = new WListFormat(Document, p);
            p.m_listFormat.ImportListFormat(m_listFormat);
            return p;
        }
    }
}
