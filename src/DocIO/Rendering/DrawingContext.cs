using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Layouting;
using Syncfusion.Office;
using System.Windows.Forms;
using System.IO;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.Rendering;
using Syncfusion.DocToPdfConverter.Rendering;
using WParagraph = Syncfusion.DocIO.DLS.WParagraph;
using WTable = Syncfusion.DocIO.DLS.WTable;

namespace Syncfusion.DocIO.Rendering
{
	internal partial class DrawingContext : DocumentLayouter
	{
		/// <summary>                                                   
		/// True, if the list character is drawing
		/// </summary>
		private bool IsListCharacter
		{
			// Bit 0 of m_bFlag; the other flag properties use bits 2, 3, 4 and 6 of the same byte,
			// so a new flag must take a free bit.
			get { return (m_bFlag & 1) != 0; }
			set { m_bFlag = (byte)((m_bFlag & ~(1)) | (value ? 1 : 0)); }
		}


		internal bool RecreateNestedMetafile
		{
			// Bit 2 of m_bFlag. The setter clears only this bit before writing it, so the other
			// flags stored in the byte keep their values.
			get { return (m_bFlag >> 2 & 1) != 0; }
			set { m_bFlag = (byte)((m_bFlag & ~(1 << 2)) | (value ? 1 : 0) << 2); }
		}
		#region Fields
		#region  const
		private const float DEF_SCRIPT_FACTOR = 1.5f;
		private const float DEF_EMBOSS_ENGRAVE_FACTOR = 0.2f;
		private const float DEF_DINOFFC_TEXT_FACTOR = 0.2f;
		private const float DEF_DINOFFC_LISTTEXT_FACTOR = 0.1f;
		private const float DEF_FONT_SIZE = 12;
		private const float DEF_PICBULLET_MIN_FONT_SIZE = 4.0f;
		private const float DEF_PICBULLET_SCALE_FACTOR = 10.0f;
		private const char NONBREAK_HYPHEN = (char)(30); // Non-breaking hyphen 
		private const char Zero_Width_Joiner = (char)(0x200D);
		private const char SOFT_HYPHEN = (char)173;


		private const char SPACE = (char)(32);          // SPACE
		#endregion
		#region private members

		bool m_enableComplexScript = false;
		PrivateFontCollection m_privateFontCollection = null;
		Dictionary<string, string> m_fontName = null;
		Dictionary<string, Stream> m_privateFontStream = null;
		List<FallbackFont> m_fallbackFonts = null;

		Graphics m_graphics = null;

		/// <summary>
		/// For Measure the width and height of the string
		/// </summary>
		Graphics m_graphicsBmp = null;
		internal WParagraph currParagraph = null;
		internal WTextRange currTextRange = null;
		internal Hyperlink currHyperlink = null;
		internal WFieldMark formFieldEnd;
		/// <summary>
		/// For Bookmark Start, Ref and End.
		/// </summary>
		private WField m_currentField;
		List<System.Collections.Generic.Dictionary<string, RectangleF>> m_hyperLinks = new System.Collections.Generic.List<Dictionary<string, RectangleF>>();
		internal RectangleF CurrParagraphBounds = new RectangleF();
		private string m_currentBkName;
		private ExportBookmarkType m_exportBookmarkType;
		private byte m_bFlag = new byte();

		/// <summary>
		/// Used to determine whether AutoTag is enabled or not
		/// </summary>
		private byte m_bFlag1 = new byte();

		#region Condition Values

		/// <summary>
		/// Used to determine whether embed fonts based on text or embed complete font glyphs.
		/// </summary>
		internal bool EmbedFonts
		{
			// Bit 3 of m_bFlag.
			get { return (m_bFlag >> 3 & 1) != 0; }
			set { m_bFlag = (byte)((m_bFlag & ~(1 << 3)) | (value ? 1 : 0) << 3); }
		}

		internal bool PreserveOleEquationAsBitmap
		{
			// Bit 6 of m_bFlag.
			get { return (m_bFlag >> 6 & 1) != 0; }
			set { m_bFlag = (byte)((m_bFlag & ~(1 << 6)) | (value ? 1 : 0) << 6); }
		}

		//Embed complete font glyphs
		internal bool EmbedCompleteFonts
		{
			// Bit 4 of m_bFlag.
			get { return (m_bFlag >> 4 & 1) != 0; }
			set { m_bFlag = (byte)((m_bFlag & ~(1 << 4)) | (value ? 1 : 0) << 4); }
		}

		/// <summary>
		/// Auto Tag for PDF document.
		/// </summary>
		internal bool AutoTag
		{
			// Bit 0 of m_bFlag1, which is separate from bit 0 of m_bFlag used by IsListCharacter.
			get { return (m_bFlag1 & 1) != 0; }
			set { m_bFlag1 = (byte)((m_bFlag1 & ~(1)) | (value ? 1 : 0)); }
		}
		#endregion

		internal float m_pageMarginLeft = 0;
		Dictionary<int, LayoutedWidget> m_overLappedShapeWidgets = null;
		private List<LayoutedWidget> m_editableFormFieldinEMF = new List<LayoutedWidget>();

		FontMetric m_fontmetric = null;
		StringFormat m_stringformat = null;

		internal Stack<RectangleF> ClipBoundsContainer;

		private int m_lastTextRangeIndex;
		private Dictionary<int, int> autoTagIndex;
		private string m_commentId;
		private List<PointF[]> m_commentMarks;
		internal List<KeyValuePair<string, bool>> m_previousLineCommentStartMarks;
		internal Hyperlink m_prevPageHyperlink;
		private int autoTagCount;
		private Dictionary<WCharacterFormat, List<RectangleF>> underLineValues;
		private Dictionary<WCharacterFormat, RectangleF> strikeThroughValues;
		internal int m_orderIndex = 1;
		private int currParagraphIndex = -1;
		#endregion
		#region Properties

		/// <summary>
		/// Gets the auto tag index of the overlapped shape widgets.
		/// </summary>
		internal Dictionary<int, int> AutoTagIndex
		{
			get
			{
				if (autoTagIndex == null)
					autoTagIndex = new Dictionary<int, int>();
				return autoTagIndex;
			}
		}

		/// <summary>
		/// Gets or sets the editable form fields in EMF.
		/// </summary>
		internal List<LayoutedWidget> EditableFormFieldinEMF
		{
			get { return m_editableFormFieldinEMF; }
			set { m_editableFormFieldinEMF = value; }
		}

		/// <summary>
		/// Gets or sets the current reference field.
		/// </summary>
		internal WField CurrentRefField
		{
			get { return m_currentField; }
			set { m_currentField = value; }
		}

		/// <summary>
		/// Gets or sets the current bookmark name.
		/// </summary>
		internal string CurrentBookmarkName
		{
			get { return m_currentBkName; }
			set { m_currentBkName = value; }
		}

		/// <summary>
		/// Gets or sets the bookmark export type.
		/// </summary>
		internal ExportBookmarkType ExportBookmarks
		{
			get { return m_exportBookmarkType; }
			set { m_exportBookmarkType = value; }
		}

		/// <summary>
		/// Gets or sets whether complex script is enabled.
		/// </summary>
		internal bool EnableComplexScript
		{
			get { return m_enableComplexScript; }
			set { m_enableComplexScript = value; }
		}

		/// <summary>
		/// Gets private font collection.
		/// </summary>
		internal PrivateFontCollection PrivateFonts
		{
			get { return m_privateFontCollection; }
			// Null is ignored, so an existing collection cannot be cleared through this setter.
			set
			{
				if (value != null)
					m_privateFontCollection = value;
			}
		}

		/// <summary>
		/// Gets font name.
		/// </summary>
		internal Dictionary<string, string> FontNames
		{
			get { return m_fontName; }
			set { m_fontName = value; }
		}

		/// <summary>
		/// Gets font name.
		/// </summary>
		internal List<FallbackFont> FallbackFonts
		{
			get { return m_fallbackFonts; }
			set { m_fallbackFonts = value; }
		}

		/// <summary>
		/// Gets font streams.
		/// </summary>
		public Dictionary<String, Stream> FontStreams
		{
			get { return m_privateFontStream; }
			// Null is ignored here as well, so the current streams stay in place.
			set
			{
				if (value != null)
					m_privateFontStream = value;
			}
		}
		/// <summary>
		/// Gets graphics of the Device context.
		/// </summary>
		public Graphics Graphics
		{
			get { return m_graphics; }
			set
			{
				if (m_graphics != value)
					m_graphics = value;
			}
		}

		/// <summary>
		/// Gets graphics of Document Context created by Bitmap object via Image object.
		/// </summary>
		/// <remarks>Used this instead of controls graphics</remarks>
		internal Graphics GraphicsBmp
		{
			get
			{
				// A 1 x 1 bitmap is enough because this graphics object is used only for
				// measuring, not drawing.
				if (m_graphicsBmp == null)
				{
					//Create graphics for bitmap.
					Bitmap bitmap = CreateBitmap(1, 1);
					m_graphicsBmp = GetGraphicsFromImage(bitmap);
					bitmap.SetResolution(120.0F, 120.0F);
					//Hide warning, due to all data will be in Point unit and not in Device unit
					//For dpi 120, it causes difference.
					m_graphicsBmp.PageUnit = GraphicsUnit.Point;
				}
				return m_graphicsBmp;
			}
		}

		/// <summary>
		/// Gets hyper links.
		/// </summary>
		internal List<System.Collections.Generic.Dictionary<string, RectangleF>> Hyperlinks
		{
			get { return m_hyperLinks; }
		}

		/// <summary>
		/// Gets BookmarkHyperlinksList.
		/// </summary>
		internal static List<System.Collections.Generic.Dictionary<string, Syncfusion.DocIO.DLS.Rendering.DocumentLayouter.BookmarkHyperlink>> BookmarkHyperlinksList
		{
			get { return Syncfusion.DocIO.DLS.Rendering.DocumentLayouter.BookmarkHyperlinks; }
		}

		/// <summary>
		/// Gets Bookmarks.
		/// </summary>
		[ThreadStatic]
		static List<BookmarkPosition> m_bookmarks;
		internal static List<BookmarkPosition> Bookmarks
		{
			get
			{
				if (m_bookmarks == null)
					m_bookmarks = new List<BookmarkPosition>();
				return m_bookmarks;
			}
		}
		/// <summary>
		/// Gets OverLapped shape widgets which have to be drawn later.
		/// This is used to surpass the image and text issues.
		/// </summary>
		internal Dictionary<int, LayoutedWidget> OverLappedShapeWidgets
		{
			get
			{
				if (m_overLappedShapeWidgets == null)
					m_overLappedShapeWidgets = new Dictionary<int, LayoutedWidget>();

				return m_overLappedShapeWidgets;
			}
		}

		/// <summary>
		/// Gets fontmetric.
		/// </summary>
		public FontMetric FontMetric
		{
			get
			{
				if (m_fontmetric == null)
					m_fontmetric = new FontMetric();
				return m_fontmetric;
			}
		}

		/// <summary>
		/// Gets string format.
		/// </summary>
		public StringFormat StringFormt
		{
			get
			{
				if (m_stringformat == null)
				{
					// Line limit is cleared so partly visible last lines are still laid out.
					// Trailing spaces are measured so widths include spaces, and no clipping is
					// applied.
					m_stringformat = new StringFormat(StringFormat.GenericTypographic);
					m_stringformat.FormatFlags &= ~StringFormatFlags.LineLimit;
					m_stringformat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					m_stringformat.FormatFlags |= StringFormatFlags.NoClip;
					m_stringformat.Trimming = StringTrimming.Word;
				}
				return m_stringformat;
			}
		}

		//To Draw the existing widgets
		internal DrawingContext()
		{
			Bitmap bitmap = CreateBitmap(1, 1);
			Graphics = GetGraphicsFromImage(bitmap);
			bitmap.SetResolution(120.0F, 120.0F);
			//Hide warning, due to all data will be in Point unit and not in Device unit
			//For dpi 120, it causes difference.
			Graphics.PageUnit = GraphicsUnit.Point;
		}

		internal DrawingContext(Graphics graphics, GraphicsUnit pageUnit)
		{
			// A null graphics object is rejected with ArgumentException rather than
			// ArgumentNullException.
			if (graphics == null)
				throw new ArgumentException("Graphics");

			//Assign the Recieved values
			this.m_graphics = graphics;
			this.m_graphics.PageUnit = pageUnit;
		}
		#endregion
		#endregion

		#region Paragraph

		/// <summary>
		/// Keys are sorted so overlapped shapes are drawn in ascending key order, which sets their
		/// stacking order. When AutoTag is on, the running tag count is saved, replaced by each
		/// widget's stored index while it is drawn, and then restored, so deferred shapes do not
		/// shift the numbering of normal content. Afterwards the collection is emptied and
		/// m_orderIndex goes back to 1 for the next batch.
		/// </summary>
		internal void DrawOverLappedShapeWidgets(bool isHaveToInitLayoutInfo)
		{
			List<int> keys = new List<int>(OverLappedShapeWidgets.Keys);
			keys.Sort();
			int tempIndex = 0;
			if (AutoTag)
			{
				tempIndex = this.autoTagCount;
			}
			foreach (int i in keys)
			{
				if (this.AutoTag)
				{
					this.autoTagCount = this.AutoTagIndex[i];
				}
				this.currParagraph = GetOwnerParagraph(OverLappedShapeWidgets[i]);
				Draw(OverLappedShapeWidgets[i], isHaveToInitLayoutInfo);
				// Tables are left out of the layout info reset after drawing.
				if (isHaveToInitLayoutInfo && !(OverLappedShapeWidgets[i].Widget is WTable))
				{
					//Sets all child widgets layout information - here
					OverLappedShapeWidgets[i].InitLayoutInfoAll();
				}
			}
			if (this.AutoTag)
			{
				this.autoTagCount = tempIndex;
				this.AutoTagIndex.Clear();
			}
			OverLappedShapeWidgets.Clear();
			m_orderIndex = 1;
		}

		private WTextRange m_editableTextFormTextRange;
		private RectangleF m_editableTextFormBounds = new RectangleF();
		private string m_editableTextFormText = "";
		private RectangleF m_rotateTransform = new RectangleF();
		internal bool IsColorMismatched(IEntity nextsibling, WParagraph paragraph)
		{
			// Returns true only when the next sibling is a paragraph with a back color and at
			// least one of its four border colors differs from this paragraph's.
			if (nextsibling != null && nextsibling is WParagraph)
			{
				Color nextParaBckColor = (nextsibling as WParagraph).ParagraphFormat.BackColor;
				if (!nextParaBckColor.IsEmpty)
				{
					if ((nextsibling as WParagraph).ParagraphFormat.Borders.Top.Color.Equals(paragraph.ParagraphFormat.Borders.Top.Color) && (nextsibling as WParagraph).ParagraphFormat.Borders.Bottom.Color.Equals(paragraph.ParagraphFormat.Borders.Bottom.Color)
						&& (nextsibling as WParagraph).ParagraphFormat.Borders.Left.Color.Equals(paragraph.ParagraphFormat.Borders.Left.Color) && (nextsibling as WParagraph).ParagraphFormat.Borders.Right.Color.Equals(paragraph.ParagraphFormat.Borders.Right.Color))
					{
					}
					else
					{
						return true;
					}
				}
			}
			return false;
		}

		internal void DrawParagraph(WParagraph paragraph, LayoutedWidget ltWidget)
		{
			WListFormat listFormat = paragraph.GetListFormatValue();
			//The current text range is reset for every new paragraph instance.
			currTextRange = null;

			//Set paragraph bounds.
			CurrParagraphBounds = ltWidget.Bounds;
			LayoutedWidget lastLine = null;
			// A section end mark paragraph draws nothing: no shading, borders, bar tabs or list
			// label.
			if ((paragraph.m_layoutInfo is ParagraphLayoutInfo) && (paragraph.m_layoutInfo as ParagraphLayoutInfo).IsSectionEndMark)
			{
				return;
			}
			//Bool value to check whether the break character is hidden or not
			bool isHidden = false;
			if (paragraph.BreakCharacterFormat.Hidden)
				isHidden = true;

			WParagraphFormat format = paragraph.ParagraphFormat;
			//Shading back color
			if (format.TextureStyle != TextureStyle.TextureNone || !format.BackColor.IsEmpty)
			{
				if (!IsLinesInteresectWithFloatingItems(ltWidget, true))
				{
					bool Value = false;
					// Value comes back true when a transform was applied for a shape-related
					// paragraph. That transform must be reset after filling.
					RectangleF bounds = GetBoundsToDrawParagraphBackGroundColor(paragraph, ltWidget, isHidden, false, ref Value);
					IEntity NextSibling = paragraph.NextSibling;
					Entity entity = paragraph.GetOwnerEntity();
					if (entity is WTableCell && (entity as WTableCell).OwnerRow != null && ((entity as WTableCell).OwnerRow as IWidget).LayoutInfo is RowLayoutInfo)
					{
						RowLayoutInfo rowLtInfo = ((entity as WTableCell).OwnerRow as IWidget).LayoutInfo as RowLayoutInfo;
						//Reduce the aftering spacing before setting the back colour in table cell. So that back colour
						// will be appplied to whole cell and paragraph
						if (paragraph.IsInCell && !rowLtInfo.IsExactlyRowHeight)
						{
							if ((NextSibling == null || !((NextSibling is WParagraph) && (NextSibling as WParagraph).ParagraphFormat.BackColor.IsEmpty)))
							{
								bounds.Height = bounds.Height - format.AfterSpacing;
							}
							else if (!ltWidget.IsLastItemInPage)
							{
								bounds.Height = bounds.Height - format.AfterSpacing;
							}
						}
					}

					//reducing spacing to fix the issue, if the colour of next sibling paragraph is filled.
					if (IsColorMismatched(NextSibling, paragraph))
					{
						bounds.Height = bounds.Height - format.AfterSpacing;
					}

					if (format.TextureStyle != TextureStyle.TextureNone)
						DrawTextureStyle(format.TextureStyle, format.ForeColor, format.BackColor, bounds);
					else if (format.BackColor.IsEmpty == false)
						m_graphics.FillRectangle(CreateSolidBrush(format.BackColor),
							 bounds);
					if (Value)
					{
						//Reset the transform for paragraph, which has a transformation
						//to the graphics object - (from  DrawTransform()) 
						//when shape is associated to paragraph [or] is a child of group shape.
						ResetTransform();
					}
				}
			}
			#region Draw Bar tab stop border
			//Drawing bar tab stop border
			if (ltWidget.TextTag != "Splitted")
			{
				if (ltWidget.ChildWidgets.Count > 0)
				{
					lastLine = ltWidget.ChildWidgets[ltWidget.ChildWidgets.Count - 1];
					// A justified final line that is not marked as last would be stretched. Its
					// children are marked as last-line items and then realigned.
					if (lastLine.ChildWidgets.Count > 0 && lastLine.ChildWidgets[0].HorizontalAlign == HAlignment.Justify && !lastLine.IsLastLine)
					{
						for (int k = 0; k < lastLine.ChildWidgets.Count; k++)
							lastLine.ChildWidgets[k].IsLastLine = true;
						AlignChildWidgets(lastLine, paragraph);
					}
					DrawBarTabStop(paragraph, ltWidget);
				}
			}
			#endregion

			if (format.Borders.NoBorder == false && listFormat != null && listFormat.ListType == ListType.NoList)
			{
				DrawParagraphBorders(paragraph, format, ltWidget, isHidden);
			}
			else
			{
				DrawParagraphBorders(paragraph, format, ltWidget, isHidden);
			}

			// The list label is drawn only when the paragraph holding the list has no break.
			if (IsParagraphContainingListHasBreak(ltWidget) == false)
				DrawList(paragraph, ltWidget, listFormat);
		}

		#region Private Methods
		/// <summary>
		/// Draws the TextBox.
		/// </summary>
		internal void DrawTextBox(WTextBox textBox, LayoutedWidget ltWidget)
		{
			//Update the back color of the shape
			Color backColor = new Color();
			WTextBoxFormat format = textBox.TextBoxFormat;
			if (textBox.IsShape && textBox.Shape.FillFormat.FillType == FillType.FillSolid)
			{
				backColor = textBox.Shape.FillFormat.Fill
&& (!textBox.Shape.FillFormat.IsDefaultFill || textBox.Shape.IsFillStyleInline) //fill="false"
&& textBox.Shape.FillFormat.Transparency != 100
//transparency
				? textBox.Shape.FillFormat.Color : Color.Empty;
			}
			else
			{
				backColor = format.FillColor;
			}
			Borders border = new Borders();
			float rotation = (textBox.Shape != null ? textBox.Shape.Rotation : textBox.TextBoxFormat.Rotation);
			if (textBox.Owner is GroupShape || textBox.Owner is ChildGroupShape)
			{
				RectangleF bounds = ltWidget.Bounds;
				// Vertical text swaps width and height in place without a temporary. For example,
				// 100 x 40 becomes width 140, then height 100, then width 40, giving 40 x 100.
				if (textBox.TextBoxFormat.TextDirection != 0 && textBox.TextBoxFormat.TextDirection != TextDirection.HorizontalFarEast)
				{
					bounds.Width += bounds.Height;
					bounds.Height = bounds.Width - bounds.Height;
					bounds.Width -= bounds.Height;
				}
				// A rotated box uses the overload that limits its size against the enclosing
				// group's clip bounds. The result is pushed, so nested group shapes stack their
				// clips.
				if (format.Rotation != 0)
				{
					bounds = UpdateClipBounds(bounds);
				}
				else
				{
					bounds = UpdateClipBounds(bounds,false);
				}
				ClipBoundsContainer.Push(bounds);
			}

			//considering the bounding box width and height for clipping bounds
			else if (format.Rotation != 0)
			{
				RectangleF coor = RectangleF.Empty;
				// With autofit or no wrapping, the real box size comes from the laid-out text plus
				// internal margins instead of the stored width and height. The bounds are then
				// shifted by the rotated bounding box's offset.
				if (rotation != 0 && (format.AutoFit || format.WrappingMode == WrapMode.None || (textBox.IsShape && textBox.Shape.TextFrame.NoWrap)))
				{
					float width = format.Width, height = format.Height;
					if (format.WrappingMode == WrapMode.None || (textBox.IsShape && textBox.Shape.TextFrame.NoWrap))
					{
						width = textBox.TextLayoutingBounds.Width + format.InternalMargin.Left + format.InternalMargin.Right;
					}
					if (format.AutoFit)
					{
						height = textBox.TextLayoutingBounds.Height + format.InternalMargin.Top + format.InternalMargin.Bottom;
					}
					coor = GetBoundingBoxCoordinates(new RectangleF(0, 0, width, height), rotation);
					ltWidget.Bounds = new RectangleF(ltWidget.Bounds.X - coor.X, ltWidget.Bounds.Y - coor.Y, width, height);
					textBox.TextLayoutingBounds = ltWidget.Bounds;
				}
				else
				{
					coor = GetBoundingBoxCoordinates(new RectangleF(0, 0, format.Width, format.Height), rotation);
					ltWidget.Bounds = new RectangleF(ltWidget.Bounds.X - coor.X, ltWidget.Bounds.Y - coor.Y, format.Width, format.Height);
					textBox.TextLayoutingBounds = ltWidget.Bounds;
				}
				//To upright the text
				if (!textBox.IsShape || textBox.Shape.TextFrame.Upright == false || format.AutoFit)
				{
					ClipBoundsContainer.Pop();
					ClipBoundsContainer.Push(ltWidget.Bounds);
				}
			}
			bool isflipHorizontal = format.FlipHorizontal;
			bool isflipVertical = format.FlipVertical;
			if (rotation != 0 || (rotation == 0 && (isflipVertical || isflipHorizontal)))
			{
				// Tight and Through wrapping never get the rotation or flip transform here.
				if (!(format.TextWrappingStyle == TextWrappingStyle.Tight || format.TextWrappingStyle == TextWrappingStyle.Through))
				{
					//To restrict Angle value to be <= 360.
					if (rotation > 360)
						rotation = rotation % 360;

					// A flip with no rotation still needs the transform matrix.
					if (!(rotation == 0 && isflipVertical == false && isflipHorizontal == false))
					{
						//To transform the graphics for Rotation and Flip effects over a shape.
						m_graphics.Transform = GetTransformMatrix(ltWidget.Bounds, rotation, isflipHorizontal, isflipVertical);
					}
				}
			}
			// With no fill effect defined, only text in front of other content keeps its fill
			// color. Every other wrapping style is painted transparent.
			if (format.FillEfects.Type == DLS.BackgroundType.NotDefined)
			{
				if (format.TextWrappingStyle == TextWrappingStyle.InFrontOfText)
					backColor = format.FillColor;
				else
					backColor = Color.Transparent;
			}
			GraphicsPath gPath = null;

			if (format.VMLPathPoints == null)
			{
				// A gradient is approximated by a 30 percent texture, using the second gradient
				// color as the background.
				if (format.FillEfects.Type == BackgroundType.Gradient)
				{
					backColor = format.FillEfects.Gradient.Color2;
					DrawTextureStyle(TextureStyle.Texture30Percent, format.TextThemeColor, backColor, ltWidget.Bounds);
				}
				else if (format.FillEfects.Type == BackgroundType.Picture && IsTexBoxHaveBackgroundPicture(textBox))
				{
					DrawPictureFill(format.FillEfects.ImageRecord, gPath, ltWidget.Bounds, textBox.IsShape ? textBox.Shape.FillFormat.BlipFormat.Transparency : 0);
				}
				else
				{
					m_graphics.FillRectangle(CreateSolidBrush(backColor),
					ltWidget.Bounds);
				}
			}
			else
			{
				// A custom VML outline is filled and stroked as a path. If the path has no points,
				// nothing is filled and the border falls back to a rectangle.
				ShapePath path = new ShapePath(ltWidget.Bounds, null);
				gPath = path.GetVMLCustomShapePath(format.VMLPathPoints);
				if (gPath.PointCount > 0)
				{
					if (format.FillEfects.Type == BackgroundType.Picture && IsTexBoxHaveBackgroundPicture(textBox))
					{
						DrawPictureFill(format.FillEfects.ImageRecord, gPath, ltWidget.Bounds, textBox.IsShape ? textBox.Shape.FillFormat.BlipFormat.Transparency : 0);
					}
					else
						m_graphics.FillPath(CreateSolidBrush(backColor), gPath);
				}
			}

			border.Color = format.LineColor;
			Syncfusion.DocIO.DLS.BorderStyle style = textBox.GetBordersStyle(format.LineStyle);
			border.BorderType = style;
			//Update the dash style
			LineDashing dashing = (textBox.IsShape ? textBox.Shape.LineFormat.DashStyle : format.LineDashing);

			//Draw the border
			if (!format.NoLine)
			{
				float lineWidth = format.LineWidth;
				// Double and triple styles split the total width across strokes. For example, a
				// 6pt double line gives 2pt per pen and a triple line gives 1.2pt.
				if (format.LineStyle == TextBoxLineStyle.Double)
					lineWidth = format.LineWidth / 3;
				else if (format.LineStyle == TextBoxLineStyle.Triple)
					lineWidth = format.LineWidth / 5;
				border.LineWidth = lineWidth;
				border.Color = format.LineColor;
				Pen pen = GetPen(border.Left, false);
				if (textBox.Shape != null)
					pen.LineJoin = GetLineJoin(textBox.Shape.LineFormat.LineJoin);
				// Dash patterns apply only to single lines. Flat caps keep dashes from growing
				// past their nominal length.
				if (format.LineStyle == TextBoxLineStyle.Single && dashing != LineDashing.Solid)
				{
					pen = GetDashStyle(dashing, pen);
					pen.StartCap = LineCap.Flat;
					pen.EndCap = LineCap.Flat;
				}
				if (gPath != null && gPath.PointCount > 0)
					m_graphics.DrawPath(pen, gPath);
				else
					m_graphics.DrawRectangle(pen, ltWidget.Bounds.X,
						ltWidget.Bounds.Y, ltWidget.Bounds.Width, ltWidget.Bounds.Height);
			}
			// Resetting the transform here means later drawing is not rotated or flipped by this
			// box.
			m_graphics.ResetTransform();
			//To update text layouting bounds
			//To update the position of the textbody while there is a effect on it
			if (rotation != 0 && textBox.Shape != null && textBox.Shape.TextFrame.Upright == true)
			{
				textBox.TextLayoutingBounds = GetBoundingBoxCoordinates(ltWidget.Bounds, rotation);
			}
		}

		/// <summary>
		/// Update the group shape clipping bounds wrt the outer group shape
		/// </summary>
		/// <param name="clipBounds">The transformed clipping bounds</param>
		private RectangleF UpdateClipBounds(RectangleF clipBounds)
		{
			// The stack is created on first use, so callers may push right after this call.
			if (ClipBoundsContainer == null)
			{
				ClipBoundsContainer = new Stack<RectangleF>();
			}
			if (ClipBoundsContainer.Count > 0)
			{
				RectangleF outerGroupShapeClipBounds = ClipBoundsContainer.Peek();
				// Height is compared with width, and width with height, because the clip is for a
				// rotated shape whose axes are swapped. For example, an outer clip of 50 x 80 with
				// a clip of 100 x 60 gives 80 x 50.
				if (outerGroupShapeClipBounds.Height < clipBounds.Width)
				{
					clipBounds.Width = outerGroupShapeClipBounds.Height;
				}
				if (outerGroupShapeClipBounds.Width < clipBounds.Height)
				{
					clipBounds.Height = outerGroupShapeClipBounds.Width;
				}
			}
			return clipBounds;
		}

		//Draw bar tab stop
		private void DrawBarTabStop(WParagraph paragraph, LayoutedWidget ltWidget)
		{
			TabCollection tabStops = paragraph.ParagraphFormat.Tabs;
			for (int i = 0; i < tabStops.Count; i++)
			{
				if (tabStops[i].Justification == DLS.TabJustification.Bar)
				{
					// The tab position is relative to the paragraph's left edge.
					PointF startPoint = new PointF(tabStops[i].Position + ltWidget.Bounds.X, ltWidget.Bounds.Y);
					//Bar tab stop bottom should be ltWidget bounds height + after spacing
					PointF endPoint = new PointF(tabStops[i].Position + ltWidget.Bounds.X, ltWidget.Bounds.Bottom + paragraph.ParagraphFormat.AfterSpacing);
					Pen drawPen = CreatePen(Color.Black);
					m_graphics.DrawLine(drawPen, startPoint, endPoint);
				}
			}
		}
		#endregion
		#endregion
	}
}
