/*
 * Turns document formatting into PDF drawing state and records where links sit on the page. Border
 * and underline styles become configured PDF pens, and oversized pictures are shrunk and drawn.
 * Hyperlink areas go into lists the class keeps, while the current hyperlink is in use: bookmark
 * links go into BookmarkHyperlinksList paired with targets from Bookmarks, and other links go into
 * m_hyperLinks. GetSplitIndexByOffset measures text, then hands off to UpdateResIndex, which
 * applies a character-by-character fallback, CJK line-breaking adjustments and cell-width checks
 * to pick where a line breaks. Close clears the shared collections, so it has to come after all
 * rendering and link recording.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics.Fonts;
using Syncfusion.Layouting;

#endregion

namespace Syncfusion.DocToPdfConverter.Rendering {
	internal partial class PDFDrawingContext : DocumentLayouter
	{
        #region Pen

        /// <summary>
        /// Builds the pen for a document border. The color falls back to black when the border
        /// color is empty or has an ARGB value of zero, so a fully transparent black also counts as
        /// unset.
        /// </summary>
        PdfPen GetPen(Border border, bool isParagraphBorder)
        {
            float borderLineWidth = border.LineWidth;
            PdfPen pen = null;
            Color borderColor = Color.Black;
            Color color = border.Color;
            if (!color.IsEmpty)
            {
                if (border.Color.ToArgb() != 0)
                {
                    borderColor = border.Color;
                }
            }
            // Every style starts as a custom dash style at the border's own width. The switch
            // below then sets a dash pattern or compound lines for some styles only.
            pen = new PdfPen(new PdfColor(borderColor), border.LineWidth);
            pen.DashStyle = PdfDashStyle.Custom;

            switch (border.BorderType)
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
                // For table and other non-paragraph borders, Double triples the width and splits
                // it into two outer bands with a gap. With LineWidth 0.5 the pen is 1.5 wide, and
                // it draws 0–0.5 and 1–1.5 across its width, so each stroke keeps the original
                // width. Paragraph borders keep the plain single-width pen.
                case BorderStyle.Double:
                    if (!isParagraphBorder){
                        pen.Width = borderLineWidth * 3;
                        pen.CompoundArray = new float[] { 0.0f, 0.3333333f, 0.6666667f, 1.0f };
                    }
                    break;                
                // Triple applies to every border kind. At LineWidth 0.6 the pen is 3 wide, and the
                // compound pairs draw bands at 0–0.5, 1–2 and 2.5–3, so the middle stroke is twice
                // as thick as the outer ones.
                case BorderStyle.Triple:
                    pen.Width = borderLineWidth * 5;
                    pen.CompoundArray = new float[] { 0.0f, 0.1666667f, 0.3333333f, 0.6666667f, 0.8333333f, 1.0f };
                    break;
                // These styles leave the pen as it was created: the border width and color, with
                // the custom dash style and no pattern set here.
                case BorderStyle.Single:
                case BorderStyle.Thick:
                case BorderStyle.Hairline:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThickThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                case BorderStyle.ThinThickThinLargeGap:
                case BorderStyle.Wave:
                case BorderStyle.DoubleWave:
                case BorderStyle.DashDotStroker:
                case BorderStyle.Emboss3D:
                case BorderStyle.Engrave3D:
                case BorderStyle.Outset:
                case BorderStyle.Inset:
                case BorderStyle.TwistedLines1:
                    break;
                }
            // Square caps extend each end of a non-paragraph border line by half the pen width, so
            // segments that meet at a corner overlap instead of leaving a gap.
            if (!isParagraphBorder)
            {
                pen.StartCap = PdfLineCap.Square;
                pen.EndCap = PdfLineCap.Square;
            }
            return pen;
        }

        /// <summary>
        /// Same color fallback and dash patterns as the Border overload, but it has no width
        /// changes, compound lines or caps. Double and Triple come out as a single line of the
        /// given width.
        /// </summary>
        PdfPen GetPen(BorderStyle borderType,float borderLineWidth,Color borderColor)
        {
            PdfPen pen = null;
            Color color = Color.Black;
            if(!borderColor.IsEmpty && borderColor.ToArgb() != 0 )
            color = borderColor;
            pen = new PdfPen(new PdfColor(color),borderLineWidth);
            pen.DashStyle = PdfDashStyle.Custom;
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
                case BorderStyle.Outset:                    
                case BorderStyle.Inset:
                    break;
            }
            return pen;
        }

		/// <summary>
		/// Underline pen. Heavy dash and dot variants scale the given width, mostly by 1.75 and by
		/// 1.45 for DotDotDashHeavy, and use their own shorter patterns.
		/// </summary>
		private PdfPen GetPen(UnderlineStyle underlineStyle, float lineWidth, Color lineColor)
		{
            PdfPen pen = null;
            Color color = Color.Black;
            if (!lineColor.IsEmpty && lineColor.ToArgb() != 0)
                color = lineColor;
            pen = new PdfPen(new PdfColor(color), lineWidth);
            pen.DashStyle = PdfDashStyle.Custom;

            switch (underlineStyle)
            {
                case UnderlineStyle.DashLong:
                    pen.DashPattern = new float[] { 10.8F, 5.41F };
                    break;
                case UnderlineStyle.DashLongHeavy:
                    pen.Width = lineWidth * 1.75F;
                    pen.DashPattern = new float[] { 6.17F, 3.09F };
                    break;
                case UnderlineStyle.Dash:
                    pen.DashPattern = new float[] { 3, 5 };
                    break;
                case UnderlineStyle.DashHeavy:
                    pen.Width = lineWidth * 1.75F;
                    pen.DashPattern = new float[] { 3.05F, 1.628F };
                    break;
                case UnderlineStyle.Dotted:
                    pen.DashPattern = new float[] { 1, 2 };
                    break;
                case UnderlineStyle.DottedHeavy:
                    pen.Width = lineWidth * 1.75F;
                    pen.DashPattern = new float[] { 1.2F, 1 };
                    break;
                case UnderlineStyle.DotDash:
                    pen.DashPattern = new float[] { 4, 3, 1, 3 };
                    break;
                case UnderlineStyle.DotDashHeavy:
                    pen.Width = lineWidth * 1.75F;
                    pen.DashPattern = new float[] { 2.25F, 1.03F, 0.5F, 1.03F };
                    break;
                case UnderlineStyle.DotDotDash:
                    pen.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                    break;
                case UnderlineStyle.DotDotDashHeavy:
                    pen.Width = lineWidth * 1.45F;
                    pen.DashPattern = new float[] { 3.25F, 1.45F, 1, 1.45F, 1, 1.45F };
                    break;
                case UnderlineStyle.Thick:
                    pen.Width = lineWidth * 1.819375F;
                    break;
                case UnderlineStyle.Double:
                    pen.Width = lineWidth * 2.55F;
                    break;
                // The three wavy styles ignore lineWidth entirely and set a fixed width: a class
                // constant for Wavy, and literal values for WavyHeavy and WavyDouble.
                case UnderlineStyle.Wavy:
                    pen.Width = DEF_DINOFFC_LISTTEXT_FACTOR;
                    break;
                case UnderlineStyle.WavyHeavy:
                    pen.Width = 1.05F;
                    break;
                case UnderlineStyle.WavyDouble:
                    pen.Width = 0.05F;
                    break;
            }
            return pen;
		}

		#endregion Pen

		#region Picture ScaleImage

		/// <summary>
		/// Returns srcImage itself when it already fits in both dimensions. Otherwise it returns a
		/// new bitmap of exactly width by height and also draws it onto PDFGraphics at the origin.
		/// </summary>
		private Image ScaleImage(Image srcImage, float width, float height)
		{
            // If only one side is too large, both sides are still forced to the requested size, so
            // the image is stretched and its aspect ratio is not kept. For example, 200x50 into
            // 100x80 gives 100x80.
            if (srcImage.Width <= width && srcImage.Height <= height)
                return srcImage;
			int newX = 0;
			int newY = 0;

            // Fractions are truncated and non-positive sizes are raised to 1 so the Bitmap
            // constructor gets a valid size. For example, 120.7 by 0.4 becomes 120 by 1.
            int newWidth = (int)width;
            int newHeight = (int)height;

            if (newWidth <= 0)
                newWidth = 1;
            if (newHeight <= 0)
                newHeight = 1;

			Bitmap newImage = new Bitmap(newWidth, newHeight);
            // Copying the source DPI keeps the physical size the new bitmap reports consistent
            // with the original's resolution.
            newImage.SetResolution(srcImage.HorizontalResolution, srcImage.VerticalResolution);
            using (System.Drawing.Graphics scaleGraphics = System.Drawing.Graphics.FromImage(newImage))
            {
                scaleGraphics.DrawImage(srcImage, new Rectangle(newX, newY, newWidth, newHeight));
            }
			PdfImage pdfImage = GetPdfImage(newImage);
			PDFGraphics.DrawImage(pdfImage,new Rectangle(newX,newY,newWidth,newHeight));
            return newImage;
		}

		#endregion

		#region Hyperlinks
        /// <summary>
        /// BookmarkHyperlinksList holds single-entry dictionaries keyed by bookmark name. This
        /// method merges the new bounds into an entry the current hyperlink already owns, claims an
        /// entry whose target is known but whose source is not yet set, or else appends a new
        /// entry.
        /// </summary>
        private void AddLinkToBookmark(RectangleF bounds, string bookmarkName, bool isTargetNull)
        {
            BookmarkHyperlink bookmarkHyperlink = null;
            BookmarkHyperlink bookmarkHyperlink1 = null;
            // bookmarkHyperlink is not reset between list entries. Once a match owned by the
            // current hyperlink is found, it is processed again on later passes unless a later
            // entry with the same name replaces it.
            for (int i = 0; i < BookmarkHyperlinksList.Count; i++)
            {
                foreach (KeyValuePair<string, BookmarkHyperlink> myStackKey in BookmarkHyperlinksList[i])
                {
                    if (myStackKey.Key == bookmarkName)
                    {
                        bookmarkHyperlink = myStackKey.Value;
                        break;
                    }
                }
                // An entry owned by a different hyperlink is not reused. It is remembered in
                // bookmarkHyperlink1 only when its target position is known, so a new entry can
                // copy that target without searching Bookmarks again.
                if (bookmarkHyperlink != null && bookmarkHyperlink.Hyperlink != null && bookmarkHyperlink.Hyperlink != this.currHyperlink)
                {
                    bookmarkHyperlink1 = bookmarkHyperlink.TargetBounds != RectangleF.Empty ? bookmarkHyperlink : null;
                    bookmarkHyperlink = null;
                }
                if (bookmarkHyperlink != null)
                {
                    // When the source is already set, the link spans several runs, so the source
                    // grows to the union of both rectangles. For example, (10,20,30,10) joined
                    // with (50,20,20,10) gives (10,20,60,10). The target is then looked up again.
                    if (bookmarkHyperlink.SourceBounds != RectangleF.Empty)
                    {
                        float x = bookmarkHyperlink.SourceBounds.X;
                        float y = bookmarkHyperlink.SourceBounds.Y;
                        float width = bookmarkHyperlink.SourceBounds.Width;
                        float height = bookmarkHyperlink.SourceBounds.Height;
                        if (x > bounds.X)
                            x = bounds.X;
                        if (y > bounds.Y)
                            y = bounds.Y;
                        width = Math.Max(bookmarkHyperlink.SourceBounds.Right, bounds.Right) - x;
                        height = Math.Max(bookmarkHyperlink.SourceBounds.Bottom, bounds.Bottom) - y;
                        bookmarkHyperlink.SourceBounds = new RectangleF(x, y, width, height);
                        this.UpdateBookmarkTargetBoundsAndPageNumber(bookmarkHyperlink, bookmarkHyperlink.HyperlinkValue);
                    }
                    else if (bookmarkHyperlink.TargetBounds != RectangleF.Empty)
                    {
                        // An entry with a known target but no source gets its source from this
                        // call, on the current page and owned by the current hyperlink.
                        bookmarkHyperlink.SourceBounds = bounds;
                        bookmarkHyperlink.SourcePageNumber = PageNumber;
                        bookmarkHyperlink.Hyperlink = this.currHyperlink;
                    }
                }
            }
            // No reusable entry was found. A new one is made, and its target is marked as null,
            // copied from another hyperlink's entry with the same name, or looked up in Bookmarks,
            // in that order of preference.
            if (bookmarkHyperlink == null)
            {
                Dictionary<string, BookmarkHyperlink> linkEntry = new Dictionary<string, BookmarkHyperlink>();
                BookmarkHyperlink bookmarkLink = new BookmarkHyperlink();
                bookmarkLink.HyperlinkValue = bookmarkName;
                bookmarkLink.SourceBounds = bounds;
                bookmarkLink.SourcePageNumber = PageNumber;
                bookmarkLink.Hyperlink = this.currHyperlink;
                if (isTargetNull)
                    bookmarkLink.IsTargetNull = isTargetNull;
                else if (bookmarkHyperlink1 != null && bookmarkHyperlink1.HyperlinkValue == bookmarkLink.HyperlinkValue)
                {
                    bookmarkLink.TargetBounds = bookmarkHyperlink1.TargetBounds;
                    bookmarkLink.TargetPageNumber = bookmarkHyperlink1.TargetPageNumber;
                }
                else
                    this.UpdateBookmarkTargetBoundsAndPageNumber(bookmarkLink, bookmarkName);
                linkEntry.Add(bookmarkLink.HyperlinkValue, bookmarkLink);
                BookmarkHyperlinksList.Add(linkEntry);
            }
        }
        /// <summary>
        /// Unlike AddLinkToBookmark, this always appends a new entry and never merges. The target
        /// is first looked up in Bookmarks, then overwritten by every earlier entry with the same
        /// name, so the last match in the list wins, even when isTargetNull was set.
        /// </summary>
        private void CreateAndAddLinkToBookmark(RectangleF bounds, string bookmarkName, bool isTargetNull)
        {
            Dictionary<string, BookmarkHyperlink> linkEntry = new Dictionary<string, BookmarkHyperlink>();
            BookmarkHyperlink bookmarkLink = new BookmarkHyperlink();
            bookmarkLink.HyperlinkValue = bookmarkName;
            bookmarkLink.SourceBounds = bounds;
            bookmarkLink.SourcePageNumber = PageNumber;
            bookmarkLink.Hyperlink = this.currHyperlink;
            if (isTargetNull)
                bookmarkLink.IsTargetNull = isTargetNull;
            else
                this.UpdateBookmarkTargetBoundsAndPageNumber(bookmarkLink, bookmarkName);
            if (BookmarkHyperlinksList.Count != 0)
            {
                for (int x = 0; x < BookmarkHyperlinksList.Count; x++)
                {
                    foreach (KeyValuePair<string, BookmarkHyperlink> myStackKey in BookmarkHyperlinksList[x])
                    {
                        if (myStackKey.Key == bookmarkName)
                        {
                            bookmarkLink.TargetBounds = myStackKey.Value.TargetBounds;
                            bookmarkLink.TargetPageNumber = myStackKey.Value.TargetPageNumber;
                        }
                    }
                }
            }
            linkEntry.Add(bookmarkLink.HyperlinkValue, bookmarkLink);
            BookmarkHyperlinksList.Add(linkEntry);
        }

        /// <summary>
        /// Links to files and web pages get the field's local reference appended after a '#'.
        /// E-mail links use the URI alone. Any other hyperlink type is stored with an empty string
        /// as its key.
        /// </summary>
        private void AddHyperLink(Hyperlink hyperlink, RectangleF bounds)
		{
			string hyperLinkValue = "";
			string localRef = string.Empty;
            if (hyperlink.Field.IsLocal && hyperlink.Field.LocalReference != null && hyperlink.Field.LocalReference != string.Empty)
            {
                localRef = "#" + hyperlink.Field.LocalReference;
            }
            string bookmarkName;
			switch (hyperlink.Type)
			{
				case HyperlinkType.FileLink:
                    hyperLinkValue = hyperlink.FilePath + localRef;
					break;

				case HyperlinkType.EMailLink:
                    hyperLinkValue = hyperlink.Uri ;
					break;

				case HyperlinkType.WebLink :
                    hyperLinkValue = hyperlink.Uri + localRef;
					break;
				case HyperlinkType.Bookmark:
					// All double quotes are removed from the field value to get the bookmark name,
					// and the link is recorded in the bookmark list instead of m_hyperLinks.
					bookmarkName = hyperlink.Field.FieldValue.Replace("\"", string.Empty);
                    // For TOC bookmarks, matched case-insensitively, the clickable area is widened
                    // to the paragraph height. It also takes the whole paragraph rectangle unless
                    // the run starts left of the paragraph, in which case the run keeps its own X
                    // and width.
                    if (hyperlink.BookmarkName.ToLower().StartsWithExt("_toc"))
                    {
                        if(bounds.X < CurrParagraphBounds.X)
                            bounds= new RectangleF(bounds.X,CurrParagraphBounds.Y, bounds.Width,CurrParagraphBounds.Height);
                        else
                        bounds = CurrParagraphBounds;
                    }
					AddLinkToBookmark(bounds, bookmarkName, false);
					return;
			}
			// Each link is stored as its own single-entry dictionary, so the same link value can
			// appear many times in m_hyperLinks.
			Dictionary<string, RectangleF> myStack = new Dictionary<string, RectangleF>();
			myStack.Add(hyperLinkValue, bounds);
			m_hyperLinks.Add(myStack);
		}

		/// <summary>
		/// Requires currHyperlink to be set, since its field is read first. The picture's layout
		/// bounds become the clickable area.
		/// </summary>
		private void AddHyperLink(WPicture picture, LayoutedWidget ltwidget)
		{
            // A picture outside the link's field result ends the link, as a text range does.
            if (!IsValidFieldResult(this.currHyperlink.Field, picture))
            {
                this.currHyperlink = null;
                return;
            }
			AddHyperLink(this.currHyperlink, ltwidget.Bounds);
            // A picture just before the field end mark is the last item of the link, so clearing
            // currHyperlink keeps following items from being linked.
            if (picture.NextSibling is WFieldMark && (picture.NextSibling as WFieldMark).Type == FieldMarkType.FieldEnd)
				this.currHyperlink=null;
		}

        /// <summary>
        /// Copies bounds and page from the first Bookmarks entry whose name matches exactly. When
        /// nothing matches, the target fields are left as they were.
        /// </summary>
        private void UpdateBookmarkTargetBoundsAndPageNumber(BookmarkHyperlink bmhyperlink, string bmHyperlinkValue)
        {
            foreach (BookmarkPosition bookmarkPosition in Bookmarks)
            {
                if (bookmarkPosition.BookmarkName == bmHyperlinkValue)
                {
                    bmhyperlink.TargetBounds = bookmarkPosition.Bounds;
                    bmhyperlink.TargetPageNumber = bookmarkPosition.PageNumber;
                    break;
                }
            }
        }
        #endregion Hyperlinks

        /// <summary>
        /// Updates the TOC level of the bookmark by comparing the paragraph style with the TOC levels in the docIO.TOC hashtable.
        /// </summary>
        private void UpdateTOCLevel(WParagraph paragraph, BookmarkHyperlink bookmark)
        {
            // Here the "_Toc" prefix is compared as written, while AddHyperLink lowercases the
            // name before checking it.
            if (bookmark.HyperlinkValue != null && bookmark.HyperlinkValue.StartsWithExt("_Toc"))
            {
                string paraStyleName = paragraph.StyleName;
                if (paraStyleName != null)
                {
                    // Style names are lowercased and stripped of spaces on both sides of the
                    // comparison, so "Heading 2" matches "heading2". A paragraph with no style
                    // name is treated as "normal".
                    paraStyleName = (paraStyleName as string).ToLower().Replace(" ", "");
                }
                else
                    paraStyleName = "normal";

				// Each TOC's style levels are refreshed before they are compared, so the mapping
				// reflects the current document.
				foreach (TableOfContent toc in paragraph.Document.TOC.Values)
                {
                    toc.UpdateTOCStyleLevels();
                    // The level is the 1-based position of the matching entry in TOCLevels'
                    // enumeration order, not its key. Only the innermost loop breaks, so a later
                    // level or another TOC that also matches overwrites the result, and the last
                    // match wins.
                    int cnt = 1;
                    foreach (KeyValuePair<int, List<string>> kvStyle in toc.TOCLevels)
                    {
                        foreach (string styleName in kvStyle.Value)
                        {
                            if (paraStyleName == styleName.ToLower().Replace(" ", ""))
                            {
                                bookmark.TOCLevel = cnt;
                                bookmark.TOCText = paragraph.Text;
                                break;
                            }
                        }
                        cnt++;
                    }
                }
            }
        }
		#region Splitting

		/// <summary>
		/// Returns the index of the last character that fits within offset. The value text.Length -
		/// 1 means the whole text, and -1 is returned only for empty text or a zero offset with
		/// positive client width.
		/// </summary>
		public int GetSplitIndexByOffset(string text, ITextMeasurable measurer, double offset, bool bSplitByChar, bool bIsInCell,
			float clientWidth, float clientActiveAreaWidth, bool isSplitByCharacter)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (measurer == null)
				throw new ArgumentNullException(nameof(measurer));
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", (object)offset,
				  "Value can not be less 0");
			int resIndex = -1;
			// A zero clientWidth is replaced by the offset, so the later check that forces index 0
			// for negative client width does not trigger.
			if (clientWidth == 0)
				clientWidth = (float)offset;
			if (text.Length > 0 && (offset > 0 || clientWidth <= 0))
			{
				System.Drawing.SizeF measuredSize;
				int endIndex = 0; int start = 0; double width = 0;
				// Adds measured word widths, space included, until the running total would exceed
				// offset. GetWordLength hands back single characters after the last space. For "ab
				// cd" it measures "ab " and then "c" and "d".
				while ((endIndex = GetWordLength(text, start)) > -1)
				{
					measuredSize = measurer.Measure(text.Substring(start, endIndex));
					if (measuredSize.Width + width > offset)
					{
						// Any overflow resets start to 0, so resIndex becomes -1. The word pass
						// only decides whether the whole text fits, and UpdateResIndex then finds
						// the exact break character by character.
						start = 0;
						break;
					}

					width += measuredSize.Width;
					start += endIndex;
				}
				resIndex = start - 1;

				resIndex = UpdateResIndex(text, measurer, resIndex, bSplitByChar, bIsInCell, offset, clientWidth, clientActiveAreaWidth, isSplitByCharacter);
			}
			return resIndex;
		}

		internal int UpdateResIndex(string text, ITextMeasurable measurer, int resIndex, bool bSplitByChar, bool bIsInCell, double offset, 
			float clientWidth, float clientActiveAreaWidth, bool isSplitByCharacter)
		{
			// The character-by-character search runs on overflow or whenever splitting by
			// character or inside a table cell, even if the word pass found that everything fits.
			if (resIndex < 0 || bSplitByChar || bIsInCell)
			{
				for (int i = 0; i < text.Length; i++)
				{
					// Each prefix is measured again from the start, so a kerned or shaped width of
					// the whole prefix is compared against offset, not a sum of single-character
					// widths. This costs one measurement per character.
					SizeF measuredSize1 = measurer.Measure(text.Substring(0, i + 1));

					if (measuredSize1.Width > offset)
					{
						resIndex = i - 1;
						// The first character alone is too wide. In a cell it is still placed on
						// the line when it is wider than the cell's usable width too, because no
						// line in that cell could hold it.
						if (resIndex == -1)
						{
							if(bIsInCell)
							{
								float cellWidth = GetCellWidth(measurer as WTextRange);
								if(measuredSize1.Width > cellWidth)
								{
									resIndex = 0;		
								}
							}
						}
						// A negative client width forces the break after the first character no
						// matter what was measured.
						if (clientWidth < 0)
						{
							resIndex = 0;
						}
						break;
					}
				}
			}
			// The text is split on single spaces so the first word can be measured for the non-CJK
			// check below. An empty string still gives one element.
			string[] wordText = text.Split(new char[]{' '});
			if (IsUnicodeText(text))
			{
				if (resIndex > -1)
				{
					// CJK line-breaking rules. The break moves back one character when the next
					// character may not start a line or the current one may not end a line. It
					// then moves forward one when the next character is punctuation that may hang
					// at the end of a line.
					if ((text.Length > resIndex + 1 && IsBeginCharacter(text[resIndex + 1])) ||
						IsLeadingCharacter(text[resIndex]))
					{
						resIndex--;
					}
					if (text.Length > resIndex + 1 && IsOverFlowCharacter(text[resIndex + 1]))
					{
						resIndex++;
					}
				}
			}
			else if (wordText.Length >= 1)
			{
				// For non-CJK text, a first word wider than the active area resets the index to -1
				// unless character splitting is requested. The final step then turns -1 into the
				// whole text, so the word is not broken.
				SizeF measuredSize2 = measurer.Measure(wordText[0]);
				if (measuredSize2.Width > clientActiveAreaWidth && !isSplitByCharacter)
				{
					resIndex = -1;
				}
			}
			// -1 always ends as text.Length - 1, so the caller keeps the whole text on this line.
			if (resIndex < 0)
			{
				resIndex = text.Length - 1;
			}
			return resIndex;
		}

		/// <summary>
		/// Returns the length from startIndex through the first space that is followed by a
		/// non-space, so a run of spaces stays with the word before it. It returns 1 when the scan
		/// reaches the last character, and -1 once startIndex is at or past the end.
		/// </summary>
		int GetWordLength(string text, int startIndex)
		{
			int length = -1;
			int speratorCount = text.Length - startIndex;
			if (speratorCount > 0)
			{
				for (int i = startIndex, count = text.Length; i < count; i++)
				{
					// This check comes before the space test, so text[i + 1] is never read past
					// the end. It also means any tail with no later breaking space is handed back
					// one character at a time.
					if (i == count - 1)
					{
						length = 1;
						break;
					}
					if (text[i] == ' ' && text[i + 1] != ' ')
					{
						length = i - startIndex + 1;
						break;
					}
				}
			}
			return length;
		}

        /// <summary>
        /// This function is used to check whether the specified char is leading char.
        /// </summary>
        internal bool IsLeadingCharacter(char c)
        {
            // A true result moves the break back by one so this character is not left alone at the
            // end of a line.
            switch (c)
            {
                case '"':
                case '$':
                case '\'':
                case '(':
                case '[':
                case '{':
                case '\u009D':
                case '〈':
                case '《':
                case '「':
                case '『':
                case '【':
                case '〔':
                case '＄':
                case '）':
                case 'ｋ':
                case 'ｚ':
                case '￡':
                case '￥':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This function is used to check whether the specified char is begin char.
        /// </summary>
        public bool IsBeginCharacter(char c)
        {
            // A true result for the character after the break moves the break back by one so this
            // character is not placed at the start of the next line.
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
                case '、':
                case '〉':
                case '》':
                case '」':
                case '〕':
                case '〟':
                case '\u302A':
                case 'う':
                case 'え':
                case 'つ':
                case 'ね':
                case 'は':
                case 'や':
                case 'ゆ':
                case 'ア':
                case 'イ':
                case 'エ':
                case 'ク':
                case 'ー':
                case '）':
                case '．':
                case '］':
                case '＿':
                case '｝':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This function is used to check whether the specified char is overflow char.
        /// </summary>
        internal bool IsOverFlowCharacter(char c)
        {
            // A true result for the character after the break keeps it on the current line by
            // moving the break forward by one.
            switch (c)
            {
                case ',':
                case '.':
                case '`':
                case '．':
                case '｡':
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// This function is used to check whether the specified text has a unicode character.
        /// </summary>
        public bool IsUnicodeText(string text)
        {
            // Stops at the first character in any listed range. Null or empty text gives false,
            // and text that is entirely Latin gives false.
            bool isUnicode = false;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    // CJK Punctuations, Hiragana, Katakana, Halfwidth and Fullwidth Forms
                    if ((c >= 0x3000 && c <= 0x30ff) || // CJK Punctuation, Hirgana, Katakana
                    (c >= 0xff00 && c <= 0xffef) ||
                    (c >= 0x4e00 && c <= 0x9faf) || //CJK
                    (c >= 0x3400 && c <= 0x4DBF) || // CJK extension 
                    (c >= 0xAC00 && c <= 0xFFEF) || // Hangul syllables
                    (c >= 0x0D80 && c <= 0x0DFF)   // Sinhala Character range
                    )
                    {
                        isUnicode = true;
                        break;
                    }
                }
            }
            return isUnicode;
        }

        #endregion
        #region Obsolete code

        //Principle : Should return the text range's previous siblings, which has valid text.
        //Either contains only valid text or atleast one char with valid text with some skipped char or skipped textranges
        /// <summary>
        /// Gets the previous sibling.
        /// </summary>
        /// <param name="textRange">The text range.</param>
        public Entity GetPreviousSibling(WTextRange textRange)
        {
            // Walks backward past bookmark starts and ends, field marks and widgets marked to
            // skip. It returns the first text range that is not skipped, the first other entity it
            // cannot skip, or null when nothing precedes it.
            Entity textEntity = null;
            textEntity = textRange.PreviousSibling as Entity;

             while (textEntity != null && (!(textEntity is WTextRange) || (textEntity as IWidget).LayoutInfo.IsSkip == true))
            {
                if (textEntity is BookmarkStart || textEntity is BookmarkEnd || textEntity is WFieldMark  || (textEntity is IWidget && (textEntity as IWidget).LayoutInfo != null && (textEntity as IWidget).LayoutInfo.IsSkip == true))
                {
                    textEntity = textEntity.PreviousSibling as Entity;
                }
                else
                    return textEntity;
            }
            return textEntity;
        }
        #endregion

        #region Cell width methods
        
        /// <summary>
        /// Gets the width of the cell.
        /// </summary>
        /// <param name="paraItem">The para item.</param>
        public float GetCellWidth(ParagraphItem paraItem)
        {
            // The owning paragraph is found through the direct owner, through an inline content
            // control or XML item, or through the text range's base character format owner.
            // Without one, the width stays 0.
            WParagraph paragraph = paraItem.Owner as WParagraph;
            if (paragraph == null)
            {
				if (paraItem.Owner is InlineContentControl || paraItem.Owner is XmlParagraphItem)
                    paragraph = paraItem.GetOwnerParagraphValue();
                else if (paraItem is WTextRange && ((paraItem as WTextRange).ParaItemCharFormat.BaseFormat.OwnerBase is WParagraph))
                    paragraph = (paraItem as WTextRange).ParaItemCharFormat.BaseFormat.OwnerBase as WParagraph;
            }

            float cellWidth = 0f;
            if (paragraph != null)
            {
                WTextBody ownerTextBody = paragraph.OwnerTextBody;
                // Climbs out of block content controls until it reaches a cell or an owner that is
                // not a content control. Only a body whose layout info is CellLayoutInfo supplies
                // a width.
                while (!(ownerTextBody is WTableCell) && ownerTextBody != null)
                {
                    if (ownerTextBody.Owner is BlockContentControl)
                        ownerTextBody = (ownerTextBody.Owner as BlockContentControl).Owner as WTextBody;
                    else
                        break;
                }
                if (ownerTextBody != null && ((ownerTextBody as IWidget).LayoutInfo is CellLayoutInfo))
                {
                    CellLayoutInfo cellLayoutInfo = (ownerTextBody as IWidget).LayoutInfo as CellLayoutInfo;
                    if (cellLayoutInfo != null)
                        cellWidth = cellLayoutInfo.CellContentLayoutingBounds.Width;
                }
            }

            if ((paragraph != null && ((paragraph as IWidget).LayoutInfo is ParagraphLayoutInfo)))
            {
                ParagraphLayoutInfo paragraphLayoutInfo = (paragraph as IWidget).LayoutInfo as ParagraphLayoutInfo;
                // Horizontal paragraph margins are subtracted, plus the first-line indent and list
                // tab on a first line. For example, 200 − (10 + 5 + 20 + 15) = 150.
                cellWidth -= paragraphLayoutInfo.Margins.Left + paragraphLayoutInfo.Margins.Right + ((paragraphLayoutInfo.IsFirstLine) ? paragraphLayoutInfo.FirstLineIndent + paragraphLayoutInfo.ListTab : 0);
            }
            // Outside a cell the width starts at 0, so the subtraction makes it negative, and
            // clamping it returns 0.
            if (cellWidth < 0)
                cellWidth = 0;
		    return cellWidth;
        }
		
        #endregion

        #region Helper Methods
        /// <summary>
        /// Builds a cache key from the lowercased font name, style, size and Unicode flag. Arial
        /// Bold 10 with Unicode gives "arial;Bold;10;True", so the same face with and without
        /// Unicode gets separate entries.
        /// </summary>
        internal string GetPdfFontCollectionKey(Font font, bool isUnicode)
        {
            string pdfCollectionKey = font.Name.ToLower() + ";" + font.Style + ";" + font.Size + ";" + isUnicode.ToString();
            return pdfCollectionKey;
        }

        /// <summary>
        /// Check whether the given string is unicode or not.
        /// </summary>
        internal bool IsUnicode(string text)
        {
            if (text == null)
                return false;
            // UTF-8 needs more bytes than characters for any character above U+007F. "abc" is 3
            // bytes for 3 characters, which gives false, and "é" is 2 bytes for 1 character, which
            // gives true.
            return System.Text.Encoding.UTF8.GetByteCount(text) == text.Length ? false : true;
        }
        #endregion

        /// <summary>
        /// After Close, m_hyperLinks and the other collections are null, so recording a
        /// non-bookmark link or reading these lists afterwards would fail. It has to be the last
        /// call.
        /// </summary>
        public void Close()
        {
            if (m_graphics != null)
            {
                // The PDF graphics are cleared only when m_graphics is set. m_graphics itself is
                // dropped without being disposed, while the backing bitmap is disposed.
                if (m_pdfgraphics != null)
                {
                    m_pdfgraphics.Clear();
                }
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
            {
                m_fontmetric = null;
            }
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
            if (pdfStructureTable != null)
            {
                pdfStructureTable.Clear();
                pdfStructureTable = null;
            }
        }
	}
}
