/*
 * Turns lists of property modifiers into model formats. ApplyCharacterSprms, ApplyParagraphSprms
 * and ApplySectionProperties each walk a list in order with a switch on the modifier code, so a
 * later entry for the same property overwrites an earlier one, and unknown codes are ignored. The
 * story reader in the other part of this class calls them with lists gathered from formatting
 * runs, the data stream and the piece table. Shared helpers decode the packed values: colour
 * indices into a 16-colour table, RGB colours with an auto flag, two border layouts and two
 * shading layouts. Lengths in twips are divided by 20 to give points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.Layouting;
using TabJustification = Syncfusion.DocIO.DLS.TabJustification;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>The binary document reader: character, paragraph and section property modifiers applied to the model.</summary>
    internal partial class WordReader
    {
        /// <summary>The 16 colours of the colour index (ico), from 1 on.</summary>
        private static readonly int[] s_icoColors = { 0x000000, 0x0000FF, 0x00FFFF, 0x00FF00, 0xFF00FF, 0xFF0000, 0xFFFF00, 0xFFFFFF,
            0x000080, 0x008080, 0x008000, 0x800080, 0x800000, 0x808000, 0x808080, 0xC0C0C0 };
        /// <summary>
        /// Indexed by border type. A type beyond the table maps to Single, except 0xFF, which maps
        /// to None.
        /// </summary>
        private static readonly BorderStyle[] s_borderStyles = { BorderStyle.None, BorderStyle.Single, BorderStyle.Thick, BorderStyle.Double,
            BorderStyle.Single, BorderStyle.Hairline, BorderStyle.Dot, BorderStyle.DashLargeGap, BorderStyle.DotDash, BorderStyle.DotDotDash,
            BorderStyle.Triple, BorderStyle.ThinThickSmallGap, BorderStyle.ThinThinSmallGap, BorderStyle.ThinThickThinSmallGap,
            BorderStyle.ThinThickMediumGap, BorderStyle.ThickThinMediumGap, BorderStyle.ThickThickThinMediumGap, BorderStyle.ThinThickLargeGap,
            BorderStyle.ThickThinLargeGap, BorderStyle.ThinThickThinLargeGap, BorderStyle.Wave, BorderStyle.DoubleWave, BorderStyle.DashSmallGap,
            BorderStyle.DashDotStroker, BorderStyle.Emboss3D, BorderStyle.Engrave3D, BorderStyle.Outset, BorderStyle.Inset };
        /// <summary>
        /// Indexed by underline code 0-11 and cast to UnderlineStyle; codes with no match hold 0.
        /// ApplyCharacterSprms handles codes past the table one by one.
        /// </summary>
        private static readonly int[] s_underlines = { 0, 1, 2, 3, 4, 0, 6, 7, 0, 11, 13, 15 };

        #region Colours, borders and shading

        /// <summary>
        /// Index 0 or anything above 16 gives an empty colour. Index 6 reads 0xFF0000, giving red
        /// 255, green 0 and blue 0.
        /// </summary>
        private static Color GetIcoColor(int ico) => ico <= 0 || ico > 16 ? Color.Empty : Color.FromArgb(s_icoColors[ico - 1] >> 16, (s_icoColors[ico - 1] >> 8) & 0xFF, s_icoColors[ico - 1] & 0xFF);

        /// <summary>A COLORREF (red, green, blue, auto flag); auto gives an empty colour.</summary>
        private static Color GetColor(Sprm sprm, int at) => sprm.ByteAt(at + 3) == 0xFF ? Color.Empty : Color.FromArgb(sprm.ByteAt(at), sprm.ByteAt(at + 1), sprm.ByteAt(at + 2));

        private static void SetBorder80(Border border, Sprm sprm, int at)
        {
            // The 4-byte layout: width at byte 0, type at 1, colour index at 2, space and shadow
            // flags at 3.
            int type = sprm.ByteAt(at + 1);
            // All four bytes 0xFF mark a nil border, which sets type and width to zero.
            bool nil = sprm.IntAt(at) == -1;
            SetBorder(border, nil ? 0 : type, nil ? 0 : sprm.ByteAt(at), GetIcoColor(sprm.ByteAt(at + 2)), sprm.ByteAt(at + 3));
        }

        /// <summary>A BRC: colour, width in eighths of a point, type, then space and shadow flags.</summary>
        private static void SetBorder(Border border, Sprm sprm, int at)
        {
            // The nil test looks at the second 4 bytes, which hold width, type and flags.
            bool nil = sprm.IntAt(at + 4) == -1;
            SetBorder(border, nil ? 0 : sprm.ByteAt(at + 5), nil ? 0 : sprm.ByteAt(at + 4), GetColor(sprm, at), sprm.ByteAt(at + 6));
        }

        private static void SetBorder(Border border, int type, int width, Color color, int flags)
        {
            border.BorderType = type < s_borderStyles.Length ? s_borderStyles[type] : type == 0xFF ? BorderStyle.None : BorderStyle.Single;
            // Width 12 gives 1.5 points.
            border.LineWidth = width / 8f;
            border.Color = color;
            // The low 5 bits give the space and bit 0x20 the shadow.
            border.Space = flags & 0x1F;
            border.Shadow = (flags & 0x20) != 0;
        }

        private static TextureStyle GetTexture(int ipat)
        {
            if (ipat <= 1)
                return ipat == 1 ? TextureStyle.TextureSolid : TextureStyle.TextureNone;
            // Patterns 2-13 map to percentage names parsed by Enum.Parse; pattern 4 gives
            // Texture20Percent.
            if (ipat <= 13)
                return (TextureStyle)Enum.Parse(typeof(TextureStyle), "Texture" + new[] { 5, 10, 20, 25, 30, 40, 50, 60, 70, 75, 80, 90 }[ipat - 2] + "Percent");
            // Patterns 14-25 count on from TextureDarkHorizontal, which relies on those enum
            // values being consecutive.
            if (ipat <= 25)
                return TextureStyle.TextureDarkHorizontal + (ipat - 14);
            string[] others = { "2Pt5", "7Pt5", "12Pt5", "15", "17Pt5", "22Pt5", "27Pt5", "32Pt5", "35", "37Pt5", "42Pt5", "45", "47Pt5", "52Pt5",
                "55", "57Pt5", "62Pt5", "65", "67Pt5", "72Pt5", "77Pt5", "82Pt5", "85", "87Pt5", "92Pt5", "95", "97Pt5", "97" };
            // Patterns 35 on map through the name table; a name the enum lacks, and patterns
            // 26-34, give no texture.
            return ipat >= 35 && ipat < 35 + others.Length && Enum.TryParse("Texture" + others[ipat - 35] + "Percent", out TextureStyle style) ? style : TextureStyle.TextureNone;
        }

        /// <summary>Reads a SHD (10 bytes) or, when size is 2, a SHD80: pattern colour, fill colour and pattern.</summary>
        private static TextureStyle GetShading(Sprm sprm, int at, int size, out Color fore, out Color back)
        {
            if (size == 2)
            {
                // The 2-byte layout packs the foreground index in bits 0-4, the background in 5-9
                // and the pattern in 10-15. 0x0826 gives foreground 6, background 1 and pattern 2.
                int value = (ushort)sprm.ShortAt(at);
                fore = GetIcoColor(value & 0x1F);
                back = GetIcoColor((value >> 5) & 0x1F);
                return GetTexture(value >> 10);
            }
            fore = GetColor(sprm, at);
            back = GetColor(sprm, at + 4);
            int ipat = (ushort)sprm.ShortAt(at + 8);
            // Pattern 0xFFFF means no shading at all.
            return ipat == 0xFFFF ? TextureStyle.TextureNone : GetTexture(ipat);
        }

        private static void SetShading80(CellFormat format, ushort value)
        {
            // Wraps the raw value so the shared decoder can read it; the code given here plays no
            // part.
            Sprm sprm = new Sprm(0, BitConverter.GetBytes(value), 0, 2);
            format.TextureStyle = GetShading(sprm, 0, 2, out Color fore, out Color back);
            format.ForeColor = fore;
            format.BackColor = back;
        }

        private static void SetShading(CellFormat format, Sprm sprm, int at)
        {
            format.TextureStyle = GetShading(sprm, at, 10, out Color fore, out Color back);
            format.ForeColor = fore;
            format.BackColor = back;
        }

        #endregion

        #region Character

        /// <summary>Sets the format of a paragraph mark or item from the character properties at a position.</summary>
        private void ApplyCharacterProperties(WCharacterFormat format, int cp) => ApplyCharacterSprms(format, GetCharacterSprms(cp, out int end));

        private void ApplyCharacterSprms(WCharacterFormat format, List<Sprm> sprms)
        {
            foreach (Sprm sprm in sprms)
            {
                switch (sprm.Code)
                {
                    // Sets the name only; properties come from the modifiers that follow in the
                    // list.
                    case 0x4A30: format.CharStyleName = GetStyleName(sprm.Short); break;
                    case 0x0835: SetToggle(format, WCharacterFormat.BoldKey, sprm.Byte); break;
                    case 0x0836: SetToggle(format, WCharacterFormat.ItalicKey, sprm.Byte); break;
                    case 0x0837: SetToggle(format, WCharacterFormat.StrikeoutKey, sprm.Byte); break;
                    case 0x0838: SetToggle(format, WCharacterFormat.OutLineKey, sprm.Byte); break;
                    case 0x0839: SetToggle(format, WCharacterFormat.ShadowKey, sprm.Byte); break;
                    case 0x083A: SetToggle(format, WCharacterFormat.SmallCapsKey, sprm.Byte); break;
                    case 0x083B: SetToggle(format, WCharacterFormat.AllCapsKey, sprm.Byte); break;
                    case 0x083C: SetToggle(format, WCharacterFormat.HiddenKey, sprm.Byte); break;
                    case 0x0854: SetToggle(format, WCharacterFormat.EngraveKey, sprm.Byte); break;
                    case 0x0858: SetToggle(format, WCharacterFormat.EmbossKey, sprm.Byte); break;
                    case 0x085C: SetToggle(format, WCharacterFormat.BoldBidiKey, sprm.Byte); break;
                    case 0x085D: SetToggle(format, WCharacterFormat.ItalicBidiKey, sprm.Byte); break;
                    case 0x2A53: format.DoubleStrike = sprm.Byte != 0; break;
                    case 0x085A: format.Bidi = sprm.Byte != 0; break;
                    case 0x0882: format.ComplexScript = sprm.Byte != 0; break;
                    case 0x0875: format.NoProof = sprm.Byte != 0; break;
                    case 0x2A3E:
                        // Codes past the table use the chain below; any code it does not list
                        // becomes Single.
                        int kul = sprm.Byte;
                        format.UnderlineStyle = kul < s_underlines.Length ? (UnderlineStyle)s_underlines[kul] : kul == 20 ? UnderlineStyle.DottedHeavy
                            : kul == 23 ? UnderlineStyle.DashHeavy : kul == 25 ? UnderlineStyle.DotDashHeavy : kul == 26 ? UnderlineStyle.DotDotDashHeavy
                            : kul == 27 ? UnderlineStyle.WavyHeavy : kul == 39 ? UnderlineStyle.DashLong : kul == 43 ? UnderlineStyle.WavyDouble
                            : kul == 55 ? UnderlineStyle.DashLongHeavy : UnderlineStyle.Single;
                        break;
                    case 0x6877: format.UnderlineColor = GetColor(sprm, 0); break;
                    // Both this colour index and the RGB colour below set the text colour;
                    // whichever comes later in the list wins.
                    case 0x2A42: format.TextColor = GetIcoColor(sprm.Byte); break;
                    case 0x6870: format.TextColor = GetColor(sprm, 0); break;
                    case 0x2A0C: format.HighlightColor = GetIcoColor(sprm.Byte); break;
                    // Sizes are in half-points: 24 gives 12 points.
                    case 0x4A43: format.FontSize = sprm.Short / 2f; break;
                    case 0x4A61: format.FontSizeBidi = sprm.Short / 2f; break;
                    case 0x2A48: format.SubSuperScript = sprm.Byte == 1 ? SubSuperScript.SuperScript : sprm.Byte == 2 ? SubSuperScript.SubScript : SubSuperScript.None; break;
                    // The position and kerning are in half-points, the spacing below in twips: 40
                    // gives 2 points.
                    case 0x4845: format.Position = sprm.Short / 2f; break;
                    case 0x8840: format.CharacterSpacing = sprm.Short / 20f; break;
                    case 0x4852: format.Scaling = sprm.Short; break;
                    case 0x484B: format.Kern = sprm.Short / 2f; break;
                    // An unknown font index leaves the current font name unchanged.
                    case 0x4A4F: SetFont(format, WCharacterFormat.FontNameAsciiKey, sprm.Short); break;
                    case 0x4A50: SetFont(format, WCharacterFormat.FontNameFarEastKey, sprm.Short); break;
                    case 0x4A51: SetFont(format, WCharacterFormat.FontNameNonFarEastKey, sprm.Short); break;
                    case 0x4A5E: SetFont(format, WCharacterFormat.FontNameBidiKey, sprm.Short); break;
                    case 0x486D:
                    case 0x4873: format.LocaleIdASCII = sprm.Short; break;
                    case 0x486E:
                    case 0x4874: format.LocaleIdFarEast = sprm.Short; break;
                    case 0x485F: format.LocaleIdBidi = sprm.Short; break;
                    case 0x286F: format.IdctHint = sprm.Byte == 1 ? FontHintType.EastAsia : sprm.Byte == 2 ? FontHintType.CS : FontHintType.Default; break;
                    case 0x4866:
                    case 0xCA71:
                        // A 2-byte value is decoded as the short layout, any other length as the
                        // 10-byte one.
                        format.TextureStyle = GetShading(sprm, 0, sprm.Length, out Color fore, out Color back);
                        format.ForeColor = fore;
                        format.TextBackgroundColor = back;
                        break;
                    case 0x2A33:
                        // Clears every property set so far but keeps the character style; only
                        // modifiers earlier in the list are undone.
                        string style = format.CharStyleName;
                        format.ClearFormatting();
                        format.CharStyleName = style;
                        break;
                }
            }
        }

        private void SetFont(WCharacterFormat format, int key, int index)
        {
            string name = GetFont(index);
            if (name != null)
                format.SetPropertyValue(key, name);
        }

        /// <summary>A toggle property: 0 off, 1 on, 0x80 as the style has it, 0x81 the opposite of the style.</summary>
        private static void SetToggle(FormatBase format, int key, byte value)
        {
            // The direct value is removed first, so a 0x81 value inverts what the format reports
            // without it, and 0x80 simply leaves the style's value.
            format.PropertiesHash.Remove(key);
            if (value == 0x80)
                return;
            format.SetPropertyValue(key, value == 0x81 ? !(bool)format.GetPropertyValue(key) : value != 0);
        }

        #endregion

        #region Paragraph

        private void ApplyParagraphProperties(WParagraph paragraph, int istd, List<Sprm> sprms)
        {
            // The style goes on before the modifiers, so direct properties override it.
            string style = GetStyleName(istd);
            if (style != null)
                paragraph.ApplyStyle(style, false);
            ApplyParagraphSprms(paragraph.ParagraphFormat, paragraph.ListFormat, sprms);
        }

        private void ApplyParagraphSprms(WParagraphFormat format, WListFormat list, List<Sprm> sprms)
        {
            // physical records whether the alignment last applied came from the physical modifier;
            // logical, once set, makes later physical ones ignored.
            bool physical = false, logical = false;
            foreach (Sprm sprm in sprms)
            {
                switch (sprm.Code)
                {
                    case 0x2403:
                    case 0x2461:
                        if (sprm.Code == 0x2403 && logical)
                            break;
                        physical = sprm.Code == 0x2403;
                        logical |= !physical;
                        // Alignment value 6 and values outside this chain give Left.
                        format.HorizontalAlignment = sprm.Byte == 1 ? HorizontalAlignment.Center : sprm.Byte == 2 ? HorizontalAlignment.Right
                            : sprm.Byte == 3 ? HorizontalAlignment.Justify : sprm.Byte == 4 ? HorizontalAlignment.Distribute : sprm.Byte == 5 ? HorizontalAlignment.JustifyMedium
                            : sprm.Byte == 7 ? HorizontalAlignment.JustifyHigh : sprm.Byte == 8 ? HorizontalAlignment.JustifyLow : sprm.Byte == 9 ? HorizontalAlignment.ThaiJustify : HorizontalAlignment.Left;
                        break;
                    case 0x840F:
                    // Indents are in twips; the Chars variants below keep their raw values.
                    case 0x845E: format.LeftIndent = sprm.Short / 20f; break;
                    case 0x840E:
                    case 0x845D: format.RightIndent = sprm.Short / 20f; break;
                    case 0x8411:
                    case 0x8460: format.FirstLineIndent = sprm.Short / 20f; break;
                    case 0x4456: format.LeftIndentChars = sprm.Short; break;
                    case 0x4455: format.RightIndentChars = sprm.Short; break;
                    case 0x4457: format.FirstLineIndentChars = sprm.Short; break;
                    case 0xA413: format.BeforeSpacing = sprm.Short / 20f; break;
                    case 0xA414: format.AfterSpacing = sprm.Short / 20f; break;
                    case 0x4458: format.BeforeLines = sprm.Short; break;
                    case 0x4459: format.AfterLines = sprm.Short; break;
                    case 0x245B: format.SpaceBeforeAuto = sprm.Byte != 0; break;
                    case 0x245C: format.SpaceAfterAuto = sprm.Byte != 0; break;
                    case 0x6412:
                        // The spacing value sits at offset 0 and the multiple flag at offset 2. A
                        // negative value without the flag means exact spacing, so -360 gives
                        // Exactly at 18 points.
                        int line = sprm.ShortAt(0);
                        format.LineSpacingRule = sprm.ShortAt(2) != 0 ? LineSpacingRule.Multiple : line < 0 ? LineSpacingRule.Exactly : LineSpacingRule.AtLeast;
                        format.LineSpacing = Math.Abs(line) / 20f;
                        break;
                    case 0x2405: format.Keep = sprm.Byte != 0; break;
                    case 0x2406: format.KeepFollow = sprm.Byte != 0; break;
                    case 0x2407: format.PageBreakBefore = sprm.Byte != 0; break;
                    case 0x2431: format.WidowControl = sprm.Byte != 0; break;
                    case 0x242A: format.SuppressAutoHyphens = sprm.Byte != 0; break;
                    case 0x240C: format.SuppressLineNumbers = sprm.Byte != 0; break;
                    case 0x2441: format.Bidi = sprm.Byte != 0; break;
                    case 0x246D: format.ContextualSpacing = sprm.Byte != 0; break;
                    case 0x2470: format.MirrorIndents = sprm.Byte != 0; break;
                    case 0x2434: format.WordWrap = sprm.Byte != 0; break;
                    case 0x2437: format.AutoSpaceDE = sprm.Byte != 0; break;
                    case 0x2438: format.AutoSpaceDN = sprm.Byte != 0; break;
                    case 0x2448: format.AdjustRightIndent = sprm.Byte != 0; break;
                    case 0x2640: format.OutlineLevel = sprm.Byte; break;
                    // Values 0-3 are stored one higher; 4 and above become 0.
                    case 0x4439: format.BaseLineAlignment = (byte)(sprm.Short >= 4 ? 0 : sprm.Short + 1); break;
                    case 0x6424: case 0x6425: case 0x6426: case 0x6427: case 0x6428: case 0x6629:
                        // The code's low byte minus 0x24 picks the side: 0x6424 is Top, on to
                        // 0x6629, which gives Vertical.
                        SetBorder80(format.Borders[s_paragraphSides[(sprm.Code & 0xFF) - 0x24]], sprm, 0);
                        break;
                    case 0xC64E: case 0xC64F: case 0xC650: case 0xC651: case 0xC652: case 0xC653:
                        // The same side order, counted from 0x4E.
                        SetBorder(format.Borders[s_paragraphSides[(sprm.Code & 0xFF) - 0x4E]], sprm, 0);
                        break;
                    case 0x442D:
                    case 0xC64D:
                        format.TextureStyle = GetShading(sprm, 0, sprm.Length, out Color fore, out Color back);
                        format.ForeColor = fore;
                        format.BackColor = back;
                        break;
                    case 0xC60D:
                    case 0xC615:
                        // Only the 0xC615 layout carries an extra close-range value for each
                        // deleted stop.
                        ApplyTabs(format.Tabs, sprm, sprm.Code == 0xC615);
                        break;
                    case 0x460B:
                        // A null list format skips list properties, and this paragraph takes no
                        // list instance.
                        if (list != null)
                            ApplyListInstance(list, sprm.Short);
                        break;
                    case 0x260A:
                        if (list != null)
                            list.ListLevelNumber = sprm.Byte;
                        break;
                    case 0x261B:
                        // Bits 4-5 hold the vertical anchor, with 3 stored as 0. Bits 6-7 hold the
                        // horizontal one: 0 becomes 2, 1 becomes 0, and 2 and 3 become 1.
                        int vertical = (sprm.Byte >> 4) & 3, horizontal = (sprm.Byte >> 6) & 3;
                        format.FrameVerticalPos = (byte)(vertical == 3 ? 0 : vertical);
                        format.FrameHorizontalPos = (byte)(horizontal == 0 ? 2 : horizontal == 1 ? 0 : 1);
                        break;
                    // A non-positive multiple of 4 down to -16 is kept as it stands; any other
                    // value is twips, so 1440 gives 72.
                    case 0x8418: format.FrameX = sprm.Short / (sprm.Short <= 0 && sprm.Short % 4 == 0 && sprm.Short >= -16 ? 1f : 20f); break;
                    // The same rule, with a lower bound of -20.
                    case 0x8419: format.FrameY = sprm.Short / (sprm.Short <= 0 && sprm.Short % 4 == 0 && sprm.Short >= -20 ? 1f : 20f); break;
                    case 0x841A: format.FrameWidth = sprm.Short / 20f; break;
                    case 0x442B:
                        // The low 15 bits give the height. The rule is 0 when the height is zero,
                        // 1 when the top bit is set, else 2.
                        format.FrameHeight = (sprm.Short & 0x7FFF) / 20f;
                        format.FrameHeightRule = (byte)((sprm.Short & 0x7FFF) == 0 ? 0 : (sprm.Short & 0x8000) != 0 ? 1 : 2);
                        break;
                    case 0x842F: format.FrameHorizontalDistanceFromText = sprm.Short / 20f; break;
                    case 0x842E: format.FrameVerticalDistanceFromText = sprm.Short / 20f; break;
                    case 0x2423: format.WrapFrameAround = sprm.Byte; break;
                    case 0x442C:
                        // The low 3 bits give the drop cap type, capped at 2; bits 3-7 give the
                        // lines to drop, at least 1.
                        format.DropCap = (byte)Math.Min(2, sprm.Short & 7);
                        format.LinesToDrop = Math.Max(1, (sprm.Short >> 3) & 0x1F);
                        break;
                }
            }
            // sprmPJc80 aligns as seen; the model holds a right-to-left paragraph's start (right) as Left.
            HorizontalAlignment seen = format.HorizontalAlignment;
            // Only the physical modifier is mirrored; alignments other than Left and Right stay as
            // they are.
            if (physical && format.Bidi && (seen == HorizontalAlignment.Left || seen == HorizontalAlignment.Right))
                format.HorizontalAlignment = seen == HorizontalAlignment.Left ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        private static readonly Border.BorderPositions[] s_paragraphSides = { Border.BorderPositions.Top, Border.BorderPositions.Left,
            Border.BorderPositions.Bottom, Border.BorderPositions.Right, Border.BorderPositions.Horizontal, Border.BorderPositions.Vertical };

        /// <summary>Tab stops deleted and added: positions in twips, then a byte per added stop (alignment and leader).</summary>
        private static void ApplyTabs(TabCollection tabs, Sprm sprm, bool withClose)
        {
            // A deleted stop is added as a tab carrying DeletePosition rather than removed from
            // the collection.
            int deleted = sprm.ByteAt(0), pos = 1;
            for (int i = 0; i < deleted; i++)
            {
                float position = sprm.ShortAt(pos + i * 2) / 20f;
                tabs.AddTab(position, TabJustification.Left, TabLeader.NoLeader).DeletePosition = position;
            }
            // With 1 deleted stop and no close values, pos moves to 3; the added count is then at
            // byte 3 and positions start at byte 4.
            pos += deleted * (withClose ? 4 : 2);
            int added = sprm.ByteAt(pos++);
            for (int i = 0; i < added; i++)
            {
                // All descriptor bytes follow all added positions. With 2 added stops at byte 4,
                // the positions fill bytes 4-7 and the descriptors are bytes 8 and 9.
                int descriptor = sprm.ByteAt(pos + added * 2 + i), jc = descriptor & 7, leader = (descriptor >> 3) & 7;
                TabJustification justification = jc == 1 ? TabJustification.Centered : jc == 2 ? TabJustification.Right : jc == 3 ? TabJustification.Decimal
                    : jc == 4 ? TabJustification.Bar : jc == 6 ? TabJustification.List : TabJustification.Left;
                // Leader codes 1 and 5 give dots, 3 and 4 a line, 2 hyphens; all others give none.
                TabLeader tabLeader = leader == 1 || leader == 5 ? TabLeader.Dotted : leader == 2 ? TabLeader.Hyphenated : leader == 3 || leader == 4 ? TabLeader.Single : TabLeader.NoLeader;
                tabs.AddTab(sprm.ShortAt(pos + i * 2) / 20f, justification, tabLeader);
            }
        }

        #endregion

        #region Section

        private void ApplySectionProperties(WSection section, List<Sprm> sprms)
        {
            WPageSetup setup = section.PageSetup;
            // Defaults are in twips: a 612 by 792 point page with 90-point side margins and
            // 72-point top and bottom margins.
            int columns = 1, left = 1800, right = 1800, top = 1440, bottom = 1440, width = 12240, height = 15840;
            float spacing = 36;
            bool even = true;
            SortedDictionary<int, float[]> columnWidths = new SortedDictionary<int, float[]>();
            setup.HeaderDistance = setup.FooterDistance = 36;
            foreach (Sprm sprm in sprms)
            {
                switch (sprm.Code)
                {
                    case 0x3009:
                        // Break code 2 and unknown codes give a new page.
                        section.BreakCode = sprm.Byte == 0 ? SectionBreakCode.NoBreak : sprm.Byte == 1 ? SectionBreakCode.NewColumn
                            : sprm.Byte == 3 ? SectionBreakCode.EvenPage : sprm.Byte == 4 ? SectionBreakCode.Oddpage : SectionBreakCode.NewPage;
                        break;
                    case 0x300A: setup.DifferentFirstPage = sprm.Byte != 0; break;
                    // The count is stored minus one.
                    case 0x500B: columns = sprm.Short + 1; break;
                    case 0x900C: spacing = sprm.Short / 20f; break;
                    case 0x3005: even = sprm.Byte != 0; break;
                    case 0xF203:
                    case 0xF204:
                        // A column first seen through either modifier starts with width 0 and the
                        // spacing read so far.
                        if (!columnWidths.ContainsKey(sprm.ByteAt(0)))
                            columnWidths[sprm.ByteAt(0)] = new float[] { 0, spacing };
                        columnWidths[sprm.ByteAt(0)][sprm.Code == 0xF203 ? 0 : 1] = sprm.ShortAt(1) / 20f;
                        break;
                    case 0x3019: section.LineBetweenColumns = sprm.Byte != 0; break;
                    case 0xB01F: width = (ushort)sprm.Short; break;
                    case 0xB020: height = (ushort)sprm.Short; break;
                    case 0x301D: setup.Orientation = sprm.Byte == 2 ? PageOrientation.Landscape : PageOrientation.Portrait; break;
                    case 0xB021: left = (ushort)sprm.Short; break;
                    case 0xB022: right = (ushort)sprm.Short; break;
                    // Top and bottom margins may be stored negative; only their size is kept.
                    case 0x9023: top = Math.Abs((int)sprm.Short); break;
                    case 0x9024: bottom = Math.Abs((int)sprm.Short); break;
                    case 0xB017: setup.HeaderDistance = (ushort)sprm.Short / 20f; break;
                    case 0xB018: setup.FooterDistance = (ushort)sprm.Short / 20f; break;
                    case 0xB025: setup.Gutter = (ushort)sprm.Short / 20f; break;
                    case 0x301A: setup.VerticalAlignment = sprm.Byte == 1 ? PageAlignment.Middle : sprm.Byte == 2 ? PageAlignment.Justified : sprm.Byte == 3 ? PageAlignment.Bottom : PageAlignment.Top; break;
                    case 0x300E:
                        setup.PageNumberStyle = sprm.Byte == 1 ? PageNumberStyle.RomanUpper : sprm.Byte == 2 ? PageNumberStyle.RomanLower
                            : sprm.Byte == 3 ? PageNumberStyle.LetterUpper : sprm.Byte == 4 ? PageNumberStyle.LetterLower : PageNumberStyle.Arabic;
                        break;
                    case 0x3011: setup.RestartPageNumbering = sprm.Byte != 0; break;
                    case 0x501C:
                    // The short and the int forms set the same starting number.
                    case 0x7044: setup.PageStartingNumber = sprm.Code == 0x501C ? sprm.Short : sprm.Int; break;
                    case 0x702B: case 0x702C: case 0x702D: case 0x702E:
                        // The code minus 0x702B picks Top, Left, Bottom or Right.
                        SetBorder80(setup.Borders[s_paragraphSides[sprm.Code - 0x702B]], sprm, 0);
                        break;
                    case 0xD234: case 0xD235: case 0xD236: case 0xD237:
                        SetBorder(setup.Borders[s_paragraphSides[sprm.Code - 0xD234]], sprm, 0);
                        break;
                    case 0x522F:
                        // Bits 0-2 give where page borders apply, bits 3-4 whether they are in
                        // front, and bits 5-7 what their offset is measured from.
                        int apply = sprm.Short & 7;
                        setup.PageBordersApplyType = apply == 1 ? PageBordersApplyType.FirstPage : apply == 2 ? PageBordersApplyType.AllExceptFirstPage : PageBordersApplyType.AllPages;
                        setup.IsFrontPageBorder = ((sprm.Short >> 3) & 3) == 0;
                        setup.PageBorderOffsetFrom = ((sprm.Short >> 5) & 7) == 1 ? PageBorderOffsetFrom.PageEdge : PageBorderOffsetFrom.Text;
                        break;
                    case 0x3228: setup.Bidi = sprm.Byte != 0; break;
                    case 0x5032: setup.PitchType = sprm.Short == 1 ? GridPitchType.CharsAndLine : sprm.Short == 2 ? GridPitchType.LinesOnly : sprm.Short == 3 ? GridPitchType.SnapToChars : GridPitchType.NoGrid; break;
                    case 0x9031: setup.LinePitch = sprm.Short / 20f; break;
                }
            }
            // Page size and margins are set before the columns because SetEqualColumns below uses
            // ClientWidth.
            setup.PageSize = new SizeF(width / 20f, height / 20f);
            setup.Margins = new MarginsF(left / 20f, top / 20f, right / 20f, bottom / 20f);
            // Facing pages are a document setting, so every section gets the same value.
            setup.DifferentOddAndEvenPages = m_doc.Settings.EvenAndOddHeaders;
            section.Columns.Clear();
            // Explicit widths are used only when the columns are not even and at least one width
            // was given; otherwise equal columns fill the page's client width.
            if (!even && columnWidths.Count > 0)
                foreach (float[] column in columnWidths.Values)
                    section.Columns.Add(new Column(column[0], column[1]));
            else
                section.Columns.SetEqualColumns(Math.Max(1, columns), spacing, setup.ClientWidth);
        }

        #endregion
    }
}
