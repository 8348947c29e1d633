/*
 * Supplies drawing and layout helpers for the rendering context. It builds GDI+ pens for borders
 * and underlines, and shrinks images to fit a target box. It records hyperlink areas: external
 * links go into m_hyperLinks as target-to-rectangle entries, and bookmark links go into
 * BookmarkHyperlinksList with source bounds from the current page and target bounds looked up in
 * DocumentLayouter.Bookmarks. It finds where a run of text must break to fit a width:
 * GetSplitIndexByOffset measures whole words through GetWordLength, and UpdateResIndex refines the
 * result character by character and applies line-break character rules. Close releases the
 * graphics objects and empties the collections.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using DLS = Syncfusion.DocIO.DLS;
using Layouting = Syncfusion.Layouting;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.DocToPDFConverter;
using Syncfusion.DocToPdfConverter.Rendering;

namespace Syncfusion.DocIO.Rendering
{
    internal partial class DrawingContext : DocumentLayouter
    {
        #region Implementation

        /// <summary>
        /// Builds a pen for a document border. The colour stays black unless the border colour is
        /// set and its ARGB value is non-zero, so an unset or fully transparent black colour still
        /// draws in black. Double and square-cap styling apply only when isParagraphBorder is
        /// false.
        /// </summary>
        private Pen GetPen(DLS.Border border, bool isParagraphBorder)
        {
            float width = border.LineWidth;
            Pen pen = null;
            Color borderColor = Color.Black;
            if (!(border.Color.IsEmpty))
            {
                if (border.Color.ToArgb() != 0)
                {
                    borderColor = border.Color;
                }
            }
            pen = CreatePen(borderColor, border.LineWidth);

            switch (border.BorderType)
            {
                case DLS.BorderStyle.DashLargeGap:
                    // GDI+ dash pattern entries are multiples of the pen width, so the gaps scale
                    // with the border thickness.
                    pen.DashPattern = new float[] { 3, 5 };
                    break;
                case DLS.BorderStyle.DashSmallGap:
                    pen.DashPattern = new float[] { 3, 3 };
                    break;
                case DLS.BorderStyle.Dot:
                    pen.DashPattern = new float[] { 1, 2 };
                    break;
                case DLS.BorderStyle.DotDash:
                    pen.DashPattern = new float[] { 4, 3, 1, 3 };
                    break;
                case DLS.BorderStyle.DotDotDash:
                    pen.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                    break;
                case DLS.BorderStyle.Double:
                    // Paragraph borders keep a single stroke here, so any doubling for them must
                    // happen outside this method.
                    if (!isParagraphBorder)
                    {
                        // The pen is tripled and split into three equal bands: two drawn lines
                        // with an empty middle band, each as thick as the original line width.
                        pen.Width = width * 3;
                        pen.CompoundArray = new float[] { 0, 1 / 3f, 2 / 3f, 1 };
                    }
                    break;
                case DLS.BorderStyle.Triple:
                    // Bands 0–1/6, 2/6–4/6 and 5/6–1 are drawn, with gaps between them. At width 1
                    // the pen becomes 5 wide, with outer lines of about 0.83 and a middle line of
                    // about 1.67.
                    pen.Width = width * 5;
                    pen.CompoundArray = new float[] { 0, 1 / 6f, (1 / 6f) * 2, (1 / 6f) * 4, (1 / 6f) * 5, 1 };
                    break;
                case DLS.BorderStyle.Inset:
                    pen.Alignment = PenAlignment.Inset;
                    break;
                case DLS.BorderStyle.Outset:
                    pen.Alignment = PenAlignment.Outset;
                    break;
            }
            if (!isParagraphBorder)
            {
                // Square caps extend each stroke by half its width past the endpoints, so meeting
                // table borders close their corners instead of leaving notches.
                pen.StartCap = LineCap.Square;
                pen.EndCap = LineCap.Square;
            }
            return pen;
        }

        /// <summary>
        /// Variant for callers that hold only the style, width and colour. It applies the same
        /// colour fallback and dash or alignment styles, but has no Double or Triple compound pens
        /// and no square caps.
        /// </summary>
        private Pen GetPen(BorderStyle borderType, float borderLineWidth, Color borderColor)
        {
            Pen pen = null;
            Color penColor = Color.Black;

            if (!(borderColor.IsEmpty) && borderColor.ToArgb() != 0)
                penColor = borderColor;

            pen = CreatePen(penColor, borderLineWidth);

            switch (borderType)
            {
                case BorderStyle.DashLargeGap:
                    pen.DashPattern = new float[] { 3, 5 };
                    break;
                case BorderStyle.DashSmallGap:
                    pen.DashPattern = new float[] { 3, 3 };
                    break;
                case BorderStyle.Dot:
                    pen.DashPattern = new float[] { 1, 2 };
                    break;
                case BorderStyle.DotDash:
                    pen.DashPattern = new float[] { 4, 3, 1, 3 };
                    break;
                case BorderStyle.DotDotDash:
                    pen.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                    break;
                case BorderStyle.Inset:
                    pen.Alignment = PenAlignment.Inset;
                    break;
                case BorderStyle.Outset:
                    pen.Alignment = PenAlignment.Outset;
                    break;
            }

            return pen;
        }

        /// <summary>
        /// Builds an underline pen. Heavy variants widen the pen from the given width, mostly by
        /// 1.75 and by 1.45 for DotDotDashHeavy. The wavy styles set a fixed width that ignores
        /// lineWidth.
        /// </summary>
        private Pen GetPen(UnderlineStyle underlineStyle, float lineWidth, Color lineColor)
        {
            Pen pen = null;
            Color penColor = Color.Black;

            if (!(lineColor.IsEmpty) && lineColor.ToArgb() != 0)
                penColor = lineColor;

            pen = CreatePen(penColor, lineWidth);

            switch (underlineStyle)
            {
                case UnderlineStyle.DashLong:
                    pen.DashPattern = new float[] { 10.8f, 5.41f };
                    break;
                case UnderlineStyle.DashLongHeavy:
                    // Because dash lengths scale with the width, the heavy dash patterns use
                    // shorter relative values to give dashes of similar length to the plain style.
                    pen.Width = lineWidth * 1.75f;
                    pen.DashPattern = new float[] { 6.17f, 3.09f };
                    break;
                case UnderlineStyle.Dash:
                    pen.DashPattern = new float[] { 3, 5 };
                    break;
                case UnderlineStyle.DashHeavy:
                    pen.Width = lineWidth * 1.75f;
                    pen.DashPattern = new float[] { 3.05f, 1.628f };
                    break;
                case UnderlineStyle.Dotted:
                    pen.DashPattern = new float[] { 1, 2 };
                    break;
                case UnderlineStyle.DottedHeavy:
                    pen.Width = lineWidth * 1.75f;
                    pen.DashPattern = new float[] { 1.2f, 1 };
                    break;
                case UnderlineStyle.DotDash:
                    pen.DashPattern = new float[] { 4, 3, 1, 3 };
                    break;
                case UnderlineStyle.DotDashHeavy:
                    pen.Width = lineWidth * 1.75f;
                    pen.DashPattern = new float[] { 2.25f, 1.03f, 0.5f, 1.03f };
                    break;
                case UnderlineStyle.DotDotDash:
                    pen.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                    break;
                case UnderlineStyle.DotDotDashHeavy:
                    pen.Width = lineWidth * 1.45f;
                    pen.DashPattern = new float[] { 3.25f, 1.45f, 1, 1.45f, 1, 1.45f };
                    break;
                case UnderlineStyle.Thick:
                    pen.Width = lineWidth * 1.819375f;
                    break;
                case UnderlineStyle.Double:
                    // The pen is 2.55 times the line width. Only bands 0–0.21 and 0.79–1 are
                    // drawn, giving two thin lines with a gap between them.
                    pen.Width = lineWidth * 2.55f;
                    pen.CompoundArray = new float[] { 0, 0.21f, 0.79f, 1 };
                    break;
                case UnderlineStyle.Wavy:
                    pen.Width = DEF_DINOFFC_LISTTEXT_FACTOR;
                    break;
                case UnderlineStyle.WavyHeavy:
                    pen.Width = 0.8f;
                    break;
                case UnderlineStyle.WavyDouble:
                    pen.Width = 0.05f;
                    break;
            }
            return pen;
        }

        /// <summary>
        /// Scale the image to the defined size.
        /// </summary>
        /// <param name="srcImage">The Image.</param>
        /// <param name="width">The scaled image's width</param>
        /// <param name="height">The scaled image's height</param>
        /// <returns>Scaled image</returns>
        private Image ScaleImage(System.Drawing.Image srcImage, float width, float height)
        {
            // An image that already fits is returned as the same instance, not a copy, so a caller
            // must not dispose it thinking it was newly created. Only downscaling happens here.
            if (srcImage.Width <= width && srcImage.Height <= height)
                return srcImage;

            int sourceWidth = srcImage.Width;
            int sourceHeight = srcImage.Height;
            int destX = 0;
            int destY = 0;

            // The box is truncated to whole pixels, and the image is stretched to it without
            // keeping its aspect ratio. For example, 10.7 × 0.4 becomes 10 × 0 and then 10 × 1
            // after the clamps below.
            int destWidth = (int)width;
            int destHeight = (int)height;

            if (destWidth <= 0)
                destWidth = 1;

            if (destHeight <= 0)
                destHeight = 1;

            // Scale the image.
            Bitmap bmPhoto = new Bitmap(destWidth, destHeight);
            // Copying the source DPI keeps the physical size consistent when the bitmap is later
            // drawn in device-independent units.
            bmPhoto.SetResolution(srcImage.HorizontalResolution, srcImage.VerticalResolution);

            int sourceToX = 0;
            int sourceToY = 0;

            using (Graphics graph = GetGraphicsFromImage(bmPhoto))
            {
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // The whole source rectangle in pixels is mapped onto the destination box, using
                // bicubic interpolation for the reduction.
                graph.DrawImage(GetImage(srcImage), new RectangleF(destX, destY, destWidth, destHeight),
                    new RectangleF(sourceToX, sourceToY, sourceWidth, sourceHeight),
                    GraphicsUnit.Pixel);
                graph.Dispose();
            }
            return bmPhoto;
        }
        /// <summary>
        /// Add link annotation to the bookmarks.
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="bookmarkName"></param>
        private void AddLinkToBookmark(RectangleF bounds, string bookmarkName, bool isTargetNull)
        {
            // Records the current hyperlink's clickable area for a bookmark. Each list entry is a
            // one-item dictionary keyed by bookmark name. An entry owned by the current hyperlink
            // is grown to include the new bounds. An entry owned by another hyperlink is only used
            // as a source of already resolved target bounds.
            BookmarkHyperlink existingBookmarkHyperlink = null;
            BookmarkHyperlink targetNullLink = null;
            for (int i = 0; i < BookmarkHyperlinksList.Count; i++)
            {
                foreach (KeyValuePair<string, BookmarkHyperlink> bookmarkHyperlink in BookmarkHyperlinksList[i])
                {
                    if (bookmarkHyperlink.Key == bookmarkName)
                    {
                        existingBookmarkHyperlink = bookmarkHyperlink.Value;
                        break;
                    }
                }
                // A match that belongs to a different hyperlink is not merged. If it already has
                // target bounds, it is kept so the new entry can reuse its target without another
                // lookup.
                if (existingBookmarkHyperlink != null && existingBookmarkHyperlink.Hyperlink != null && existingBookmarkHyperlink.Hyperlink != this.currHyperlink)
                {
                    targetNullLink = existingBookmarkHyperlink.TargetBounds != RectangleF.Empty ? existingBookmarkHyperlink : null;
                    existingBookmarkHyperlink = null;
                }
                if (existingBookmarkHyperlink != null)
                {
                    float X, Y, width, height;
                    // Merges the stored rectangle with the new one, so a link that wraps across
                    // lines or runs gets a single bounding box. For example, (10,100,50,12) and
                    // (0,112,30,12) become X 0, Y 100, width max(60,30)−0 = 60, height
                    // max(112,124)−100 = 24.
                    if (existingBookmarkHyperlink.SourceBounds != RectangleF.Empty)
                    {
                        X = existingBookmarkHyperlink.SourceBounds.X;
                        Y = existingBookmarkHyperlink.SourceBounds.Y;
                        width = existingBookmarkHyperlink.SourceBounds.Width;
                        height = existingBookmarkHyperlink.SourceBounds.Height;
                        if (X > bounds.X)
                            X = bounds.X;
                        if (Y > bounds.Y)
                            Y = bounds.Y;
                        width = Math.Max(existingBookmarkHyperlink.SourceBounds.Right, bounds.Right) - X;
                        height = Math.Max(existingBookmarkHyperlink.SourceBounds.Bottom, bounds.Bottom) - Y;
                        existingBookmarkHyperlink.SourceBounds = new RectangleF(X, Y, width, height);
                        // The target is looked up again after the merge, so bookmark positions
                        // laid out since the last call are picked up.
                        UpdateBookmarkTargetBoundsAndPageNumber(existingBookmarkHyperlink, existingBookmarkHyperlink.HyperlinkValue);
                    }
                    else if (existingBookmarkHyperlink.TargetBounds != RectangleF.Empty)
                    {
                        // An entry that so far has only a target gets the current area, page and
                        // hyperlink as its source.
                        existingBookmarkHyperlink.SourceBounds = bounds;
                        existingBookmarkHyperlink.SourcePageNumber = PageNumber;
                        existingBookmarkHyperlink.Hyperlink = this.currHyperlink;
                    }
                }
            }
            // Reached when no entry owned by the current hyperlink was found. A new entry is
            // appended with the current page number as the source page.
            if (existingBookmarkHyperlink == null)
            {
                Dictionary<string, BookmarkHyperlink> newBookmarkHyperlink = new Dictionary<string, BookmarkHyperlink>();
                BookmarkHyperlink bmhyperlink = new BookmarkHyperlink();
                bmhyperlink.HyperlinkValue = bookmarkName;
                bmhyperlink.SourceBounds = bounds;
                bmhyperlink.SourcePageNumber = PageNumber;
                bmhyperlink.Hyperlink = this.currHyperlink;
                // Target bounds come from the first available option: the caller's isTargetNull
                // flag, then another link's resolved target for the same name, then a lookup in
                // the laid-out bookmarks.
                if (isTargetNull == true)
                {
                    bmhyperlink.IsTargetNull = isTargetNull;

                }
                else if (targetNullLink != null && targetNullLink.HyperlinkValue == bmhyperlink.HyperlinkValue)
                {
                    bmhyperlink.TargetBounds = targetNullLink.TargetBounds;
                    bmhyperlink.TargetPageNumber = targetNullLink.TargetPageNumber;
                }
                else
                {
                    UpdateBookmarkTargetBoundsAndPageNumber(bmhyperlink, bookmarkName);
                }
                newBookmarkHyperlink.Add(bmhyperlink.HyperlinkValue, bmhyperlink);
                BookmarkHyperlinksList.Add(newBookmarkHyperlink);
            }
        }

        //To Access BookmarkHyperlink information across layouting of pages.
        private void CreateAndAddLinkToBookmark(RectangleF bounds, string bookmarkName, bool isTargetNull)
        {
            Dictionary<string, BookmarkHyperlink> newBookmarkHyperlink = new Dictionary<string, BookmarkHyperlink>();
            BookmarkHyperlink bmhyperlink = new BookmarkHyperlink();
            bmhyperlink.HyperlinkValue = bookmarkName;
            bmhyperlink.SourceBounds = bounds;
            bmhyperlink.SourcePageNumber = PageNumber;
            bmhyperlink.Hyperlink = this.currHyperlink;
            if (isTargetNull == true)
            {
                bmhyperlink.IsTargetNull = isTargetNull;
            }
            else
            {
                UpdateBookmarkTargetBoundsAndPageNumber(bmhyperlink, bookmarkName);
            }
            if (BookmarkHyperlinksList.Count != 0)
            {
                for (int i = 0; i < BookmarkHyperlinksList.Count; i++)
                {
                    foreach (KeyValuePair<string, BookmarkHyperlink> bookmarkHyperlink in BookmarkHyperlinksList[i])
                    {
                        if (bookmarkHyperlink.Key == bookmarkName)
                        {
                            bmhyperlink.TargetBounds = bookmarkHyperlink.Value.TargetBounds;
                            bmhyperlink.TargetPageNumber = bookmarkHyperlink.Value.TargetPageNumber;
                        }
                    }
                }
            }

            newBookmarkHyperlink.Add(bmhyperlink.HyperlinkValue, bmhyperlink);
            BookmarkHyperlinksList.Add(newBookmarkHyperlink);
        }

        private void AddHyperLink(Hyperlink hyperlink, RectangleF bounds)
        {
            // A local reference is added as "#name" to file and web links but not to e-mail links.
            // For example, a web link with reference "intro" becomes its URI followed by "#intro".
            string fileName = ""; string bookmarkName = string.Empty;
            if (hyperlink.Field.IsLocal && hyperlink.Field.LocalReference != null && hyperlink.Field.LocalReference != string.Empty)
                bookmarkName = "#" + hyperlink.Field.LocalReference;
            switch (hyperlink.Type)
            {
                case HyperlinkType.FileLink:
                    fileName = hyperlink.FilePath + bookmarkName;
                    break;
                case HyperlinkType.EMailLink:
                    fileName = hyperlink.Uri;
                    break;
                case HyperlinkType.WebLink:
                    fileName = hyperlink.Uri + bookmarkName;
                    break;
                case HyperlinkType.Bookmark:
                    // Quote characters are stripped from the field value, so a quoted bookmark
                    // name matches the stored bookmark names.
                    string bmName = hyperlink.Field.FieldValue.Replace("\"", string.Empty);
                    //Update the TOC bookmark bounds.
                    if (hyperlink.BookmarkName.ToLower().StartsWithExt("_toc"))
                    {
                        // TOC entry links are widened to the paragraph's height. A link that
                        // starts left of the paragraph keeps its own X and width. Otherwise the
                        // whole paragraph rectangle becomes clickable.
                        if (bounds.X < CurrParagraphBounds.X)
                            bounds = new RectangleF(bounds.X, CurrParagraphBounds.Y, bounds.Width, CurrParagraphBounds.Height);
                        else
                            bounds = CurrParagraphBounds;
                    }
                    AddLinkToBookmark(bounds, bmName, false);
                    // Bookmark links are stored only in BookmarkHyperlinksList, never in
                    // m_hyperLinks.
                    return;
            }
            // Each external link is stored as a one-entry dictionary from target string to
            // rectangle. A hyperlink type not handled above is stored with an empty target string.
            Dictionary<string, RectangleF> link = new Dictionary<string, RectangleF>();
            link.Add(fileName, bounds);
            m_hyperLinks.Add(link);

        }
        private void AddHyperLink(WPicture picture, LayoutedWidget ltwidget)
        {
            // Uses the hyperlink currently in effect. When the picture is followed directly by a
            // field end mark, the hyperlink field closes there, so currHyperlink is cleared and
            // later content is not linked.
            AddHyperLink(this.currHyperlink, ltwidget.Bounds);
            if (picture.NextSibling is WFieldMark && (picture.NextSibling as WFieldMark).Type == FieldMarkType.FieldEnd)
                this.currHyperlink = null;
        }

        void UpdateBookmarkTargetBoundsAndPageNumber(BookmarkHyperlink bmhyperlink, string bmHyperlinkValue)
        {
            // The first laid-out bookmark with an exactly matching name supplies the target. If no
            // bookmark matches, the target fields are left unchanged.
            foreach (BookmarkPosition bmPosition in DocumentLayouter.Bookmarks)
            {
                if (bmPosition.BookmarkName == bmHyperlinkValue)
                {
                    bmhyperlink.TargetBounds = bmPosition.Bounds;
                    bmhyperlink.TargetPageNumber = bmPosition.PageNumber;
                    break;
                }
            }
        }

        void UpdateTOCLevel(WParagraph paragraph, BookmarkHyperlink bookmark)
        {
            // The "_Toc" prefix check here is case-sensitive, unlike the lower-cased check in
            // AddHyperLink.
            if (bookmark.HyperlinkValue != null && bookmark.HyperlinkValue.StartsWithExt("_Toc"))
            {
                // Style names are compared lower-cased with spaces removed, so "Heading 1" matches
                // "heading1". A paragraph with no style name is treated as "normal".
                string styleName = paragraph.StyleName;
                if (styleName != null)
                    styleName = styleName.ToLower().Replace(" ", "");
                else
                    styleName = "normal";

                foreach (TableOfContent toc in paragraph.Document.TOC.Values)
                {
                    // Refreshes the style-to-level map before reading it, so it reflects the
                    // document's current styles.
                    toc.UpdateTOCStyleLevels();
                    // The level is the 1-based position in the TOCLevels enumeration, not the
                    // dictionary key.
                    int i = 1;
                    foreach (KeyValuePair<int, List<string>> tocLevel in toc.TOCLevels)
                    {
                        foreach (string styleToc in tocLevel.Value)
                        {
                            if (styleName == styleToc.ToLower().Replace(" ", ""))
                            {
                                bookmark.TOCLevel = i;
                                bookmark.TOCText = paragraph.Text;
                                // This break leaves only the innermost loop. A later level or a
                                // later TOC that also lists the style overwrites TOCLevel and
                                // TOCText, so the last match wins.
                                break;
                            }
                        }
                        i++;
                    }
                }
            }
        }

        #region Measure

        /// <summary>
        /// Measures the split index of the specified text depends on the client width.
        /// </summary>
        /// <param name="text">The specified text</param>
        /// <param name="measurer">The source measure</param>
        /// <param name="offset">The size to fit in.</param>
        /// <param name="bSplitByChar"></param>
        /// <param name="bIsInCell"> true if the text in the table</param>
        /// <param name="clientWidth">Client width for the page.</param>
        /// <param name="clientActiveAreaWidth">Active area width for the page.</param>
        /// <param name="isSplitByCharacter">Need to check if the word is split to characters or not.</param>
        public int GetSplitIndexByOffset(string text, ITextMeasurable measurer, double offset, bool bSplitByChar,
            bool bIsInCell, float clientWidth, float clientActiveAreaWidth, bool isSplitByCharacter)
        {
            // Returns the index of the last character that fits within offset. It first adds whole
            // words until the next word would overflow, then hands the result to UpdateResIndex
            // for refinement.
            if (text == null)
                throw new ArgumentNullException("text");

            if (measurer == null)
                throw new ArgumentNullException(nameof(measurer));

            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", offset, "Value can not be less 0");

            int resIndex = -1;
            if (clientWidth == 0)
            {
                // A zero client width falls back to the available offset, so the zero-offset check
                // below can still stop early.
                clientWidth = (float)offset;
            }
            if (text.Length == 0)
                return resIndex;

            if (offset <= 0 && clientWidth > 0)
                return resIndex;

            int wordLength = 0;
            int curLength = 0;
            double width = 0;
            //Takes substring until width greater than specified offset
            while ((curLength = GetWordLength(text, wordLength)) > -1)
            {
                SizeF charSize = measurer.Measure(text.Substring(wordLength, curLength));
                if (charSize.Width + width > offset)
                {
                    // On overflow the consumed length is reset, so resIndex becomes −1 and
                    // UpdateResIndex measures prefixes one character at a time. When all of the
                    // text fits, resIndex ends as text.Length − 1.
                    wordLength = 0;
                    break;
                }

                width += charSize.Width;
                wordLength += curLength;
            }
            resIndex = wordLength - 1;

            resIndex = UpdateResIndex(text, measurer, resIndex, bSplitByChar, bIsInCell, offset, clientWidth, clientActiveAreaWidth, isSplitByCharacter);

            return resIndex;
        }

        internal int UpdateResIndex(string text, ITextMeasurable measurer, int resIndex, bool bSplitByChar, bool bIsInCell,
                double offset, float clientWidth, float clientActiveAreaWidth, bool isSplitByCharacter)
        {
            // Searches for the first prefix wider than offset. For "Hello" where "Hel" fits but
            // "Hell" does not, the loop stops at i = 3, giving resIndex 2. If every prefix fits,
            // resIndex keeps its incoming value.
            if (resIndex < 0 || bSplitByChar || bIsInCell)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    SizeF textSize = measurer.Measure(text.Substring(0, i + 1));


                    if (textSize.Width > offset) // Entry found
                    {
                        resIndex = i - 1;
                        // Even the first character is too wide. Inside a cell, if that character
                        // is wider than the whole cell, index 0 is returned so the character takes
                        // a line of its own and is not pushed on again.
                        if (resIndex == -1)
                        {
                            if (bIsInCell)
                            {
                                float width = GetCellWidth(measurer as WTextRange);
                                if (textSize.Width > width)
                                    resIndex = 0;
                            }
                        }

                        // A negative client width also forces the first character onto the line.
                        if (clientWidth < 0)
                            resIndex = 0;

                        break;
                    }
                }
            }

            string[] words = text.Split(new char[] { ' ' });
            // Only for text containing a character in the ranges checked by IsUnicodeText. The
            // split moves back one when the next character is a begin character or the current one
            // is a leading character, so that pair moves to the next line. It then moves forward
            // one when the next character may overflow, keeping that character on the current
            // line.
            if (IsUnicodeText(text))
            {
                if (resIndex > -1)
                {
                    if (((text.Length > resIndex + 1) &&
                        IsBeginCharacter(text[resIndex + 1]))
                        || IsLeadingCharacter(text[resIndex]))
                        resIndex -= 1;
                    if (text.Length > resIndex + 1 &&
                        IsOverFlowCharacter(text[resIndex + 1]))
                        resIndex++;
                }
            }
            else if (words.Length >= 1)
            {
                // For other text, a first word wider than the active area cancels the split unless
                // character splitting was requested. The −1 then becomes the whole text below, so
                // the long word is not broken.
                SizeF textsize = measurer.Measure(words[0]);
                if (textsize.Width > clientActiveAreaWidth && !isSplitByCharacter)
                {
                    resIndex = -1;
                }
            }

            // −1 at this point means no split position was chosen, and the whole text is returned
            // as one piece.
            if (resIndex < 0)
                resIndex = text.Length - 1;


            return resIndex;
        }

        /// <summary>
        /// method to find a character is a leading character or not
        /// </summary>
        /// <param name="c">character</param>
        /// <returns>returns the character is a leading character or not</returns>
        internal bool IsLeadingCharacter(char c)
        {
            // UpdateResIndex moves the split back when one of these characters ends the line, so
            // the character starts the next line together with what follows it.
            switch (c)
            {
                case '"':
                case '$':
                case '\'':
                case '(':
                case '[':
                case '{':
                case '\u009D':
                case '\u3008':
                case '\u300A':
                case '\u300C':
                case '\u300E':
                case '\u3010':
                case '\u3014':
                case '\uFF04':
                case '\uFF09':
                case '\uFF4B':
                case '\uFF5A':
                case '\uFFE1':
                case '\uFFE5':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Method to check whether the character is a begin character or not
        /// </summary>
        /// <param name="c">Character to be checked</param>
        /// <returns>true or false</returns>
        public bool IsBeginCharacter(char c)
        {
            // UpdateResIndex moves the split back when one of these characters would start the
            // next line, so it is carried down together with the character before it.
            switch (c)
            {
                case '!':
                case '%':
                case ')':
                case ',':
                case '.':
                case '?':
                case ']':
                case '}':
                case '\u3001':
                case '\u3009':
                case '\u300B':
                case '\u300D':
                case '\u3015':
                case '\u301F':
                case '\u302A':
                case '\u3046':
                case '\u3048':
                case '\u3064':
                case '\u306D':
                case '\u306F':
                case '\u3084':
                case '\u3086':
                case '\u30A2':
                case '\u30A4':
                case '\u30A8':
                case '\u30AF':
                case '\u30FC':
                case '\uFF09':
                case '\uFF0E':
                case '\uFF3D':
                case '\uFF3F':
                case '\uFF5D':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Method to check whether the character is an overflow character or not
        /// </summary>
        /// <param name="c">Character to be checked</param>
        /// <returns>true or false</returns>
        internal bool IsOverFlowCharacter(char c)
        {
            // UpdateResIndex lets one of these characters stay at the end of the current line even
            // when it goes past the width.
            switch (c)
            {
                case ',':
                case '.':
                case '`':
                case '\uFF0E':
                case '\uFF61':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Method to Check whether the text contains Unicode
        /// </summary>
        /// <param name="text">Text to be checked</param>
        /// <returns>true or false</returns>
        public bool IsUnicodeText(string text)
        {
            bool IsUnicode = false;

            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char ch = text[i];
                    // Returns true as soon as any character falls into one of the listed code
                    // point ranges. Null or empty text returns false.
                    if ((ch >= 0x3000 && ch <= 0x30FF) || (ch >= 0xFF00 && ch <= 0xFFEF)
                        || (ch >= 0x4E00 && ch <= 0x9FAF) ||
                        (ch >= 0x3400 && ch <= 0x4DBF) ||
                        ch >= 0xAC00 && ch <= 0xFFEF || ch >= 0x0D80 && ch <= 0x0DFF)
                    {
                        IsUnicode = true;
                        break;
                    }
                }
            }
            return IsUnicode;
        }

        /// <summary>
        /// Gets previous sibling of TextRange ignoring TextRange of FieldText, PageNumber, PageCount  
        /// </summary>
        /// <param name="textRange">TextRange to find previous sibling</param>
        /// <returns>Entity that was found as previous sibling, otherwise null</returns>
        public Entity GetPreviousSibling(WTextRange textRange)
        {
            // Walks backwards past bookmark starts and ends, field marks and widgets flagged as
            // skipped during layout. It returns the first other entity, which need not be a text
            // range, or null at the start of the paragraph.
            Entity tempRun = textRange.PreviousSibling as Entity;
            while (tempRun != null && (!(tempRun is WTextRange) || ((tempRun as IWidget).LayoutInfo.IsSkip)))
            {
                if (tempRun is BookmarkStart || tempRun is BookmarkEnd ||
                    tempRun is WFieldMark || (tempRun is IWidget && (tempRun as IWidget).LayoutInfo != null
                    && (tempRun as IWidget).LayoutInfo.IsSkip))
                    tempRun = tempRun.PreviousSibling as Entity;
                else
                    return tempRun;
            }
            return tempRun;
        }
        /// <summary>
        /// Gets the cell width.
        /// </summary>
        /// <param name="paraItem">The para item.</param>
        public float GetCellWidth(ParagraphItem paraItem)
        {
            // Finds the owning paragraph. The direct owner is tried first, then a paragraph
            // reached through an inline content control or XML item, then the paragraph that owns
            // the text range's base character format.
            WParagraph ownerwTextBody = paraItem.Owner as WParagraph;
            if (ownerwTextBody == null)
            {
                if (paraItem.Owner is InlineContentControl || paraItem.Owner is XmlParagraphItem)
                    ownerwTextBody = paraItem.GetOwnerParagraphValue();
                else if (paraItem is WTextRange && (paraItem as WTextRange).ParaItemCharFormat.BaseFormat.OwnerBase is WParagraph)
                    ownerwTextBody = ((paraItem as WTextRange).ParaItemCharFormat.BaseFormat.OwnerBase as WParagraph);
            }
            float cellWidth = 0;
            if (ownerwTextBody != null)
            {
                WTextBody ownerTextBody = ownerwTextBody.OwnerTextBody;
                // Climbs out of block content controls so text inside them still finds its
                // enclosing cell. Any other owner stops the climb.
                while (!(ownerTextBody is WTableCell) && ownerTextBody != null)
                {
                    //Cell width is collected also if the text is placed inside the content control
                    if (ownerTextBody.Owner is BlockContentControl)
                        ownerTextBody = (ownerTextBody.Owner as BlockContentControl).Owner as WTextBody;
                    else
                        break;
                }
                if (ownerTextBody != null && (ownerTextBody as IWidget).LayoutInfo is CellLayoutInfo)
                {
                    CellLayoutInfo cellInfo = (ownerTextBody as IWidget).LayoutInfo as CellLayoutInfo;
                    if (cellInfo != null)
                        cellWidth = cellInfo.CellContentLayoutingBounds.Width;
                }
            }
            // Paragraph margins are subtracted, plus the first-line indent and list tab on the
            // first line. For example, a 200-point cell with margins 10 and 10, indent 15 and tab
            // 5 gives 160. Outside a cell the width starts at 0, so the clamp below returns 0.
            if (ownerwTextBody != null && (ownerwTextBody as IWidget).LayoutInfo is ParagraphLayoutInfo)
            {
                ParagraphLayoutInfo paraInfoo = (ownerwTextBody as IWidget).LayoutInfo as ParagraphLayoutInfo;
                cellWidth -= (paraInfoo.Margins.Left + paraInfoo.Margins.Right +
                (paraInfoo.IsFirstLine ? paraInfoo.FirstLineIndent + paraInfoo.ListTab : 0));

            }
            if (cellWidth < 0)
                cellWidth = 0;
            return cellWidth;
        }
        #endregion

        /// <summary>
        /// Gets the key of the PDF font collection for the specified font.
        /// </summary>
        internal string GetPdfFontCollectionKey(Font font, bool isUnicode)
        {
            // Builds the key from the lower-cased name, style, size and flag. For example, Arial
            // Bold at 12 points with isUnicode true gives "arial;Bold;12;True", so any change in
            // these values selects a different cached font.
            return font.Name.ToLower() + ";" + font.Style + ";" + font.Size + ";" + isUnicode;
        }

        internal bool IsUnicode(string text)
        {
            if (text == null)
                return false;

            for (int i = 0; i < text.Length; i++)
            {
                // Any character above 255 needs a Unicode font. This is a wider test than
                // IsUnicodeText, which checks only specific ranges.
                if (text[i] > 255)
                    return true;
            }

            return false;
        }

        #region Private Helpers
        #region GetSplitIndexByOffset-Overload-Helper-Method
        // gets the length of the word
        private int GetWordLength(string text, int startIndex)
        {
            // Returns −1 when startIndex is at or past the end. A word ends at a space that is
            // followed by a non-space, and the returned length includes that space: for "ab cd"
            // from 0 it returns 3. Once the scan reaches the last character it returns 1, so the
            // final word is consumed one character per call.
            int length = -1;
            int strLen = text.Length - startIndex;
            if (strLen > 0)
            {
                // gets the length of word before the spaces
                for (int i = startIndex, j = text.Length; i < j; i++)
                {
                    if (i == j - 1)
                    {
                        // end of string
                        length = 1;
                        break;
                    }
                    else if (text[i] == ' ' && text[i + 1] != ' ')
                    {
                        // end of word
                        length = i - startIndex + 1;
                        break;
                    }

                }
            }
            return length;
        }

        #endregion
        #endregion
        #endregion
        #region IDisposable

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Close()
        {
            // Disposes the graphics before its backing bitmap, then empties and drops the
            // collections. A second call finds every field null and does nothing.
            if (m_graphics != null)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
            if (m_graphicsBmp != null)
            {
                m_graphicsBmp.Dispose();
                m_graphicsBmp = null;
            }
            if (m_hyperLinks != null)
            {
                m_hyperLinks.Clear();
                m_hyperLinks = null;
            }
            if (m_overLappedShapeWidgets != null)
            {
                m_overLappedShapeWidgets.Clear();
                m_overLappedShapeWidgets = null;
            }
            if (ClipBoundsContainer != null)
            {
                ClipBoundsContainer.Clear();
                ClipBoundsContainer = null;
            }
            if (m_fontmetric != null)
                m_fontmetric = null;

            if (m_commentMarks != null)
            {
                m_commentMarks.Clear();
                m_commentMarks = null;
            }
            if (m_previousLineCommentStartMarks != null)
            {
                m_previousLineCommentStartMarks.Clear();
                m_previousLineCommentStartMarks = null;
            }
        }

        #endregion
    }
}
