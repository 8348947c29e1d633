/*
 * Turns preset and custom shape definitions into outline paths fitted to a bounding rectangle.
 * Build seeds a variable table from the bounds and adds the adjust values, which the shape guide
 * dictionary can override. It then evaluates the guide formulas in order, and Run walks the path
 * tokens. Run feeds Add, which transposes, mirrors and offsets each point into the shared m_points
 * and m_types lists. EndFigure, Close and Take finish figures and turn the lists into PdfPath
 * objects. All of this state lives in instance fields that each call resets or reuses, so one
 * build must finish before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>
    /// Builds shape outlines inside the bounds from the DrawingML preset definitions: adjust values, guide
    /// formulas and path commands (M, L, A arcTo, C, Q, Z; "P w h" sets the path space, "S" makes the
    /// following figures stroke-only by retracing them, "F" ends that, "|" starts the next returned path).
    /// </summary>
    internal class ShapePath
    {
        /// <summary>
        /// Multiplying an angle in 60000ths of a degree by this gives radians, and dividing a
        /// radian value by it gives 60000ths back. For example, cd4 is 5400000, which is 90 degrees
        /// or π/2.
        /// </summary>
        private const double Rad = Math.PI / 180 / 60000;
        /// <summary>
        /// These are bit flags. Build swaps width and height under Transpose so the formulas see
        /// the turned frame. Add swaps each point's x and y under Transpose and only then mirrors
        /// it against the bounds.
        /// </summary>
        private const int MirrorX = 1, MirrorY = 2, Transpose = 4;
        /// <summary>
        /// a is clamped to 0..50000, x1 is ss*a/100000, and x2 and y2 inset x1 from the right and
        /// bottom edges. With ss = 100 and adj 16667, x1 = 16.667.
        /// </summary>
        private const string Oct = "a pin 0 adj 50000;x1 */ ss a 100000;x2 +- r 0 x1;y2 +- b 0 x1";
        /// <summary>
        /// Starts at the left middle point and sweeps a full 360 degrees (21600000) from the 180
        /// degree start angle, then closes.
        /// </summary>
        private const string Ellipse = "M l vc A wd2 hd2 cd2 21600000 Z ";
        /// <summary>
        /// Runs clockwise in y-down shape space. Other figures that run the other way round, as in
        /// GetFramePath, cut holes in it.
        /// </summary>
        private const string Rect = "M l t L r t L r b L l b Z ";
        /// <summary>
        /// The ?: step keeps sw1 only when it is strictly positive. Otherwise it adds a full turn,
        /// so equal start and end angles give a full circle. x1,y1 is the point on the ellipse at
        /// stAng, found with sin, cos, cat2 and sat2. For example, adj1 0 and adj2 16200000 give
        /// swAng 16200000, which is 270 degrees.
        /// </summary>
        private const string PieGd = "stAng pin 0 adj1 21599999;enAng pin 0 adj2 21599999;sw1 +- enAng 0 stAng;sw2 +- sw1 21600000 0;swAng ?: sw1 sw1 sw2;wt1 sin wd2 stAng;ht1 cos hd2 stAng;dx1 cat2 wd2 ht1 wt1;dy1 sat2 hd2 ht1 wt1;x1 +- hc dx1 0;y1 +- vc dy1 0";
        /// <summary>
        /// Top corners are sized from adj1 (tx1, tx2) and bottom corners from adj2 (bx1, bx2, by1),
        /// each clamped to at most half the short side.
        /// </summary>
        private const string SameSideGd = "a1 pin 0 adj1 50000;a2 pin 0 adj2 50000;tx1 */ ss a1 100000;tx2 +- r 0 tx1;bx1 */ ss a2 100000;bx2 +- r 0 bx1;by1 +- b 0 bx1";
        /// <summary>
        /// maxAdj = 50000*h/ss keeps y1 = ss*a/100000 at or below h/2, so the two end arcs of a
        /// bracket cannot overlap.
        /// </summary>
        private const string BracketGd = "maxAdj */ 50000 h ss;a pin 0 adj maxAdj;y1 */ ss a 100000;y2 +- b 0 y1";
        /// <summary>
        /// Ends in a semicolon so callers can append their own y guides. The empty piece this
        /// leaves is skipped in Build.
        /// </summary>
        private const string BraceGd = "a2 pin 0 adj2 100000;q1 +- 100000 0 a2;q2 min q1 a2;q3 */ q2 1 2;maxAdj1 */ q3 h ss;a1 pin 0 adj1 maxAdj1;y1 */ ss a1 100000;y3 */ h a2 100000;";
        /// <summary>
        /// dx1 is the head length, limited to w by maxAdj2. The shaft edges y1 and y2 sit
        /// h*a1/200000 above and below vc. This constant has no trailing semicolon, so
        /// GetNotchedRightArrowPath starts its appended guide with one.
        /// </summary>
        private const string ArrowGd = "maxAdj2 */ 100000 w ss;a1 pin 0 adj1 100000;a2 pin 0 adj2 maxAdj2;dx1 */ ss a2 100000;x1 +- r 0 dx1;dy1 */ h a1 200000;y1 +- vc 0 dy1;y2 +- vc dy1 0";
        /// <summary>
        /// Ends with a semicolon because each caller appends the y guides for its own layout.
        /// </summary>
        private const string QuadGd = "a2 pin 0 adj2 50000;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;q1 +- 100000 0 maxAdj1;maxAdj3 */ q1 1 2;a3 pin 0 adj3 maxAdj3;x1 */ ss a3 100000;dx2 */ ss a2 100000;x2 +- hc 0 dx2;x5 +- hc dx2 0;dx3 */ ss a1 200000;x3 +- hc 0 dx3;x4 +- hc dx3 0;x6 +- r 0 x1;";
        /// <summary>
        /// x2 is where the box ends and the arrow begins (w*a4/100000). x3 is the base of the head,
        /// dx3 back from the right edge. y1..y4 are the head and shaft edges around vc.
        /// </summary>
        private const string CallArrowGd = "maxAdj2 */ 50000 h ss;a2 pin 0 adj2 maxAdj2;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;maxAdj3 */ 100000 w ss;a3 pin 0 adj3 maxAdj3;q2 */ a3 ss w;maxAdj4 +- 100000 0 q2;a4 pin 0 adj4 maxAdj4;dy1 */ ss a2 100000;dy2 */ ss a1 200000;y1 +- vc 0 dy1;y2 +- vc 0 dy2;y3 +- vc dy2 0;y4 +- vc dy1 0;dx3 */ ss a3 100000;x3 +- r 0 dx3;x2 */ w a4 100000";
        /// <summary>
        /// hR is the radius of the curved band, and dy comes from the ellipse relation sqrt(w*w -
        /// ah*ah)*hR/w. swAng and the other angles are derived with at2, so each arc in CurvedArrow
        /// ends where the straight head segments begin.
        /// </summary>
        private const string CurvedGd = "maxAdj2 */ 50000 h ss;a2 pin 0 adj2 maxAdj2;a1 pin 0 adj1 a2;th */ ss a1 100000;aw */ ss a2 100000;q1 +/ th aw 4;hR +- hd2 0 q1;q7 */ hR 2 1;q8 */ q7 q7 1;q9 */ th th 1;q10 +- q8 0 q9;q11 sqrt q10;idx */ q11 w q7;maxAdj3 */ 100000 idx ss;a3 pin 0 adj3 maxAdj3;ah */ ss a3 100000;y3 +- hR th 0;q2 */ w w 1;q3 */ ah ah 1;q4 +- q2 0 q3;q5 sqrt q4;dy */ q5 hR w;y5 +- hR dy 0;y7 +- y3 dy 0;q6 +- aw 0 th;dh */ q6 1 2;y4 +- y5 0 dh;y8 +- y7 dh 0;aw2 */ aw 1 2;y6 +- b 0 aw2;x1 +- r 0 ah;swAng at2 ah dy;stAng +- cd2 0 swAng;mswAng +- 0 0 swAng;q12 */ th 1 2;dang2 at2 idx q12;swAng2 +- dang2 0 cd4;swAng3 +- cd4 dang2 0;stAng3 +- cd2 0 dang2";
        /// <summary>
        /// The tip position is adj1/adj2 times w/h, measured from the centre. dz = |dyPos| -
        /// |dxPos*h/w| decides whether the tip leaves through the top or bottom edge (dz &gt; 0) or
        /// through a side. The facing edge gets (xPos, yPos) as its middle point, and other edges
        /// repeat a plain edge point. For example, w = h = 100 with adj1 -20833 and adj2 62500
        /// gives dz ≈ 41.7, which places the tip below at (29.2, 112.5).
        /// </summary>
        private const string WedgeGd = "dxPos */ w adj1 100000;dyPos */ h adj2 100000;xPos +- hc dxPos 0;yPos +- vc dyPos 0;dq */ dxPos h w;ady abs dyPos;adq abs dq;dz +- ady 0 adq;xg1 ?: dxPos 7 2;xg2 ?: dxPos 10 5;x1 */ w xg1 12;x2 */ w xg2 12;yg1 ?: dyPos 7 2;yg2 ?: dyPos 10 5;y1 */ h yg1 12;y2 */ h yg2 12;t1 ?: dxPos l xPos;xl ?: dz l t1;t2 ?: dyPos x1 xPos;xt ?: dz t2 x1;t3 ?: dxPos xPos r;xr ?: dz r t3;t4 ?: dyPos xPos x1;xb ?: dz t4 x1;t5 ?: dxPos y1 yPos;yl ?: dz y1 t5;t6 ?: dyPos t yPos;yt ?: dz t6 t;t7 ?: dxPos yPos y1;yr ?: dz y1 t7;t8 ?: dyPos yPos b;yb ?: dz t8 b;u1 */ ss adj3 100000;u2 +- r 0 u1;v2 +- b 0 u1";
        /// <summary>
        /// ch is the roll size (ss*a/100000), and ch2 and ch4 are its half and quarter. The
        /// trailing semicolon lets each scroll append its own guides.
        /// </summary>
        private const string ScrollGd = "a pin 0 adj 25000;ch */ ss a 100000;ch2 */ ch 1 2;ch4 */ ch 1 4;";
        /// <summary>
        /// Reads a1 and a2, which the calling wave defines in front of this text. dx2 is 0 when of2
        /// is positive and of2 otherwise, so a negative adj2 moves the start point x2 right by
        /// -of2.
        /// </summary>
        private const string WaveGd = "y1 */ h a1 100000;dy2 */ y1 10 3;y2 +- y1 0 dy2;y3 +- y1 dy2 0;y4 +- b 0 y1;y5 +- y4 0 dy2;y6 +- y4 dy2 0;dx1 */ w a2 100000;of2 */ w a2 50000;x1 abs dx1;dx2 ?: of2 0 of2;x2 +- l 0 dx2;";
        /// <summary>
        /// A chain of arcs in a 43200 by 43200 path space, closed into a single filled outline.
        /// Each arc starts from where the previous one ended.
        /// </summary>
        private const string Cloud = "P 43200 43200 M 3900 14370 A 6753 9190 -11429249 7426832 A 5333 7267 -8646143 5396714 A 4365 5945 -8748475 5983381 A 4857 6595 -7859164 7034504 A 5333 7273 -4722533 6541615 A 6775 9220 -2776035 7816140 A 5785 7867 37501 6842000 A 6752 9215 1347096 6910353 A 7720 10543 3974558 4542661 A 4360 5918 -16496525 8804134 A 4345 5945 -14809710 9151131 Z ";
        /// <summary>
        /// Starts with S, so each inner arc that follows becomes a stroke-only figure retraced to
        /// its start. The arcs show as lines and add no fill.
        /// </summary>
        private const string CloudLines = "S P 43200 43200 M 4693 26177 A 4345 5945 5204520 1585770 M 6928 34899 A 4360 5918 4416628 686848 M 16478 39090 A 6752 9215 8257449 844866 M 28827 34751 A 6752 9215 387196 959901 M 34129 22954 A 5785 7867 -4217541 2170258 M 41798 15354 A 5333 7273 1819082 1665090 M 38324 5426 A 4857 6595 -824660 891534 M 29078 3952 A 4857 6595 -8950887 1091722 M 22141 4720 A 4365 5945 -9809656 1061181 M 14000 5192 A 6753 9190 -4002417 739161 M 4127 15789 A 6753 9190 9459261 711490";
        /// <summary>
        /// Builds the x positions of the ribbon's folds from wd8 and wd32 around the centre band
        /// (dx2 = w*a2/200000). The y positions come from adj1, with hR as the fold curl height.
        /// </summary>
        private const string RibbonGd = "a1 pin 0 adj1 33333;a2 pin 25000 adj2 75000;x10 +- r 0 wd8;dx2 */ w a2 200000;x2 +- hc 0 dx2;x9 +- hc dx2 0;x3 +- x2 wd32 0;x8 +- x9 0 wd32;x5 +- x2 wd8 0;x6 +- x9 0 wd8;x4 +- x5 0 wd32;x7 +- x6 wd32 0;y1 */ h a1 200000;y2 */ h a1 100000;y4 +- b 0 y2;y3 */ y4 1 2;hR */ h a1 400000;y5 +- b 0 hR;y6 +- y2 0 hR";
        /// <summary>
        /// The closed outline is followed by an S section of four stroke-only lines that mark the
        /// folds. GetUpRibbon reuses this path with MirrorY.
        /// </summary>
        private const string Ribbon = "M l t L x4 t A wd32 hR 3cd4 cd2 L x3 y1 A wd32 hR 3cd4 -10800000 L x8 y2 A wd32 hR cd4 -10800000 L x7 y1 A wd32 hR cd4 cd2 L r t L x10 y3 L r y4 L x9 y4 L x9 y5 A wd32 hR 0 cd4 L x3 b A wd32 hR cd4 cd4 L x2 y4 L l y4 L wd8 y3 Z S M x5 hR L x5 y2 M x6 y2 L x6 hR M x2 y4 L x2 y6 M x9 y6 L x9 y4";
        /// <summary>
        /// minAdj3 keeps a3 within the range left after the ends are bent. f1 and the q terms give
        /// a parabola, so the y1, cy1 and cy3 control values place the Q curves on that bend.
        /// </summary>
        private const string ERibbonGd = "a1 pin 0 adj1 100000;a2 pin 25000 adj2 75000;q10 +- 100000 0 a1;q11 */ q10 1 2;q12 +- a1 0 q11;minAdj3 max 0 q12;a3 pin minAdj3 adj3 a1;dx2 */ w a2 200000;x2 +- hc 0 dx2;x3 +- x2 wd8 0;x4 +- r 0 x3;x5 +- r 0 x2;x6 +- r 0 wd8;dy1 */ h a3 100000;f1 */ 4 dy1 w;q1 */ x3 x3 w;q2 +- x3 0 q1;y1 */ f1 q2 1;cx1 */ x3 1 2;cy1 */ f1 cx1 1;cx2 +- r 0 cx1;q1 */ h a1 100000;dy3 +- q1 0 dy1;q3 */ x2 x2 w;q4 +- x2 0 q3;q5 */ f1 q4 1;y3 +- q5 dy3 0;q6 +- dy1 dy3 y3;q7 +- q6 dy1 0;cy3 +- q7 dy3 0;rh +- b 0 q1;q8 */ dy1 14 16;y2 +/ q8 rh 2;y5 +- q5 rh 0;y6 +- y3 rh 0;cx4 */ x2 1 2;q9 */ f1 cx4 1;cy4 +- q9 rh 0;cx5 +- r 0 cx4;cy6 +- cy3 rh 0;y7 +- y1 dy3 0";
        /// <summary>
        /// Uses Q curves, which Run turns into cubic Béziers. As in Ribbon, the fold marks after S
        /// are stroke-only.
        /// </summary>
        private const string ERibbon = "M l t Q cx1 cy1 x3 y1 L x2 y3 Q hc cy3 x5 y3 L x4 y1 Q cx2 cy1 r t L x6 y2 L r rh Q cx5 cy4 x5 y5 L x5 y6 Q hc cy6 x2 y6 L x2 y5 Q cx4 cy4 l rh L wd8 y2 Z S M x3 y7 L x3 y1 M x4 y1 L x4 y7 M x2 y3 L x2 y5 M x5 y5 L x5 y3";

        /// <summary>
        /// Width and height serve as w and h (swapped under Transpose) and as the mirror extents.
        /// The X and Y offsets are added to every stored point.
        /// </summary>
        private RectangleF m_bounds;
        /// <summary>
        /// Maps an adjust name to text whose last space-separated token is a number, as in "val
        /// 25000". It may be null.
        /// </summary>
        private Dictionary<string, string> m_shapeGuide;
        /// <summary>
        /// Rebuilt by every Build call, so values never carry over between shapes.
        /// </summary>
        private Dictionary<string, double> m_vars;
        /// <summary>
        /// Together with m_types, holds the points of the path being built until Take turns them
        /// into a PdfPath and clears both lists.
        /// </summary>
        private List<PointF> m_points = new List<PointF>();
        /// <summary>
        /// Holds GDI+ path point types: 0 starts a figure, 1 is a line, 3 is a Bézier point, and
        /// 0x80 marks the closing point.
        /// </summary>
        private List<byte> m_types = new List<byte>();
        /// <summary>
        /// m_figure is the index in m_points where the open figure starts, or -1 when no figure is
        /// open.
        /// </summary>
        private int m_figure = -1, m_flags;
        /// <summary>
        /// When true, each figure is made stroke-only by tracing it back to its start in EndFigure.
        /// </summary>
        private bool m_retrace;
        /// <summary>
        /// m_x and m_y are the pen in untransformed shape space, and m_startX and m_startY are
        /// where the current figure began. m_scaleX and m_scaleY map path-space units to shape
        /// units, and m_width and m_height are the frame after any transpose.
        /// </summary>
        private double m_x, m_y, m_startX, m_startY, m_scaleX, m_scaleY, m_width, m_height;
        /// <summary>
        /// Set only by GetVMLCustomShapePath and read by the implicit conversions, so it stays null
        /// until that method has run.
        /// </summary>
        private PdfPath m_result;

        internal ShapePath(RectangleF bounds, Dictionary<string, string> shapeGuide)
        {
            // The bounds stay in place for every getter, except that GetCustomGeomentryPath
            // replaces them.
            m_bounds = bounds;
            m_shapeGuide = shapeGuide;
        }

        #region Interpreter
        /// <summary>Returns the adjust value named in the shape guide ("val N"), or the default.</summary>
        private double Adjust(string name, double value)
        {
            // Returns the given default when there is no dictionary or no entry, or when the last
            // token does not parse. With "val 25000" it returns 25000.
            string text;
            double d;
            if (m_shapeGuide != null && m_shapeGuide.TryGetValue(name, out text) && text != null)
            {
                // Only the last token is used, so any prefix such as "val" is ignored.
                string[] parts = text.Trim().Split(' ');
                if (double.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d;
            }
            return value;
        }

        private double Value(string token)
        {
            double d;
            // A token that is not a number must name a variable that is already defined. Otherwise
            // the dictionary lookup throws, so guides must come after the names they use.
            return double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : m_vars[token];
        }

        private List<PdfPath> Build(string adjusts, string guides, string path, int flags = 0)
        {
            // Stored before any point is added because Add reads these flags.
            m_flags = flags;
            // Under Transpose the formulas work in a frame whose width is the bounds height, so
            // Add's swap later turns the result back into the bounds.
            double w = m_width = (flags & Transpose) != 0 ? m_bounds.Height : m_bounds.Width;
            double h = m_height = (flags & Transpose) != 0 ? m_bounds.Width : m_bounds.Height, ss = Math.Min(w, h);
            // Seeds the edge, centre and size names, plus the angle constants in 60000ths of a
            // degree (cd2 = 180 degrees, cd4 = 90 degrees, and so on).
            m_vars = new Dictionary<string, double> { { "w", w }, { "h", h }, { "l", 0 }, { "t", 0 }, { "r", w }, { "b", h }, { "hc", w / 2 }, { "vc", h / 2 },
                { "ss", ss }, { "ls", Math.Max(w, h) }, { "cd2", 10800000 }, { "cd4", 5400000 }, { "cd8", 2700000 }, { "3cd4", 16200000 }, { "3cd8", 8100000 }, { "5cd8", 13500000 }, { "7cd8", 18900000 } };
            // Adds wdN, hdN and ssdN as w, h and ss divided by N. For example, with w = 200, wd8 =
            // 25.
            foreach (int d in new int[] { 2, 3, 4, 5, 6, 8, 10, 12, 16, 32 })
            {
                m_vars["wd" + d] = w / d;
                m_vars["hd" + d] = h / d;
                m_vars["ssd" + d] = ss / d;
            }
            // Adjusts come in "name default" pairs. The default goes through Value, and Adjust
            // lets the shape guide replace it. An unpaired last token is ignored.
            string[] adj = adjusts.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < adj.Length; i += 2)
                m_vars[adj[i]] = Adjust(adj[i], Value(adj[i + 1]));
            // Guides are evaluated in order as "name op a b c", each result becoming a variable
            // for the guides after it and for the path.
            foreach (string guide in guides.Split(';'))
            {
                string[] t = guide.Trim().Split(' ');
                // Skips empty pieces left by leading or trailing semicolons, and any piece with
                // fewer than three tokens.
                if (t.Length < 3)
                    continue;
                // Missing operands count as 0, so a two-token form such as "sqrt q4" ignores b and
                // c.
                double a = Value(t[2]), b = t.Length > 3 ? Value(t[3]) : 0, c = t.Length > 4 ? Value(t[4]) : 0, v;
                switch (t[1])
                {
                    // Uses double arithmetic, so a zero divisor gives infinity or NaN instead of
                    // throwing. Take later turns a path with such points into an empty one.
                    case "*/": v = a * b / c; break;
                    case "+-": v = a + b - c; break;
                    case "+/": v = (a + b) / c; break;
                    // Picks b only when a is strictly positive, so a zero a picks c.
                    case "?:": v = a > 0 ? b : c; break;
                    case "abs": v = Math.Abs(a); break;
                    // The result is the angle of the vector (a, b) in 60000ths of a degree. For
                    // example, at2 w h with w = h gives 2700000, which is 45 degrees.
                    case "at2": v = Math.Atan2(b, a) / Rad; break;
                    // The result is a times the cosine of the angle of the vector (b, c), and sat2
                    // below uses the sine. Together they give a point on an ellipse for a visual
                    // angle.
                    case "cat2": v = a * Math.Cos(Math.Atan2(c, b)); break;
                    case "sat2": v = a * Math.Sin(Math.Atan2(c, b)); break;
                    case "cos": v = a * Math.Cos(b * Rad); break;
                    case "sin": v = a * Math.Sin(b * Rad); break;
                    case "tan": v = a * Math.Tan(b * Rad); break;
                    case "max": v = Math.Max(a, b); break;
                    case "min": v = Math.Min(a, b); break;
                    // Length of the vector (a, b, c). Here it is used with c = 0 as a 2D distance.
                    case "mod": v = Math.Sqrt(a * a + b * b + c * c); break;
                    // Clamps b into a..c. For example, pin 0 adj 50000 with adj 70000 gives 50000.
                    case "pin": v = b < a ? a : b > c ? c : b; break;
                    case "sqrt": v = Math.Sqrt(a); break;
                    // Any operator not listed yields a unchanged.
                    default: v = a; break;
                }
                // A later guide may reuse a name, as q1 does in ERibbonGd. Guides after it then
                // see the new value.
                m_vars[t[0]] = v;
            }
            return Run(path);
        }

        private List<PdfPath> Run(string path)
        {
            List<PdfPath> paths = new List<PdfPath>();
            // The appended "|" makes sure the last section is emitted as a path. Splitting with
            // RemoveEmptyEntries tolerates repeated spaces.
            string[] t = (path + " |").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The scale resets only here, so a P command keeps applying across later "|" sections
            // of the same run.
            m_scaleX = m_scaleY = 1;
            for (int i = 0; i < t.Length; i++)
            {
                switch (t[i])
                {
                    case "M":
                        // Ends any open figure before starting a new one, so each M begins a
                        // separate figure.
                        EndFigure();
                        m_figure = m_points.Count;
                        Add(X(t[++i]), Y(t[++i]), 0);
                        // The start is remembered so Z and the stroke retrace can return to it.
                        m_startX = m_x;
                        m_startY = m_y;
                        break;
                    case "L": Add(X(t[++i]), Y(t[++i]), 1); break;
                    // Reads three coordinate pairs: two control points and the end point.
                    case "C":
                        for (int j = 0; j < 3; j++)
                            Add(X(t[++i]), Y(t[++i]), 3);
                        break;
                    case "Q":
                        // The quadratic curve becomes a cubic by placing each control point two
                        // thirds of the way from an end point toward q. For example, from (0,0)
                        // with Q 3 3 6 0, the controls are (2,2) and (4,2) and the end is (6,0).
                        double x0 = m_x, y0 = m_y, qx = X(t[++i]), qy = Y(t[++i]), x = X(t[++i]), y = Y(t[++i]);
                        Add(x0 + (qx - x0) * 2 / 3, y0 + (qy - y0) * 2 / 3, 3);
                        Add(x + (qx - x) * 2 / 3, y + (qy - y) * 2 / 3, 3);
                        Add(x, y, 3);
                        break;
                    // Operands go through Value, not X and Y, because ArcTo scales the radii
                    // itself and the angles must stay unscaled.
                    case "A": ArcTo(Value(t[++i]), Value(t[++i]), Value(t[++i]), Value(t[++i])); break;
                    case "Z": Close(); break;
                    case "P":
                        // Maps a path space of pw by ph onto the frame. A zero or negative size
                        // restores a scale of 1, which lets GetCloudCalloutPath switch back to
                        // shape units with "P 0 0".
                        double pw = Value(t[++i]), ph = Value(t[++i]);
                        m_scaleX = pw > 0 ? m_width / pw : 1;
                        m_scaleY = ph > 0 ? m_height / ph : 1;
                        break;
                    case "S":
                    case "F":
                        // The figure in progress is finished under the mode that was active while
                        // it was drawn.
                        EndFigure();
                        m_retrace = t[i] == "S";
                        break;
                    default:
                        // Any token not consumed above as a command or operand ends the current
                        // path, "|" included.
                        paths.Add(Take());
                        break;
                }
            }
            return paths;
        }

        /// <summary>Returns the built figures as a path (empty when a point is not finite) and starts anew.</summary>
        private PdfPath Take()
        {
            // Finishing the figure first lets an open stroke-only figure get its retrace before
            // the points are copied.
            EndFigure();
            // Each returned path starts in filled mode, whatever the previous section used.
            m_retrace = false;
            // A single NaN or infinite point empties the whole path. An empty point list passes
            // the test and yields a path built from empty arrays.
            PdfPath path = m_points.TrueForAll(p => !float.IsNaN(p.X) && !float.IsNaN(p.Y) && !float.IsInfinity(p.X) && !float.IsInfinity(p.Y))
                ? new PdfPath(m_points.ToArray(), m_types.ToArray()) : new PdfPath();
            m_points.Clear();
            m_types.Clear();
            return path;
        }

        private double X(string token)
        {
            // Scales a path-space x to shape units with the current P factor, and Y does the same
            // vertically.
            return Value(token) * m_scaleX;
        }

        private double Y(string token)
        {
            return Value(token) * m_scaleY;
        }

        /// <summary>Adds a point (GDI+ path point type) in shape space, applying the transpose and mirror flags.</summary>
        private void Add(double x, double y, byte type)
        {
            // A drawing command with no open figure, such as L after Z, first emits a start point
            // at the current pen. That recursive call uses type 0, so it does not recurse again.
            if (type != 0 && m_figure < 0)
            {
                m_figure = m_points.Count;
                Add(m_x, m_y, 0);
            }
            // The pen keeps untransformed coordinates, because Q and ArcTo compute the next points
            // from it in the same space as the path.
            m_x = x;
            m_y = y;
            // Transposing comes before mirroring, so the mirror uses the output frame. In
            // GetUpArrowPath the right arrow's tip (r, vc) becomes (W/2, H) after the swap and
            // (W/2, 0) after MirrorY.
            if ((m_flags & Transpose) != 0)
            {
                double s = x;
                x = y;
                y = s;
            }
            if ((m_flags & MirrorX) != 0)
                x = m_bounds.Width - x;
            if ((m_flags & MirrorY) != 0)
                y = m_bounds.Height - y;
            // Points are stored as floats, offset by the bounds' top-left corner.
            m_points.Add(new PointF((float)(m_bounds.X + x), (float)(m_bounds.Y + y)));
            m_types.Add(type);
        }

        private void Close()
        {
            // Z with no open figure is ignored.
            if (m_figure < 0)
                return;
            // A stroke-only figure gets an explicit line back to its start so the retrace covers
            // that segment. A filled figure just sets the close flag on its last point type.
            if (m_retrace)
                Add(m_startX, m_startY, 1);
            else
                m_types[m_types.Count - 1] |= 0x80;
            EndFigure();
            // After Z the pen sits at the figure's start, so a following L starts a new figure
            // there through Add.
            m_x = m_startX;
            m_y = m_startY;
        }

        /// <summary>Ends the figure; a stroke-only figure is traced back to its start so that it encloses no area.</summary>
        private void EndFigure()
        {
            if (m_figure < 0)
                return;
            int count = m_points.Count;
            // A figure with fewer than two points, such as an M followed by nothing, is removed
            // entirely.
            if (count - m_figure < 2)
            {
                m_points.RemoveRange(m_figure, count - m_figure);
                m_types.RemoveRange(m_figure, count - m_figure);
            }
            else if (m_retrace)
            {
                // Appends the figure's points in reverse from its second-to-last point. Each one
                // takes the type of the point after it, masked with 7 to drop the close flag, so
                // reversed segments keep their kind. For M P0 L P1 C c1 c2 P2 (types 0,1,3,3,3),
                // this adds c2, c1 and P1 as type 3 and P0 as type 1.
                for (int j = count - 2; j >= m_figure; j--)
                {
                    m_points.Add(m_points[j]);
                    m_types.Add((byte)(m_types[j + 1] & 7));
                }
            }
            // Marks no figure as open, so the next drawing command starts a new one.
            m_figure = -1;
        }

        /// <summary>DrawingML arcTo in path space: the current point lies on the ellipse at the start angle (60000ths of a degree).</summary>
        private void ArcTo(double wr, double hr, double start, double sweep)
        {
            // a1 and a2 are the visual start and end angles in radians.
            double a1 = start * Rad, a2 = (start + sweep) * Rad;
            // Converts the visual angles to parametric ellipse angles using the unscaled radii.
            // For example, wr = 2, hr = 1 and 45 degrees give atan2(2, 1) ≈ 63.4 degrees.
            double t1 = Math.Atan2(wr * Math.Sin(a1), hr * Math.Cos(a1)), t2 = Math.Atan2(wr * Math.Sin(a2), hr * Math.Cos(a2));
            wr *= m_scaleX;
            hr *= m_scaleY;
            // The centre is found by stepping back from the current pen along the start angle, so
            // the arc begins at the pen.
            double cx = m_x - wr * Math.Cos(t1), cy = m_y - hr * Math.Sin(t1), d = t2 - t1;
            // Shifts d by whole turns until it is nearest to the requested sweep, which keeps the
            // direction and full circles. For example, a sweep of 21600000 with t2 - t1 = 0 gives
            // d = 2π.
            d += 2 * Math.PI * Math.Round((sweep * Rad - d) / (2 * Math.PI));
            // Splits the arc into pieces of at most 90 degrees each, so a full circle gives 4. The
            // small epsilon keeps an exact 90 degrees at one piece.
            int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(d) / (Math.PI / 2) - 1e-9));
            // k is the usual cubic Bézier handle length for a circular step, 4/3·tan(step/4), here
            // stretched by wr and hr.
            double step = d / n, k = 4.0 / 3 * Math.Tan(step / 4);
            // A zero sweep adds no points and leaves the pen where it is.
            if (n == 1 && Math.Abs(d) < 1e-12)
                return;
            for (int i = 0; i < n; i++)
            {
                double a = t1 + i * step, b = a + step;
                // The two control points lie on the tangents at each end of the step. The third
                // point is on the ellipse and, through Add, becomes the new pen.
                Add(cx + wr * (Math.Cos(a) - k * Math.Sin(a)), cy + hr * (Math.Sin(a) + k * Math.Cos(a)), 3);
                Add(cx + wr * (Math.Cos(b) + k * Math.Sin(b)), cy + hr * (Math.Sin(b) - k * Math.Cos(b)), 3);
                Add(cx + wr * Math.Cos(b), cy + hr * Math.Sin(b), 3);
            }
        }

        private PdfPath Pdf(string adjusts, string guides, string path, int flags = 0)
        {
            // Only the first path is kept, so any "|" sections after it are dropped.
            return Build(adjusts, guides, path, flags)[0];
        }

        private PdfPath[] Pdfs(string adjusts, string guides, string path)
        {
            // Returns every "|" section as its own path, in order.
            return Build(adjusts, guides, path).ToArray();
        }

        /// <summary>Star or regular polygon: vertices on the ellipse (scaled by hf, vf), alternating with inner vertices for a star.</summary>
        private PdfPath Star(int n, double adj, double hf = 100000, double vf = 100000, bool inner = true, double start = -90, bool shiftCenter = true)
        {
            // a is the inner radius ratio, adj clamped to 0..50000 and divided by 50000. Polygons
            // use 1.
            double a = inner ? Math.Max(0, Math.Min(Adjust("adj", adj), 50000)) / 50000 : 1;
            // hf and vf scale the radii in 100000ths, and the shape guide may override them as
            // well as adj.
            double rx = m_bounds.Width / 2 * Adjust("hf", hf) / 100000, ry = m_bounds.Height / 2 * Adjust("vf", vf) / 100000;
            // With shiftCenter, the centre's y equals ry, so the first vertex at -90 degrees
            // touches the top edge. Otherwise the figure is centred vertically.
            double cy = shiftCenter ? ry : m_bounds.Height / 2;
            int count = inner ? 2 * n : n;
            string path = "";
            for (int k = 0; k < count; k++)
            {
                // Vertices are evenly spaced from start, and odd ones use the inner ratio. A
                // 5-point star gets 10 vertices, 36 degrees apart, starting at the top.
                double angle = (start + k * 360.0 / count) * Math.PI / 180, f = inner && k % 2 == 1 ? a : 1;
                // Coordinates are written in shape units with the invariant culture, so Value
                // parses them back with a decimal point.
                path += string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} ", k == 0 ? "M" : "L", m_bounds.Width / 2 + rx * f * Math.Cos(angle), cy + ry * f * Math.Sin(angle));
            }
            // The empty adjust and guide strings still make Build reset its variables and flags
            // before running the path.
            return Pdf("", "", path + "Z");
        }

        /// <summary>Line callout with n leader segments and an optional accent bar.</summary>
        private PdfPath Callout(string adjusts, int n, bool accent)
        {
            // The box is filled, and the leader is drawn after S as a stroke-only line starting at
            // x1,y1.
            string guides = "", path = Rect + "S M x1 y1";
            // For point i, yi = h*adj(2i-1)/100000 and xi = w*adj(2i)/100000. For example, with n
            // = 1 and h = w = 100, adj1 18750 and adj2 -8333 put the start at (-8.333, 18.75),
            // left of the box.
            for (int i = 1; i <= n + 1; i++)
            {
                guides += string.Format("y{0} */ h adj{1} 100000;x{0} */ w adj{2} 100000;", i, 2 * i - 1, 2 * i);
                if (i > 1)
                    path += string.Format(" L x{0} y{0}", i);
            }
            // The accent bar is an extra stroke-only line at x1 across the full height.
            return Pdf(adjusts, guides, path + (accent ? " M x1 t L x1 b" : ""));
        }
        #endregion

        #region Custom paths
        /// <summary>Closed outline through the VML path points (any unit, e.g. the coordinate size), their extent fitted to the bounds.</summary>
        internal ShapePath GetVMLCustomShapePath(List<PointF> points)
        {
            // Reset here because this method does not go through Build, yet Add reads the flags.
            m_flags = 0;
            // With no list or fewer than two points, Take returns an empty path as the result.
            if (points != null && points.Count > 1)
            {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (PointF p in points)
                {
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                    maxX = Math.Max(maxX, p.X);
                    maxY = Math.Max(maxY, p.Y);
                }
                // Fits the points' extent to the bounds, using 1 on an axis with no extent. For
                // example, points spanning 200 by 100 in a 50 by 20 bounds give scales of 0.25 and
                // 0.2.
                double sx = maxX > minX ? m_bounds.Width / (maxX - minX) : 1, sy = maxY > minY ? m_bounds.Height / (maxY - minY) : 1;
                // Marks the figure as open from the first stored point, so Add does not insert a
                // start point of its own.
                m_figure = 0;
                for (int i = 0; i < points.Count; i++)
                    Add((points[i].X - minX) * sx, (points[i].Y - minY) * sy, (byte)(i == 0 ? 0 : 1));
                // Not in retrace mode after a previous Take, so the outline gets the close flag.
                Close();
            }
            m_result = Take();
            // Returns this instance so the implicit conversions can hand out m_result.
            return this;
        }

        /// <summary>Outline of a custom geometry (a:custGeom, arc angles in 60000ths of a degree as in the file); stroke-only paths enclose no fill. Falls back to the given path when empty.</summary>
        internal PdfPath GetCustomGeomentryPath(RectangleF bounds, PdfPath shapePath, Shape shape)
        {
            // Replaces the bounds for this call and for any later getter on this instance.
            m_bounds = bounds;
            string path = "";
            foreach (Path2D path2D in shape.Path2DList)
            {
                // Path entries that are neither filled nor stroked add nothing.
                if (!path2D.IsFill && !path2D.IsStroke)
                    continue;
                // Each entry starts with F or S and its own P path space. A missing width or
                // height falls back to the bounds size times 12700, so values are read as 12700
                // units per bounds unit.
                path += string.Format(CultureInfo.InvariantCulture, "{0} P {1} {2} ", path2D.IsFill ? "F" : "S", path2D.Width > 0 ? path2D.Width : bounds.Width * 12700, path2D.Height > 0 ? path2D.Height : bounds.Height * 12700);
                foreach (Path2DCommand command in path2D.Commands)
                {
                    double[] v = command.Values;
                    // Values per command: 0 for Close, 4 for arcTo and quadratic curves, 6 for
                    // cubic curves, and 2 otherwise. Commands with too few values are skipped.
                    int count = command.Type == Path2DCommandType.Close ? 0 : command.Type == Path2DCommandType.ArcTo || command.Type == Path2DCommandType.QuadBezTo ? 4 : command.Type == Path2DCommandType.CubicBezTo ? 6 : 2;
                    if (v == null || v.Length < count)
                        continue;
                    // Relies on the command type values 0 to 5 matching the letter order M, L, A,
                    // Q, C, Z.
                    path += "MLAQCZ"[(int)command.Type] + " ";
                    for (int i = 0; i < count; i++)
                        path += v[i].ToString("R", CultureInfo.InvariantCulture) + " ";
                }
            }
            // All entries end up in one path, because no "|" is written between them.
            PdfPath result = Pdf("", "", path);
            // An empty result, whether from no usable commands or from non-finite points, falls
            // back to the caller's path.
            return result.PointCount > 0 ? result : shapePath;
        }

        public static implicit operator PdfPath(ShapePath shapePath)
        {
            return shapePath.m_result;
        }

        public static implicit operator GraphicsPath(ShapePath shapePath)
        {
            PdfPath path = shapePath.m_result;
            // Builds the GDI+ path from the same points and types. An empty result gives an empty
            // GraphicsPath.
            return path.PointCount > 0 ? new GraphicsPath(path.PathPoints, path.PathTypes) : new GraphicsPath();
        }
        #endregion

        #region Rectangles and basic shapes
        /// <summary>
        /// Each corner is a quarter arc of radius x1. For example, with w = 200, h = 100 and adj
        /// 16667, the radius is 16.667.
        /// </summary>
        internal PdfPath GetRoundedRectanglePath() => Pdf("adj 16667", Oct, "M l x1 A x1 x1 cd2 cd4 L x2 t A x1 x1 3cd4 cd4 L r y2 A x1 x1 0 cd4 L x1 b A x1 x1 cd4 cd4 Z");
        /// <summary>
        /// Only the top-right corner is cut, by dx2 along both edges.
        /// </summary>
        internal PdfPath GetSnipSingleCornerRectanglePath() => Pdf("adj 16667", "a pin 0 adj 50000;dx2 */ ss a 100000;x1 +- r 0 dx2", "M l t L x1 t L r dx2 L r b L l b Z");
        internal PdfPath GetSnipSameSideCornerRectanglePath() => Pdf("adj1 16667 adj2 0", SameSideGd, "M tx1 t L tx2 t L r tx1 L r by1 L bx2 b L bx1 b L l by1 L l tx1 Z");
        internal PdfPath GetSnipDiagonalCornerRectanglePath() => Pdf("adj1 0 adj2 16667", "a1 pin 0 adj1 50000;a2 pin 0 adj2 50000;lx1 */ ss a1 100000;lx2 +- r 0 lx1;ly1 +- b 0 lx1;rx1 */ ss a2 100000;rx2 +- r 0 rx1;ry1 +- b 0 rx1", "M lx1 t L rx2 t L r rx1 L r ly1 L lx2 b L rx1 b L l ry1 L l lx1 Z");
        internal PdfPath GetSnipAndRoundSingleCornerRectanglePath() => Pdf("adj1 16667 adj2 16667", "a1 pin 0 adj1 50000;a2 pin 0 adj2 50000;x1 */ ss a1 100000;dx2 */ ss a2 100000;x2 +- r 0 dx2", "M x1 t L x2 t L r dx2 L r b L l b L l x1 A x1 x1 cd2 cd4 Z");
        internal PdfPath GetRoundSingleCornerRectanglePath() => Pdf("adj 16667", "a pin 0 adj 50000;dx1 */ ss a 100000;x1 +- r 0 dx1", "M l t L x1 t A dx1 dx1 3cd4 cd4 L r b L l b Z");
        internal PdfPath GetRoundSameSideCornerRectanglePath() => Pdf("adj1 16667 adj2 0", SameSideGd, "M tx1 t L tx2 t A tx1 tx1 3cd4 cd4 L r by1 A bx1 bx1 0 cd4 L bx1 b A bx1 bx1 cd4 cd4 L l tx1 A tx1 tx1 cd2 cd4 Z");
        internal PdfPath GetRoundDiagonalCornerRectanglePath() => Pdf("adj1 16667 adj2 0", "a1 pin 0 adj1 50000;a2 pin 0 adj2 50000;x1 */ ss a1 100000;y1 +- b 0 x1;a */ ss a2 100000;x2 +- r 0 a;y2 +- b 0 a", "M x1 t L x2 t A a a 3cd4 cd4 L r y1 A x1 x1 0 cd4 L a b A a a cd4 cd4 L l x1 A x1 x1 cd2 cd4 Z");
        /// <summary>
        /// An open path: across the top to x1, down, and along the bottom to the right edge. There
        /// is no Z.
        /// </summary>
        internal PdfPath GetBentConnectorPath() => Pdf("adj1 50000", "x1 */ w adj1 100000", "M l t L x1 t L x1 b L r b");
        internal PdfPath GetBendConnector2Path() => Pdf("", "", "M l t L r t L r b");
        internal PdfPath GetBentConnector4Path() => Pdf("adj1 50000 adj2 50000", "x1 */ w adj1 100000;y2 */ h adj2 100000", "M l t L x1 t L x1 y2 L r y2 L r b");
        internal PdfPath GetBentConnector5Path() => Pdf("adj1 50000 adj2 50000 adj3 50000", "x1 */ w adj1 100000;x3 */ w adj3 100000;y2 */ h adj2 100000", "M l t L x1 t L x1 y2 L x3 y2 L x3 b L r b");
        /// <summary>
        /// Two cubic curves meet at (x2, vc), and x1 and x3 sit midway to each side.
        /// </summary>
        internal PdfPath GetCurvedConnectorPath() => Pdf("adj1 50000", "x2 */ w adj1 100000;x1 +/ l x2 2;x3 +/ r x2 2;y3 */ h 3 4", "M l t C x1 t x2 hd4 x2 vc C x2 y3 x3 b r b");
        internal PdfPath GetCurvedConnector2Path() => Pdf("", "", "M l t C wd2 t r hd2 r b");
        internal PdfPath GetCurvedConnector4Path() => Pdf("adj1 50000 adj2 50000", "x2 */ w adj1 100000;x1 +/ l x2 2;x3 +/ r x2 2;x4 +/ x2 x3 2;x5 +/ x3 r 2;y4 */ h adj2 100000;y1 +/ t y4 2;y2 +/ t y1 2;y3 +/ y1 y4 2;y5 +/ b y4 2", "M l t C x1 t x2 y2 x2 y1 C x2 y3 x4 y4 x3 y4 C x5 y4 r y5 r b");
        internal PdfPath GetCurvedConnector5Path() => Pdf("adj1 50000 adj2 50000 adj3 50000", "x3 */ w adj1 100000;x6 */ w adj3 100000;x1 +/ x3 x6 2;x2 +/ l x3 2;x4 +/ x3 x1 2;x5 +/ x6 x1 2;x7 +/ x6 r 2;y4 */ h adj2 100000;y1 +/ t y4 2;y2 +/ t y1 2;y3 +/ y1 y4 2;y5 +/ b y4 2;y6 +/ y5 y4 2;y7 +/ y5 b 2", "M l t C x2 t x3 y2 x3 y1 C x3 y3 x4 y4 x1 y4 C x5 y4 x6 y6 x6 y5 C x6 y7 x7 b r b");
        /// <summary>
        /// The apex sits at w*a/100000 along the top edge, so adj 50000 centres it.
        /// </summary>
        internal PdfPath GetTrianglePath() => Pdf("adj 50000", "a pin 0 adj 100000;x2 */ w a 100000", "M l b L x2 t L r b Z");
        /// <summary>
        /// maxAdj = 100000*w/ss keeps the slant x2 = ss*a/100000 within the width.
        /// </summary>
        internal PdfPath GetParallelogramPath() => Pdf("adj 25000", "maxAdj */ 100000 w ss;a pin 0 adj maxAdj;x2 */ ss a 100000;x6 +- r 0 x2", "M l b L x2 t L r t L x6 b Z");
        /// <summary>
        /// Here maxAdj uses 50000, which keeps each slant at or below w/2 so the top edge cannot
        /// invert.
        /// </summary>
        internal PdfPath GetTrapezoidPath() => Pdf("adj 25000", "maxAdj */ 50000 w ss;a pin 0 adj maxAdj;x2 */ ss a 100000;x3 +- r 0 x2", "M l b L x2 t L x3 t L r b Z");
        /// <summary>
        /// With inner set to false, Star places just 5 vertices on an ellipse scaled by these
        /// factors.
        /// </summary>
        internal PdfPath GetRegularPentagonPath() => Star(5, 0, 105146, 110557, false);
        /// <summary>
        /// shd2 is the half height scaled by vf. dy1 puts the upper and lower edges at ±shd2·sin(60
        /// degrees) from vc.
        /// </summary>
        internal PdfPath GetHexagonPath() => Pdf("adj 25000 vf 115470", "maxAdj */ 50000 w ss;a pin 0 adj maxAdj;shd2 */ hd2 vf 100000;x1 */ ss a 100000;x2 +- r 0 x1;dy1 sin shd2 3600000;y1 +- vc 0 dy1;y2 +- vc dy1 0", "M l vc L x1 y1 L x2 y1 L r vc L x2 y2 L x1 y2 Z");
        internal PdfPath GetHeptagonPath() => Star(7, 0, 102572, 105210, false);
        internal PdfPath GetOctagonPath() => Pdf("adj 29289", Oct, "M l x1 L x1 t L x2 t L r x1 L r y2 L x2 b L x1 b L l y2 Z");
        /// <summary>
        /// Starts at 0 degrees and is not shifted, so the decagon is centred in the bounds.
        /// </summary>
        internal PdfPath GetDecagonPath() => Star(10, 0, 100000, 105146, false, 0, false);
        /// <summary>
        /// Drawn in a 21600 by 21600 path space, then scaled to the bounds.
        /// </summary>
        internal PdfPath GetDodecagonPath() => Pdf("", "", "P 21600 21600 M 0 7906 L 2894 2894 L 7906 0 L 13694 0 L 18706 2894 L 21600 7906 L 21600 13694 L 18706 18706 L 13694 21600 L 7906 21600 L 2894 18706 L 0 13694 Z");
        /// <summary>
        /// An arc from the start angle, then a line to the centre and closed.
        /// </summary>
        internal PdfPath GetPiePath() => Pdf("adj1 0 adj2 16200000", PieGd, "M x1 y1 A wd2 hd2 stAng swAng L hc vc Z");
        /// <summary>
        /// The arc's ends are joined directly by Z.
        /// </summary>
        internal PdfPath GetChordPath() => Pdf("adj1 2700000 adj2 16200000", PieGd, "M x1 y1 A wd2 hd2 stAng swAng Z");
        /// <summary>
        /// Returns two paths: the open arc alone, and the same arc closed through the centre.
        /// </summary>
        internal PdfPath[] GetArcPath() => Pdfs("adj1 16200000 adj2 0", PieGd, "M x1 y1 A wd2 hd2 stAng swAng | M x1 y1 A wd2 hd2 stAng swAng L hc vc Z");
        /// <summary>
        /// Three quarters are elliptical arcs, and the top-right corner is two quadratic curves out
        /// to x1,y1, which moves outward as adj grows.
        /// </summary>
        internal PdfPath GetTearDropPath() => Pdf("adj 100000", "a pin 0 adj 200000;r2 sqrt 2;tw */ r2 wd2 1;th */ r2 hd2 1;sw */ tw a 100000;sh */ th a 100000;dx1 cos sw 2700000;dy1 sin sh 2700000;x1 +- hc dx1 0;y1 +- vc 0 dy1;x2 +/ hc x1 2;y2 +/ vc y1 2", "M l vc A wd2 hd2 cd2 cd4 Q x2 t x1 y1 Q r y2 r vc A wd2 hd2 0 cd4 A wd2 hd2 cd4 cd4 Z");
        /// <summary>
        /// The inner rectangle runs the other way round from Rect, so it cuts a hole under either
        /// fill rule.
        /// </summary>
        internal PdfPath GetFramePath() => Pdf("adj1 12500", "a1 pin 0 adj1 50000;x1 */ ss a1 100000;x4 +- r 0 x1;y4 +- b 0 x1", Rect + "M x1 x1 L x1 y4 L x4 y4 L x4 x1 Z");
        /// <summary>
        /// g1 and g2 keep the top bar's thickness within the height left beside the side bar's
        /// slope, and dx2 and dy2 make the inner ends slanted.
        /// </summary>
        internal PdfPath GetHalfFramePath() => Pdf("adj1 33333 adj2 33333", "maxAdj2 */ 100000 w ss;a2 pin 0 adj2 maxAdj2;x1 */ ss a2 100000;g1 */ h x1 w;g2 +- h 0 g1;maxAdj1 */ 100000 g2 ss;a1 pin 0 adj1 maxAdj1;y1 */ ss a1 100000;dx2 */ y1 w h;x2 +- r 0 dx2;dy2 */ x1 h w;y2 +- b 0 dy2", "M l t L r t L x2 y1 L x1 y1 L x1 y2 L l b Z");
        internal PdfPath GetL_ShapePath() => Pdf("adj1 50000 adj2 50000", "maxAdj1 */ 100000 h ss;maxAdj2 */ 100000 w ss;a1 pin 0 adj1 maxAdj1;a2 pin 0 adj2 maxAdj2;x1 */ ss a2 100000;dy1 */ ss a1 100000;y1 +- b 0 dy1", "M l t L x1 t L x1 y1 L r y1 L r b L l b Z");
        /// <summary>
        /// The stripe runs from (l, y2) to (x2, t), which both scale with adj.
        /// </summary>
        internal PdfPath GetDiagonalStripePath() => Pdf("adj 50000", "a pin 0 adj 100000;x2 */ w a 100000;y2 */ h a 100000", "M l y2 L x2 t L r t L l b Z");
        /// <summary>
        /// The same inset x1 from Oct cuts every corner, so the arms are equally thick.
        /// </summary>
        internal PdfPath GetCrossPath() => Pdf("adj 25000", Oct, "M l x1 L x1 x1 L x1 t L x2 t L x2 x1 L r x1 L r y2 L x2 y2 L x2 b L x1 b L x1 y2 L l y2 Z");
        /// <summary>
        /// Negative sweeps make each corner arc curve inward.
        /// </summary>
        internal PdfPath GetPlaquePath() => Pdf("adj 16667", Oct, "M l x1 A x1 x1 cd4 -5400000 L x2 t A x1 x1 cd2 -5400000 L r y2 A x1 x1 3cd4 -5400000 L x1 b A x1 x1 0 -5400000 Z");
        /// <summary>
        /// The filled body is followed by a stroke-only front arc of the top rim, drawn after S.
        /// </summary>
        internal PdfPath GetCanPath() => Pdf("adj 25000", "maxAdj */ 50000 h ss;a pin 0 adj maxAdj;y1 */ ss a 200000;y3 +- b 0 y1", "M l y1 A wd2 y1 cd2 cd2 L r y3 A wd2 y1 0 cd2 Z S M l y1 A wd2 y1 cd2 -10800000");
        /// <summary>
        /// After S, the stroke-only lines mark the front face's top-right corner and edges.
        /// </summary>
        internal PdfPath GetCubePath() => Pdf("adj 25000", "a pin 0 adj 100000;y1 */ ss a 100000;y4 +- b 0 y1;x4 +- r 0 y1", "M l y1 L y1 t L r t L r y4 L x4 b L l b Z S M l y1 L x4 y1 L r t M x4 y1 L x4 b");
        /// <summary>
        /// Fills the whole Rect, then draws the inner square and the four corner diagonals as
        /// stroke-only lines.
        /// </summary>
        internal PdfPath GetBevelPath() => Pdf("adj 12500", Oct, Rect + "S M x1 x1 L x2 x1 L x2 y2 L x1 y2 Z M l t L x1 x1 M l b L x1 y2 M r t L x2 x1 M r b L x2 y2");
        /// <summary>
        /// The inner ellipse sweeps -21600000, opposite to Ellipse, so it is a hole.
        /// </summary>
        internal PdfPath GetDonutPath() => Pdf("adj 25000", "a pin 0 adj 50000;dr */ ss a 100000;iwd2 +- wd2 0 dr;ihd2 +- hd2 0 dr", Ellipse + "M dr vc A iwd2 ihd2 cd2 -21600000 Z");
        /// <summary>
        /// Two inner figures, each an arc closed by its chord, make the openings on either side of
        /// the bar.
        /// </summary>
        internal PdfPath GetNoSymbolPath() => Pdf("adj 18750", "a pin 0 adj 50000;dr */ ss a 100000;iwd2 +- wd2 0 dr;ihd2 +- hd2 0 dr;ang at2 w h;ct cos ihd2 ang;st sin iwd2 ang;m mod ct st 0;n */ iwd2 ihd2 m;drd2 */ dr 1 2;dang at2 n drd2;dang2 */ dang 2 1;swAng +- -10800000 dang2 0;stAng1 +- ang 0 dang;stAng2 +- stAng1 0 cd2;ct1 cos ihd2 stAng1;st1 sin iwd2 stAng1;m1 mod ct1 st1 0;n1 */ iwd2 ihd2 m1;dx1 cos n1 stAng1;dy1 sin n1 stAng1;x1 +- hc dx1 0;y1 +- vc dy1 0;x2 +- hc 0 dx1;y2 +- vc 0 dy1", Ellipse + "M x1 y1 A iwd2 ihd2 stAng1 swAng Z M x2 y2 A iwd2 ihd2 stAng2 swAng Z");
        /// <summary>
        /// The outer arc runs forward from stAng and the inner arc runs back with iswAng, so
        /// together they enclose the band.
        /// </summary>
        internal PdfPath GetBlockArcPath() => Pdf("adj1 10800000 adj2 0 adj3 25000", "stAng pin 0 adj1 21599999;istAng pin 0 adj2 21599999;a3 pin 0 adj3 50000;sw11 +- istAng 0 stAng;sw12 +- sw11 21600000 0;swAng ?: sw11 sw11 sw12;iswAng +- 0 0 swAng;wt1 sin wd2 stAng;ht1 cos hd2 stAng;dx1 cat2 wd2 ht1 wt1;dy1 sat2 hd2 ht1 wt1;x1 +- hc dx1 0;y1 +- vc dy1 0;dr */ ss a3 100000;iwd2 +- wd2 0 dr;ihd2 +- hd2 0 dr;wt2 sin iwd2 istAng;ht2 cos ihd2 istAng;dx2 cat2 iwd2 ht2 wt2;dy2 sat2 ihd2 ht2 wt2;x2 +- hc dx2 0;y2 +- vc dy2 0", "M x1 y1 A wd2 hd2 stAng swAng L x2 y2 A iwd2 ihd2 istAng iswAng Z");
        /// <summary>
        /// The corner outline is filled, and the fold is drawn after S as a stroke-only polyline.
        /// </summary>
        internal PdfPath GetFoldedCornerPath() => Pdf("adj 16667", "a pin 0 adj 50000;dy2 */ ss a 100000;dy1 */ dy2 1 5;x1 +- r 0 dy2;x2 +- x1 dy1 0;y2 +- b 0 dy2;y1 +- y2 dy1 0", "M l t L r t L r y2 L x1 b L l b Z S M x1 b L x2 y1 L r y2");
        /// <summary>
        /// Returns three paths: the face ellipse, the stroke-only mouth curve (whose bend flips
        /// with the sign of adj), and the two eyes as small full-circle figures.
        /// </summary>
        internal PdfPath[] GetSmileyFacePath() => Pdfs("adj 4653", "a pin -4653 adj 4653;x1 */ w 4969 21699;x2 */ w 6215 21600;x3 */ w 13135 21600;x4 */ w 16640 21600;y1 */ h 7570 21600;y3 */ h 16515 21600;dy2 */ h a 100000;y2 +- y3 0 dy2;y4 +- y3 dy2 0;dy3 */ h a 50000;y5 +- y4 dy3 0;wR */ w 1125 21600;hR */ h 1125 21600", Ellipse + "| S M x1 y2 Q hc y5 x4 y2 | M x2 y1 A wR hR cd2 21600000 Z M x3 y1 A wR hR cd2 21600000 Z");
        /// <summary>
        /// Two cubic curves from (hc, hd4) down to the bottom point and back, which dx1 and dx2
        /// spread past the side edges.
        /// </summary>
        internal PdfPath GetHeartPath() => Pdf("", "dx1 */ w 49 48;dx2 */ w 10 48;x1 +- hc 0 dx1;x2 +- hc 0 dx2;x3 +- hc dx2 0;x4 +- hc dx1 0;y1 +- t 0 hd3", "M hc hd4 C x3 y1 x4 hd4 hc b C x1 hd4 x2 y1 hc hd4 Z");
        internal PdfPath GetLightningBoltPath() => Pdf("", "", "P 21600 21600 M 8472 0 L 12860 6080 L 11050 6797 L 16577 12007 L 14767 12877 L 21600 21600 L 10012 14915 L 12222 13987 L 5022 9705 L 7602 8382 L 0 3890 Z");
        /// <summary>
        /// In a 100000-unit path space, eight triangular rays use guides g10..g18, which depend on
        /// adj. The disc is a full circle of radius g0 starting at (a, 50000).
        /// </summary>
        internal PdfPath GetSunPath() => Pdf("adj 25000", "a pin 12500 adj 46875;g0 +- 50000 0 a;g1 */ g0 30274 32768;g2 */ g0 12540 32768;g5 +- 50000 0 g1;g6 +- 50000 0 g2;g10 */ g5 3 4;g11 */ g6 3 4;g12 +- g10 3662 0;g13 +- g11 3662 0;g14 +- g11 12500 0;g15 +- 100000 0 g10;g16 +- 100000 0 g12;g17 +- 100000 0 g13;g18 +- 100000 0 g14", "P 100000 100000 M 100000 50000 L g15 g18 L g15 g14 Z M 85352 14644 L g16 g13 L g17 g12 Z M 50000 0 L g18 g10 L g14 g10 Z M 14644 14644 L g13 g12 L g12 g13 Z M 0 50000 L g10 g14 L g10 g18 Z M 14644 85352 L g12 g17 L g13 g16 Z M 50000 100000 L g14 g15 L g18 g15 Z M 85352 85352 L g17 g16 L g16 g17 Z M a 50000 A g0 g0 cd2 21600000 Z");
        /// <summary>
        /// The outer arc spans half of a full-width ellipse from the bottom right. The inner arc,
        /// with start and sweep from at2, cuts back toward the start.
        /// </summary>
        internal PdfPath GetMoonPath() => Pdf("adj 50000", "a pin 0 adj 87500;g0 */ ss a 100000;g0w */ g0 w ss;g1 +- ss 0 g0;g2 */ g0 g0 g1;g3 */ ss ss g1;g4 */ g3 2 1;g5 +- g4 0 g2;g6 +- g5 0 g0;g6w */ g6 w ss;g7 */ g5 1 2;g8 +- g7 0 g0;dy1 */ g8 hd2 ss;g17w +- g6w 0 g0w;g18w */ g17w 1 2;dx2p +- g0w g18w w;dx2 */ dx2p -1 1;dy2 */ hd2 -1 1;stAng1 at2 dx2 dy2;enAngp1 at2 dx2 hd2;enAng1 +- enAngp1 0 21600000;swAng1 +- enAng1 0 stAng1", "M r b A w hd2 cd4 cd2 A g18w dy1 stAng1 swAng1 Z");
        /// <summary>
        /// One path: the filled cloud outline followed by the stroke-only inner arcs.
        /// </summary>
        internal PdfPath GetCloudPath() => Pdf("", "", Cloud + CloudLines);
        #endregion

        #region Brackets and braces
        /// <summary>
        /// Two open figures made of arcs and lines. The second M starts the right half without
        /// joining it to the left.
        /// </summary>
        internal PdfPath GetDoubleBracketPath() => Pdf("adj 16667", Oct, "M x1 b A x1 x1 cd4 cd4 L l x1 A x1 x1 cd2 cd4 M x2 t A x1 x1 3cd4 cd4 L r y2 A x1 x1 0 cd4");
        internal PdfPath GetDoubleBracePath() => Pdf("adj 8333", "a pin 0 adj 25000;x1 */ ss a 100000;x2 */ ss a 50000;x3 +- r 0 x2;x4 +- r 0 x1;y2 +- vc 0 x1;y3 +- vc x1 0;y4 +- b 0 x1", "M x2 b A x1 x1 cd4 cd4 L x1 y3 A x1 x1 0 -5400000 A x1 x1 cd4 -5400000 L x1 x1 A x1 x1 cd2 cd4 M x3 t A x1 x1 3cd4 cd4 L x4 y2 A x1 x1 cd2 -5400000 A x1 x1 3cd4 -5400000 L x4 y4 A x1 x1 0 cd4");
        /// <summary>
        /// An open path with radii w and y1. BracketGd keeps both end arcs within half the height.
        /// </summary>
        internal PdfPath GetLeftBracketPath() => Pdf("adj 8333", BracketGd, "M r b A w y1 cd4 cd4 L l y1 A w y1 cd2 cd4");
        internal PdfPath GetRightBracketPath() => Pdf("adj 8333", BracketGd, "M l t A w y1 3cd4 cd4 L r y2 A w y1 0 cd4");
        /// <summary>
        /// y4 puts the tip of the brace at y3, which follows adj2, and the two middle arcs sweep
        /// -5400000 to form the point.
        /// </summary>
        internal PdfPath GetLeftBracePath() => Pdf("adj1 8333 adj2 50000", BraceGd + "y4 +- y3 y1 0", "M r b A wd2 y1 cd4 cd4 L hc y4 A wd2 y1 0 -5400000 A wd2 y1 cd4 -5400000 L hc y1 A wd2 y1 cd2 cd4");
        internal PdfPath GetRightBracePath() => Pdf("adj1 8333 adj2 50000", BraceGd + "y2 +- y3 0 y1;y4 +- b 0 y1", "M l t A wd2 y1 3cd4 cd4 L hc y2 A wd2 y1 cd2 -5400000 A wd2 y1 3cd4 -5400000 L hc y4 A wd2 y1 0 cd4");
        #endregion

        #region Block arrows
        internal PdfPath GetRightArrowPath() => Pdf("adj1 50000 adj2 50000", ArrowGd, "M l y1 L x1 y1 L x1 t L r vc L x1 b L x1 y2 L l y2 Z");
        /// <summary>
        /// The right arrow's path mirrored across the bounds width.
        /// </summary>
        internal PdfPath GetLeftArrowPath() => Pdf("adj1 50000 adj2 50000", ArrowGd, "M l y1 L x1 y1 L x1 t L r vc L x1 b L x1 y2 L l y2 Z", MirrorX);
        /// <summary>
        /// The right arrow drawn in a transposed frame, so its tip lands at the bottom.
        /// </summary>
        internal PdfPath GetDownArrowPath() => Pdf("adj1 50000 adj2 50000", ArrowGd, "M l y1 L x1 y1 L x1 t L r vc L x1 b L x1 y2 L l y2 Z", Transpose);
        /// <summary>
        /// Transposing and then mirroring vertically moves the tip to the top.
        /// </summary>
        internal PdfPath GetUpArrowPath() => Pdf("adj1 50000 adj2 50000", ArrowGd, "M l y1 L x1 y1 L x1 t L r vc L x1 b L x1 y2 L l y2 Z", Transpose | MirrorY);
        internal PdfPath GetLeftRightArrowPath() => Pdf("adj1 50000 adj2 50000", "maxAdj2 */ 50000 w ss;a1 pin 0 adj1 100000;a2 pin 0 adj2 maxAdj2;x2 */ ss a2 100000;x3 +- r 0 x2;dy */ h a1 200000;y1 +- vc 0 dy;y2 +- vc dy 0", "M l vc L x2 t L x2 y1 L x3 y1 L x3 t L r vc L x3 b L x3 y2 L x2 y2 L x2 b Z");
        /// <summary>
        /// Shares the left-right arrow's guides and path, drawn transposed so the heads point up
        /// and down.
        /// </summary>
        internal PdfPath GetUpDownArrowPath() => Pdf("adj1 50000 adj2 50000", "maxAdj2 */ 50000 w ss;a1 pin 0 adj1 100000;a2 pin 0 adj2 maxAdj2;x2 */ ss a2 100000;x3 +- r 0 x2;dy */ h a1 200000;y1 +- vc 0 dy;y2 +- vc dy 0", "M l vc L x2 t L x2 y1 L x3 y1 L x3 t L r vc L x3 b L x3 y2 L x2 y2 L x2 b Z", Transpose);
        /// <summary>
        /// QuadGd gives the x positions, and the appended guides mirror them onto the y axis so all
        /// four heads match.
        /// </summary>
        internal PdfPath GetQuadArrowPath() => Pdf("adj1 22500 adj2 22500 adj3 22500", QuadGd + "y2 +- vc 0 dx2;y5 +- vc dx2 0;y3 +- vc 0 dx3;y4 +- vc dx3 0;y6 +- b 0 x1", "M l vc L x1 y2 L x1 y3 L x3 y3 L x3 x1 L x2 x1 L hc t L x5 x1 L x4 x1 L x4 y3 L x6 y3 L x6 y2 L r vc L x6 y5 L x6 y4 L x4 y4 L x4 y6 L x5 y6 L hc b L x2 y6 L x3 y6 L x3 y4 L x1 y4 L x1 y5 Z");
        /// <summary>
        /// Built on QuadGd, with the horizontal arms and the side heads moved down to y4 near the
        /// bottom.
        /// </summary>
        internal PdfPath GetLeftRightUpArrowPath() => Pdf("adj1 25000 adj2 25000 adj3 25000", QuadGd + "dy2 */ ss a2 50000;y2 +- b 0 dy2;y4 +- b 0 dx2;y3 +- y4 0 dx3;y5 +- y4 dx3 0", "M l y4 L x1 y2 L x1 y3 L x3 y3 L x3 x1 L x2 x1 L hc t L x5 x1 L x4 x1 L x4 y3 L x6 y3 L x6 y2 L r y4 L x6 b L x6 y5 L x1 y5 L x1 b Z");
        /// <summary>
        /// bd is the outer bend radius, capped by maxAdj4 so the bend fits beside the head. bd2 is
        /// the inner radius and is never negative.
        /// </summary>
        internal PdfPath GetBentArrowPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 43750", "a2 pin 0 adj2 50000;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;a3 pin 0 adj3 50000;th */ ss a1 100000;aw2 */ ss a2 100000;th2 */ th 1 2;dh2 +- aw2 0 th2;ah */ ss a3 100000;bw +- r 0 ah;bh +- b 0 dh2;bs min bw bh;maxAdj4 */ 100000 bs ss;a4 pin 0 adj4 maxAdj4;bd */ ss a4 100000;bd3 +- bd 0 th;bd2 max bd3 0;x3 +- th bd2 0;x4 +- r 0 ah;y3 +- dh2 th 0;y4 +- y3 dh2 0;y5 +- dh2 bd 0", "M l b L l y5 A bd bd cd2 cd4 L x4 dh2 L x4 t L r aw2 L x4 y4 L x4 y3 L x3 y3 A bd2 bd2 3cd4 -5400000 L th b Z");
        /// <summary>
        /// a5 sets how far down the returning head reaches. Its minimum, minAdj5, keeps the head
        /// below the shaft's top bend.
        /// </summary>
        internal PdfPath GetUTrunArrowPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 43750 adj5 75000", "a2 pin 0 adj2 25000;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;q2 */ a1 ss h;q3 +- 100000 0 q2;maxAdj3 */ q3 h ss;a3 pin 0 adj3 maxAdj3;q1 +- a3 a1 0;minAdj5 */ q1 ss h;a5 pin minAdj5 adj5 100000;th */ ss a1 100000;aw2 */ ss a2 100000;th2 */ th 1 2;dh2 +- aw2 0 th2;y5 */ h a5 100000;ah */ ss a3 100000;y4 +- y5 0 ah;x9 +- r 0 dh2;bw */ x9 1 2;bs min bw y4;maxAdj4 */ bs 100000 ss;a4 pin 0 adj4 maxAdj4;bd */ ss a4 100000;bd3 +- bd 0 th;bd2 max bd3 0;x3 +- th bd2 0;x8 +- r 0 aw2;x6 +- x8 0 aw2;x7 +- x6 dh2 0;x4 +- x9 0 bd", "M l b L l bd A bd bd cd2 cd4 L x4 t A bd bd 3cd4 cd4 L x9 y4 L r y4 L x8 y5 L x6 y4 L x7 y4 L x7 x3 A bd2 bd2 0 -5400000 L x3 th A bd2 bd2 3cd4 -5400000 L th b Z");
        internal PdfPath GetLeftUpArrowPath() => Pdf("adj1 25000 adj2 25000 adj3 25000", "a2 pin 0 adj2 50000;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;maxAdj3 +- 100000 0 maxAdj1;a3 pin 0 adj3 maxAdj3;x1 */ ss a3 100000;dx2 */ ss a2 50000;x2 +- r 0 dx2;y2 +- b 0 dx2;dx4 */ ss a2 100000;x4 +- r 0 dx4;y4 +- b 0 dx4;dx3 */ ss a1 200000;x3 +- x4 0 dx3;x5 +- x4 dx3 0;y3 +- y4 0 dx3;y5 +- y4 dx3 0", "M l y4 L x1 y2 L x1 y3 L x3 y3 L x3 x1 L x2 x1 L x4 t L r x1 L x5 x1 L x5 y5 L x1 y5 L x1 b Z");
        internal PdfPath GetBentUpArrowPath() => Pdf("adj1 25000 adj2 25000 adj3 25000", "a1 pin 0 adj1 50000;a2 pin 0 adj2 50000;a3 pin 0 adj3 50000;y1 */ ss a3 100000;dx1 */ ss a2 50000;x1 +- r 0 dx1;dx3 */ ss a2 100000;x3 +- r 0 dx3;dx2 */ ss a1 200000;x2 +- x3 0 dx2;x4 +- x3 dx2 0;dy2 */ ss a1 100000;y2 +- b 0 dy2", "M l y2 L x2 y2 L x2 y1 L x1 y1 L x3 t L r y1 L x4 y1 L x4 b L l b Z");
        internal PdfPath GetCurvedRightArrowPath() => CurvedArrow(0);
        internal PdfPath GetCurvedLeftArrowPath() => CurvedArrow(MirrorX);
        internal PdfPath GetCurvedDownArrowPath() => CurvedArrow(Transpose);
        internal PdfPath GetCurvedUpArrowPath() => CurvedArrow(Transpose | MirrorY);
        /// <summary>
        /// Two figures: the filled arrow with its head, then the band's other arc and its closing
        /// edge. The same flags pattern as the straight arrows turns it.
        /// </summary>
        private PdfPath CurvedArrow(int flags) => Pdf("adj1 25000 adj2 50000 adj3 25000", CurvedGd, "M l hR A w hR cd2 mswAng L x1 y4 L r y6 L x1 y8 L x1 y7 A w hR stAng swAng Z M r th A w hR 3cd4 swAng2 A w hR stAng3 swAng3 Z", flags);
        /// <summary>
        /// Two thin bars at ssd32 and ssd16..ssd8 come before the arrow. Its body starts at x4 =
        /// ss*5/32.
        /// </summary>
        internal PdfPath GetStripedRightArrowPath() => Pdf("adj1 50000 adj2 50000", "maxAdj2 */ 84375 w ss;a1 pin 0 adj1 100000;a2 pin 0 adj2 maxAdj2;x4 */ ss 5 32;dx5 */ ss a2 100000;x5 +- r 0 dx5;dy1 */ h a1 200000;y1 +- vc 0 dy1;y2 +- vc dy1 0", "M l y1 L ssd32 y1 L ssd32 y2 L l y2 Z M ssd16 y1 L ssd8 y1 L ssd8 y2 L ssd16 y2 Z M x4 y1 L x5 y1 L x5 t L r vc L x5 b L x5 y2 L x4 y2 Z");
        /// <summary>
        /// x0 = dy1*dx1/hd2 sets the notch depth, and the leading semicolon separates it from
        /// ArrowGd's last guide.
        /// </summary>
        internal PdfPath GetNotchedRightArrowPath() => Pdf("adj1 50000 adj2 50000", ArrowGd + ";x0 */ dy1 dx1 hd2", "M l y1 L x1 y1 L x1 t L r vc L x1 b L x1 y2 L l y2 L x0 vc Z");
        /// <summary>
        /// dx1 is the point's length, capped at w by maxAdj.
        /// </summary>
        internal PdfPath GetPentagonPath() => Pdf("adj 50000", "maxAdj */ 100000 w ss;a pin 0 adj maxAdj;dx1 */ ss a 100000;x1 +- r 0 dx1", "M l t L x1 t L r vc L x1 b L l b Z");
        /// <summary>
        /// x1 sets the depth of the notch at the back, and x2 where the point begins.
        /// </summary>
        internal PdfPath GetChevronPath() => Pdf("adj 50000", "maxAdj */ 100000 w ss;a pin 0 adj maxAdj;x1 */ ss a 100000;x2 +- r 0 x1", "M l t L x2 t L r vc L x2 b L l b L x1 vc Z");
        /// <summary>
        /// CallArrowGd puts the box up to x2 and the arrow head past x3. The mirrored and
        /// transposed versions below reuse the same path.
        /// </summary>
        internal PdfPath GetRightArrowCalloutPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 64977", CallArrowGd, "M l t L x2 t L x2 y2 L x3 y2 L x3 y1 L r vc L x3 y4 L x3 y3 L x2 y3 L x2 b L l b Z");
        internal PdfPath GetLeftArrowCalloutPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 64977", CallArrowGd, "M l t L x2 t L x2 y2 L x3 y2 L x3 y1 L r vc L x3 y4 L x3 y3 L x2 y3 L x2 b L l b Z", MirrorX);
        internal PdfPath GetDownArrowCalloutPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 64977", CallArrowGd, "M l t L x2 t L x2 y2 L x3 y2 L x3 y1 L r vc L x3 y4 L x3 y3 L x2 y3 L x2 b L l b Z", Transpose);
        internal PdfPath GetUpArrowCalloutPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 64977", CallArrowGd, "M l t L x2 t L x2 y2 L x3 y2 L x3 y1 L r vc L x3 y4 L x3 y3 L x2 y3 L x2 b L l b Z", Transpose | MirrorY);
        /// <summary>
        /// x2 and x3 bound the centre box, and each side's arrow reaches out from it to its edge.
        /// </summary>
        internal PdfPath GetLeftRightArrowCalloutPath() => Pdf("adj1 25000 adj2 25000 adj3 25000 adj4 48123", "maxAdj2 */ 50000 h ss;a2 pin 0 adj2 maxAdj2;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;maxAdj3 */ 50000 w ss;a3 pin 0 adj3 maxAdj3;q2 */ a3 ss wd2;maxAdj4 +- 100000 0 q2;a4 pin 0 adj4 maxAdj4;dy1 */ ss a2 100000;dy2 */ ss a1 200000;y1 +- vc 0 dy1;y2 +- vc 0 dy2;y3 +- vc dy2 0;y4 +- vc dy1 0;x1 */ ss a3 100000;x4 +- r 0 x1;dx2 */ w a4 200000;x2 +- hc 0 dx2;x3 +- hc dx2 0", "M l vc L x1 y1 L x1 y2 L x2 y2 L x2 t L x3 t L x3 y2 L x4 y2 L x4 y1 L r vc L x4 y4 L x4 y3 L x3 y3 L x3 b L x2 b L x2 y3 L x1 y3 L x1 y4 Z");
        /// <summary>
        /// a4 is pinned between a1 and maxAdj4, so the centre box stays wider than the shafts and
        /// leaves room for the heads.
        /// </summary>
        internal PdfPath GetQuadArrowCalloutPath() => Pdf("adj1 18515 adj2 18515 adj3 18515 adj4 48123", "a2 pin 0 adj2 50000;maxAdj1 */ a2 2 1;a1 pin 0 adj1 maxAdj1;maxAdj3 +- 50000 0 a2;a3 pin 0 adj3 maxAdj3;q2 */ a3 2 1;maxAdj4 +- 100000 0 q2;a4 pin a1 adj4 maxAdj4;dx2 */ ss a2 100000;dx3 */ ss a1 200000;ah */ ss a3 100000;dx1 */ w a4 200000;dy1 */ h a4 200000;x8 +- r 0 ah;x2 +- hc 0 dx1;x7 +- hc dx1 0;x3 +- hc 0 dx2;x6 +- hc dx2 0;x4 +- hc 0 dx3;x5 +- hc dx3 0;y8 +- b 0 ah;y2 +- vc 0 dy1;y7 +- vc dy1 0;y3 +- vc 0 dx2;y6 +- vc dx2 0;y4 +- vc 0 dx3;y5 +- vc dx3 0", "M l vc L ah y3 L ah y4 L x2 y4 L x2 y2 L x4 y2 L x4 ah L x3 ah L hc t L x6 ah L x5 ah L x5 y2 L x7 y2 L x7 y4 L x8 y4 L x8 y3 L r vc L x8 y6 L x8 y5 L x7 y5 L x7 y7 L x5 y7 L x5 y8 L x6 y8 L hc b L x3 y8 L x4 y8 L x4 y7 L x2 y7 L x2 y5 L ah y5 L ah y6 Z");
        /// <summary>
        /// Nearly all guides place the head on the band. Where an edge of the head meets the inner
        /// or outer ellipse, solving it gives xC,yC and xF,yF, and p5 falls back to the head's own
        /// points when they are too close.
        /// </summary>
        internal PdfPath GetCircularArrowPath() => Pdf("adj1 12500 adj2 1142319 adj3 20457681 adj4 10800000 adj5 12500", "a5 pin 0 adj5 25000;maxAdj1 */ a5 2 1;a1 pin 0 adj1 maxAdj1;enAng pin 1 adj3 21599999;stAng pin 0 adj4 21599999;th */ ss a1 100000;thh */ ss a5 100000;th2 */ th 1 2;rw1 +- wd2 th2 thh;rh1 +- hd2 th2 thh;rw2 +- rw1 0 th;rh2 +- rh1 0 th;rw3 +- rw2 th2 0;rh3 +- rh2 th2 0;wtH sin rw3 enAng;htH cos rh3 enAng;dxH cat2 rw3 htH wtH;dyH sat2 rh3 htH wtH;xH +- hc dxH 0;yH +- vc dyH 0;rI min rw2 rh2;u1 */ dxH dxH 1;u2 */ dyH dyH 1;u3 */ rI rI 1;u4 +- u1 0 u3;u5 +- u2 0 u3;u6 */ u4 u5 u1;u7 */ u6 1 u2;u8 +- 1 0 u7;u9 sqrt u8;u10 */ u4 1 dxH;u11 */ u10 1 dyH;u12 +/ 1 u9 u11;u13 at2 1 u12;u14 +- u13 21600000 0;u15 ?: u13 u13 u14;u16 +- u15 0 enAng;u17 +- u16 21600000 0;u18 ?: u16 u16 u17;u19 +- u18 0 cd2;u20 +- u18 0 21600000;u21 ?: u19 u20 u18;maxAng abs u21;aAng pin 0 adj2 maxAng;ptAng +- enAng aAng 0;wtA sin rw3 ptAng;htA cos rh3 ptAng;dxA cat2 rw3 htA wtA;dyA sat2 rh3 htA wtA;xA +- hc dxA 0;yA +- vc dyA 0;wtE sin rw1 stAng;htE cos rh1 stAng;dxE cat2 rw1 htE wtE;dyE sat2 rh1 htE wtE;xE +- hc dxE 0;yE +- vc dyE 0;dxG cos thh ptAng;dyG sin thh ptAng;xG +- xH dxG 0;yG +- yH dyG 0;xB +- xH 0 dxG;yB +- yH 0 dyG;sx1 +- xB 0 hc;sy1 +- yB 0 vc;sx2 +- xG 0 hc;sy2 +- yG 0 vc;rO min rw1 rh1;x1O */ sx1 rO rw1;y1O */ sy1 rO rh1;x2O */ sx2 rO rw1;y2O */ sy2 rO rh1;dxO +- x2O 0 x1O;dyO +- y2O 0 y1O;dO mod dxO dyO 0;q1 */ x1O y2O 1;q2 */ x2O y1O 1;DO +- q1 0 q2;q3 */ rO rO 1;q4 */ dO dO 1;q5 */ q3 q4 1;q6 */ DO DO 1;q7 +- q5 0 q6;q8 max q7 0;sdelO sqrt q8;ndyO */ dyO -1 1;sdyO ?: ndyO -1 1;q9 */ sdyO dxO 1;q10 */ q9 sdelO 1;q11 */ DO dyO 1;dxF1 +/ q11 q10 q4;q12 +- q11 0 q10;dxF2 */ q12 1 q4;adyO abs dyO;q13 */ adyO sdelO 1;q14 */ DO dxO -1;dyF1 +/ q14 q13 q4;q15 +- q14 0 q13;dyF2 */ q15 1 q4;q16 +- x2O 0 dxF1;q17 +- x2O 0 dxF2;q18 +- y2O 0 dyF1;q19 +- y2O 0 dyF2;q20 mod q16 q18 0;q21 mod q17 q19 0;q22 +- q21 0 q20;dxF ?: q22 dxF1 dxF2;dyF ?: q22 dyF1 dyF2;sdxF */ dxF rw1 rO;sdyF */ dyF rh1 rO;xF +- hc sdxF 0;yF +- vc sdyF 0;x1I */ sx1 rI rw2;y1I */ sy1 rI rh2;x2I */ sx2 rI rw2;y2I */ sy2 rI rh2;dxI +- x2I 0 x1I;dyI +- y2I 0 y1I;dI mod dxI dyI 0;v1 */ x1I y2I 1;v2 */ x2I y1I 1;DI +- v1 0 v2;v3 */ rI rI 1;v4 */ dI dI 1;v5 */ v3 v4 1;v6 */ DI DI 1;v7 +- v5 0 v6;v8 max v7 0;sdelI sqrt v8;v9 */ sdyO dxI 1;v10 */ v9 sdelI 1;v11 */ DI dyI 1;dxC1 +/ v11 v10 v4;v12 +- v11 0 v10;dxC2 */ v12 1 v4;adyI abs dyI;v13 */ adyI sdelI 1;v14 */ DI dxI -1;dyC1 +/ v14 v13 v4;v15 +- v14 0 v13;dyC2 */ v15 1 v4;v16 +- x1I 0 dxC1;v17 +- x1I 0 dxC2;v18 +- y1I 0 dyC1;v19 +- y1I 0 dyC2;v20 mod v16 v18 0;v21 mod v17 v19 0;v22 +- v21 0 v20;dxC ?: v22 dxC1 dxC2;dyC ?: v22 dyC1 dyC2;sdxC */ dxC rw2 rI;sdyC */ dyC rh2 rI;xC +- hc sdxC 0;yC +- vc sdyC 0;ist0 at2 sdxC sdyC;ist1 +- ist0 21600000 0;istAng ?: ist0 ist0 ist1;isw1 +- stAng 0 istAng;isw2 +- isw1 0 21600000;iswAng ?: isw1 isw2 isw1;p1 +- xF 0 xC;p2 +- yF 0 yC;p3 mod p1 p2 0;p4 */ p3 1 2;p5 +- p4 0 thh;xGp ?: p5 xF xG;yGp ?: p5 yF yG;xBp ?: p5 xC xB;yBp ?: p5 yC yB;en0 at2 sdxF sdyF;en1 +- en0 21600000 0;en2 ?: en0 en0 en1;sw0 +- en2 0 stAng;sw1 +- sw0 21600000 0;swAng ?: sw0 sw0 sw1", "M xE yE A rw1 rh1 stAng swAng L xGp yGp L xA yA L xBp yBp L xC yC A rw2 rh2 istAng iswAng Z");
        #endregion

        #region Equation shapes
        /// <summary>
        /// The arms are 73490/100000 of the width or height long, and their thickness is dx2 on
        /// both axes.
        /// </summary>
        internal PdfPath GetMathPlusPath() => Pdf("adj1 23520", "a1 pin 0 adj1 73490;dx1 */ w 73490 200000;dy1 */ h 73490 200000;dx2 */ ss a1 200000;x1 +- hc 0 dx1;x2 +- hc 0 dx2;x3 +- hc dx2 0;x4 +- hc dx1 0;y1 +- vc 0 dy1;y2 +- vc 0 dx2;y3 +- vc dx2 0;y4 +- vc dy1 0", "M x1 y2 L x2 y2 L x2 y1 L x3 y1 L x3 y2 L x4 y2 L x4 y3 L x3 y3 L x3 y4 L x2 y4 L x2 y3 L x1 y3 Z");
        /// <summary>
        /// The bar's thickness follows adj1, and its length is fixed at 73490/100000 of the width.
        /// </summary>
        internal PdfPath GetMathMinusPath() => Pdf("adj1 23520", "a1 pin 0 adj1 100000;dy1 */ h a1 200000;dx1 */ w 73490 200000;y1 +- vc 0 dy1;y2 +- vc dy1 0;x1 +- hc 0 dx1;x2 +- hc dx1 0", "M x1 y1 L x2 y1 L x2 y2 L x1 y2 Z");
        /// <summary>
        /// Bars of thickness th along the diagonals. xM,yM are where each bar's axis meets the
        /// margin, and xL and xF mark where the bars cross vc.
        /// </summary>
        internal PdfPath GetMathMultiplyPath() => Pdf("adj1 23520", "a1 pin 0 adj1 51965;th */ ss a1 100000;a at2 w h;sa sin 1 a;ca cos 1 a;ta tan 1 a;dl mod w h 0;rw */ dl 51965 100000;lM +- dl 0 rw;xM */ ca lM 2;yM */ sa lM 2;dxAM */ sa th 2;dyAM */ ca th 2;xA +- xM 0 dxAM;yA +- yM dyAM 0;xB +- xM dxAM 0;yB +- yM 0 dyAM;xBC +- hc 0 xB;yBC */ xBC ta 1;yC +- yBC yB 0;xD +- r 0 xB;xE +- r 0 xA;yFE +- vc 0 yA;xFE */ yFE 1 ta;xF +- xE 0 xFE;xL +- xA xFE 0;yG +- b 0 yA;yH +- b 0 yB;yI +- b 0 yC", "M xA yA L xB yB L hc yC L xD yB L xE yA L xF vc L xE yG L xD yH L hc yI L xB yH L xA yG L xL vc Z");
        /// <summary>
        /// The dots are full-circle figures of radius rad above and below the bar, and maxAdj2
        /// keeps them inside the height.
        /// </summary>
        internal PdfPath GetMathDivisionPath() => Pdf("adj1 23520 adj2 5880 adj3 11760", "a1 pin 1000 adj1 36745;ma1 +- 36745 0 a1;ma3h +/ ma1 0 4;ma3w */ 36745 w h;maxAdj3 min ma3h ma3w;a3 pin 1000 adj3 maxAdj3;m4a3 */ -4 a3 1;maxAdj2 +- 73490 m4a3 a1;a2 pin 0 adj2 maxAdj2;dy1 */ h a1 200000;yg */ h a2 100000;rad */ h a3 100000;dx1 */ w 73490 200000;y3 +- vc 0 dy1;y4 +- vc dy1 0;a +- yg rad 0;y2 +- y3 0 a;y1 +- y2 0 rad;y5 +- b 0 y1;x1 +- hc 0 dx1;x3 +- hc dx1 0", "M hc y1 A rad rad 3cd4 21600000 Z M hc y5 A rad rad cd4 21600000 Z M x1 y3 L x3 y3 L x3 y4 L x1 y4 Z");
        /// <summary>
        /// Two bars of height dy1, separated by dy2 around vc.
        /// </summary>
        internal PdfPath GetMathEqualPath() => Pdf("adj1 23520 adj2 11760", "a1 pin 0 adj1 36745;2a1 */ a1 2 1;mAdj2 +- 100000 0 2a1;a2 pin 0 adj2 mAdj2;dy1 */ h a1 100000;dy2 */ h a2 200000;dx1 */ w 73490 200000;y2 +- vc 0 dy2;y3 +- vc dy2 0;y1 +- y2 0 dy1;y4 +- y3 dy1 0;x1 +- hc 0 dx1;x2 +- hc dx1 0", "M x1 y1 L x2 y1 L x2 y2 L x1 y2 Z M x1 y3 L x2 y3 L x2 y4 L x1 y4 Z");
        /// <summary>
        /// crAng sets the slant of the crossing bar. The ?: choices swap which corners are used
        /// when the slant passes 90 degrees.
        /// </summary>
        internal PdfPath GetMathNotEqualPath() => Pdf("adj1 23520 adj2 6600000 adj3 11760", "a1 pin 0 adj1 50000;crAng pin 4200000 adj2 6600000;2a1 */ a1 2 1;maxAdj3 +- 100000 0 2a1;a3 pin 0 adj3 maxAdj3;dy1 */ h a1 100000;dy2 */ h a3 200000;dx1 */ w 73490 200000;x1 +- hc 0 dx1;x8 +- hc dx1 0;y2 +- vc 0 dy2;y3 +- vc dy2 0;y1 +- y2 0 dy1;y4 +- y3 dy1 0;cadj2 +- crAng 0 cd4;xadj2 tan hd2 cadj2;len mod xadj2 hd2 0;bhw */ len dy1 hd2;bhw2 */ bhw 1 2;x7 +- hc xadj2 bhw2;dx67 */ xadj2 y1 hd2;x6 +- x7 0 dx67;dx57 */ xadj2 y2 hd2;x5 +- x7 0 dx57;dx47 */ xadj2 y3 hd2;x4 +- x7 0 dx47;dx37 */ xadj2 y4 hd2;x3 +- x7 0 dx37;rx6 +- x6 bhw 0;rx5 +- x5 bhw 0;rx4 +- x4 bhw 0;rx3 +- x3 bhw 0;rx7 +- x7 bhw 0;dx7 */ dy1 hd2 len;rxt +- x7 dx7 0;lxt +- rx7 0 dx7;rx ?: cadj2 rxt rx7;lx ?: cadj2 x7 lxt;dy3 */ dy1 xadj2 len;dy4 +- 0 0 dy3;ry ?: cadj2 dy3 t;ly ?: cadj2 t dy4;dlx +- w 0 rx;drx +- w 0 lx;dly +- h 0 ry;dry +- h 0 ly", "M x1 y1 L x6 y1 L lx ly L rx ry L rx6 y1 L x8 y1 L x8 y2 L rx5 y2 L rx4 y3 L x8 y3 L x8 y4 L rx3 y4 L drx dry L dlx dly L x3 y4 L x1 y4 L x1 y3 L x4 y3 L x5 y2 L x1 y2 Z");
        #endregion

        #region Flowchart
        /// <summary>
        /// Uses fixed corner radii of ssd6.
        /// </summary>
        internal PdfPath GetFlowChartAlternateProcessPath() => Pdf("", "x2 +- r 0 ssd6;y2 +- b 0 ssd6", "M l ssd6 A ssd6 ssd6 cd2 cd4 L x2 t A ssd6 ssd6 3cd4 cd4 L r y2 A ssd6 ssd6 0 cd4 L ssd6 b A ssd6 ssd6 cd4 cd4 Z");
        /// <summary>
        /// The outer Rect stays in shape units, while P 8 8 after S applies only to the two
        /// stroke-only bars.
        /// </summary>
        internal PdfPath GetFlowChartPredefinedProcessPath() => Pdf("", "", Rect + "S P 8 8 M 1 0 L 1 8 M 7 0 L 7 8");
        internal PdfPath GetFlowChartInternalStoragePath() => Pdf("", "", Rect + "S P 8 8 M 1 0 L 1 8 M 0 1 L 8 1");
        /// <summary>
        /// The bottom edge is one cubic curve whose control points reach below the path space.
        /// </summary>
        internal PdfPath GetFlowChartDocumentPath() => Pdf("", "", "P 21600 21600 M 0 0 L 21600 0 L 21600 17322 C 10800 17322 10800 23922 0 20172 Z");
        /// <summary>
        /// Three stacked page figures, each one closed back along the edge of the page in front of
        /// it.
        /// </summary>
        internal PdfPath GetFlowChartMultiDocumentPath() => Pdf("", "", "P 21600 21600 M 0 20782 C 9298 23542 9298 18022 18595 18022 L 18595 3675 L 0 3675 Z M 1532 3675 L 1532 1815 L 20000 1815 L 20000 16252 C 19298 16252 18595 16352 18595 16352 L 18595 3675 Z M 2972 1815 L 2972 0 L 21600 0 L 21600 14392 C 20800 14392 20000 14467 20000 14467 L 20000 1815 Z");
        internal PdfPath GetFlowChartPreparationPath() => Pdf("", "", "P 10 10 M 0 5 L 2 0 L 8 0 L 10 5 L 8 10 L 2 10 Z");
        internal PdfPath GetFlowChartManualInputPath() => Pdf("", "", "P 5 5 M 0 1 L 5 0 L 5 5 L 0 5 Z");
        internal PdfPath GetFlowChartManualOperationPath() => Pdf("", "", "P 5 5 M 0 0 L 5 0 L 4 5 L 1 5 Z");
        /// <summary>
        /// Reuses the full ellipse.
        /// </summary>
        internal PdfPath GetFlowChartConnectorPath() => Pdf("", "", Ellipse);
        internal PdfPath GetFlowChartOffPageConnectorPath() => Pdf("", "", "P 10 10 M 0 0 L 10 0 L 10 8 L 5 10 L 0 8 Z");
        internal PdfPath GetFlowChartCardPath() => Pdf("", "", "P 5 5 M 0 1 L 1 0 L 5 0 L 5 5 L 0 5 Z");
        /// <summary>
        /// Straight top and bottom edges with half-ellipse ends of radius 3475 in a 21600 path
        /// space.
        /// </summary>
        internal PdfPath GetFlowChartTerminatorPath() => Pdf("", "", "P 21600 21600 M 3475 0 L 18125 0 A 3475 10800 3cd4 cd2 L 3475 21600 A 3475 10800 cd4 cd2 Z");
        /// <summary>
        /// Each wavy edge is two arcs with opposite sweeps, which gives the punched tape's S-shaped
        /// edges.
        /// </summary>
        internal PdfPath GetFlowChartPunchedTapePath() => Pdf("", "", "P 20 20 M 0 2 A 5 2 cd2 -10800000 A 5 2 cd2 cd2 L 20 18 A 5 2 0 -10800000 A 5 2 0 cd2 Z");
        /// <summary>
        /// The cross lines run between points at 45 degrees on the ellipse and are stroke-only
        /// after S.
        /// </summary>
        internal PdfPath GetFlowChartSummingJunctionPath() => Pdf("", "idx cos wd2 2700000;idy sin hd2 2700000;il +- hc 0 idx;ir +- hc idx 0;it +- vc 0 idy;ib +- vc idy 0", Ellipse + "S M il it L ir ib M ir it L il ib");
        internal PdfPath GetFlowChartOrPath() => Pdf("", "", Ellipse + "S M hc t L hc b M l vc L r vc");
        /// <summary>
        /// The two triangles meet at the centre (1,1) in one figure, so the point is crossed.
        /// </summary>
        internal PdfPath GetFlowChartCollatePath() => Pdf("", "", "P 2 2 M 0 0 L 2 0 L 1 1 L 2 2 L 0 2 L 1 1 Z");
        /// <summary>
        /// The diamond is filled, and the horizontal divider is drawn after S as a stroke-only
        /// line.
        /// </summary>
        internal PdfPath GetFlowChartSortPath() => Pdf("", "", "P 2 2 M 0 1 L 1 0 L 2 1 L 1 2 Z S M 0 1 L 2 1");
        internal PdfPath GetFlowChartExtractPath() => Pdf("", "", "P 2 2 M 0 2 L 1 0 L 2 2 Z");
        internal PdfPath GetFlowChartMergePath() => Pdf("", "", "P 2 2 M 0 0 L 2 0 L 1 2 Z");
        /// <summary>
        /// The left side is a concave arc (-10800000), and the right end is a convex half ellipse.
        /// </summary>
        internal PdfPath GetFlowChartOnlineStoragePath() => Pdf("", "", "P 6 6 M 1 0 L 6 0 A 1 3 3cd4 -10800000 L 1 6 A 1 3 cd4 cd2 Z");
        /// <summary>
        /// A straight left half and a half-ellipse right end.
        /// </summary>
        internal PdfPath GetFlowChartDelayPath() => Pdf("", "", "M l t L hc t A wd2 hd2 3cd4 cd2 L l b Z");
        /// <summary>
        /// Three quarter arcs plus an arc to ang1, then a line along the right edge to the bottom.
        /// </summary>
        internal PdfPath GetFlowChartSequentialAccessStoragePath() => Pdf("", "idy sin hd2 2700000;ib +- vc idy 0;ang1 at2 w h", "M hc b A wd2 hd2 cd4 cd4 A wd2 hd2 cd2 cd4 A wd2 hd2 3cd4 cd4 A wd2 hd2 0 ang1 L r ib L r b Z");
        /// <summary>
        /// After S, the stroke-only arc of radius 3 by 1 shows the front edge of the top rim.
        /// </summary>
        internal PdfPath GetFlowChartMagneticDiskPath() => Pdf("", "", "P 6 6 M 0 1 A 3 1 cd2 cd2 L 6 5 A 3 1 0 cd2 Z S M 6 1 A 3 1 0 cd2");
        /// <summary>
        /// After S, a stroke-only arc repeats the curve of the left end on the right side.
        /// </summary>
        internal PdfPath GetFlowChartDirectAccessStoragePath() => Pdf("", "", "P 6 6 M 1 0 L 5 0 A 1 3 3cd4 cd2 L 1 6 A 1 3 cd4 cd2 Z S M 5 6 A 1 3 cd4 cd2");
        internal PdfPath GetFlowChartDisplayPath() => Pdf("", "", "P 6 6 M 0 3 L 1 0 L 5 0 A 1 3 3cd4 cd2 L 1 6 Z");
        #endregion

        #region Callouts
        /// <summary>
        /// Each edge is split at x1/x2 or y1/y2 so the tip (xt,yt, xr,yr, xb,yb, xl,yl) can replace
        /// its middle. Edges that do not face the tip repeat a point on the edge.
        /// </summary>
        internal PdfPath GetRectangularCalloutPath() => Pdf("adj1 -20833 adj2 62500 adj3 0", WedgeGd, "M l t L x1 t L xt yt L x2 t L r t L r y1 L xr yr L r y2 L r b L x2 b L xb yb L x1 b L l b L l y2 L xl yl L l y1 Z");
        /// <summary>
        /// The same edges as the rectangular callout, with corner arcs of radius u1 from adj3.
        /// </summary>
        internal PdfPath GetRoundedRectangularCalloutPath() => Pdf("adj1 -20833 adj2 62500 adj3 16667", WedgeGd, "M l u1 A u1 u1 cd2 cd4 L x1 t L xt yt L x2 t L u2 t A u1 u1 3cd4 cd4 L r y1 L xr yr L r y2 L r v2 A u1 u1 0 cd4 L x2 b L xb yb L x1 b L u1 b A u1 u1 cd4 cd4 L l y2 L xl yl L l y1 Z");
        /// <summary>
        /// stAng and enAng sit 660000 to each side of the tip's direction. The wedge runs from the
        /// tip to the first point, and the arc carries on round the ellipse to close.
        /// </summary>
        internal PdfPath GetOvalCalloutPath() => Pdf("adj1 -20833 adj2 62500", "dxPos */ w adj1 100000;dyPos */ h adj2 100000;xPos +- hc dxPos 0;yPos +- vc dyPos 0;sdx */ dxPos h 1;sdy */ dyPos w 1;pang at2 sdx sdy;stAng +- pang 660000 0;enAng +- pang 0 660000;dx1 cos wd2 stAng;dy1 sin hd2 stAng;x1 +- hc dx1 0;y1 +- vc dy1 0;dx2 cos wd2 enAng;dy2 sin hd2 enAng;stAng1 at2 dx1 dy1;enAng1 at2 dx2 dy2;swAng1 +- enAng1 0 stAng1;swAng2 +- swAng1 21600000 0;swAng ?: swAng1 swAng1 swAng2", "M xPos yPos L x1 y1 A wd2 hd2 stAng1 swAng Z");
        /// <summary>
        /// After the cloud, "P 0 0" returns to shape units for the three small full-circle bubbles
        /// spaced toward the tip. CloudLines then sets its own path space again.
        /// </summary>
        internal PdfPath GetCloudCalloutPath() => Pdf("adj1 -20833 adj2 62500", "dxPos */ w adj1 100000;dyPos */ h adj2 100000;xPos +- hc dxPos 0;yPos +- vc dyPos 0;ht cat2 hd2 dxPos dyPos;wt sat2 wd2 dxPos dyPos;g2 cat2 wd2 ht wt;g3 sat2 hd2 ht wt;g4 +- hc g2 0;g5 +- vc g3 0;g6 +- g4 0 xPos;g7 +- g5 0 yPos;g8 mod g6 g7 0;g9 */ ss 6600 21600;g10 +- g8 0 g9;g11 */ g10 1 3;g12 */ ss 1800 21600;g13 +- g11 g12 0;g14 */ g13 g6 g8;g15 */ g13 g7 g8;g16 +- g14 xPos 0;g17 +- g15 yPos 0;g18 */ ss 4800 21600;g19 */ g11 2 1;g20 +- g18 g19 0;g21 */ g20 g6 g8;g22 */ g20 g7 g8;g23 +- g21 xPos 0;g24 +- g22 yPos 0;g25 */ ss 1200 21600;g26 */ ss 600 21600;x23 +- xPos g26 0;x24 +- g16 g25 0;x25 +- g23 g12 0", Cloud + "P 0 0 M x23 yPos A g26 g26 0 21600000 Z M x24 g17 A g25 g25 0 21600000 Z M x25 g24 A g12 g12 0 21600000 Z " + CloudLines);
        /// <summary>
        /// A box with one leader segment, from (adj2, adj1) to (adj4, adj3) as percentages of the
        /// width and height.
        /// </summary>
        internal PdfPath GetLineCallout1Path() => Callout("adj1 18750 adj2 -8333 adj3 112500 adj4 -38333", 1, false);
        internal PdfPath GetLineCallout2Path() => Callout("adj1 18750 adj2 -8333 adj3 18750 adj4 -16667 adj5 112500 adj6 -46667", 2, false);
        internal PdfPath GetLineCallout3Path() => Callout("adj1 18750 adj2 -8333 adj3 18750 adj4 -16667 adj5 100000 adj6 -16667 adj7 112963 adj8 -8333", 3, false);
        /// <summary>
        /// The same leader as the line callout above, plus the accent bar at the leader's start.
        /// </summary>
        internal PdfPath GetLineCallout1AccentBarPath() => Callout("adj1 18750 adj2 -8333 adj3 112500 adj4 -38333", 1, true);
        internal PdfPath GetLineCallout2AccentBarPath() => Callout("adj1 18750 adj2 -8333 adj3 18750 adj4 -16667 adj5 112500 adj6 -46667", 2, true);
        internal PdfPath GetLineCallout3AccentBarPath() => Callout("adj1 18750 adj2 -8333 adj3 18750 adj4 -16667 adj5 100000 adj6 -16667 adj7 112963 adj8 -8333", 3, true);
        #endregion

        #region Stars, banners, scrolls and waves
        /// <summary>
        /// A closed polygon in a 21600 by 21600 path space.
        /// </summary>
        internal PdfPath GetExplosion1() => Pdf("", "", "P 21600 21600 M 10800 5800 L 14522 0 L 14155 5325 L 18380 4457 L 16702 7315 L 21097 8137 L 17607 10475 L 21600 13290 L 16837 12942 L 18145 18095 L 14020 14457 L 13247 19737 L 10532 14935 L 8485 21600 L 7715 15627 L 4762 17617 L 5667 13937 L 135 14587 L 3722 11775 L 0 8615 L 4627 7617 L 370 2295 L 7312 6320 L 8352 2295 Z");
        internal PdfPath GetExplosion2() => Pdf("", "", "P 21600 21600 M 11462 4342 L 14790 0 L 14525 5777 L 18007 3172 L 16380 6532 L 21600 6645 L 16985 9402 L 18270 11290 L 16380 12310 L 18877 15632 L 14640 14350 L 14942 17370 L 12180 15935 L 11612 18842 L 9872 17370 L 8700 19712 L 7527 18125 L 4917 21600 L 4805 18240 L 1285 17825 L 3330 15370 L 0 12877 L 3935 11592 L 1172 8270 L 5372 7817 L 4502 3625 L 8550 6382 L 9722 1887 Z");
        /// <summary>
        /// Four outer vertices with inner vertices at adj/50000 of the radius.
        /// </summary>
        internal PdfPath GetStar4Point() => Star(4, 12500);
        /// <summary>
        /// hf and vf scale the outer ellipse, so the five points fill the bounds.
        /// </summary>
        internal PdfPath GetStar5Point() => Star(5, 19098, 105146, 110557);
        internal PdfPath GetStar6Point() => Star(6, 28868, 115470);
        internal PdfPath GetStar7Point() => Star(7, 34601, 102572, 105210);
        internal PdfPath GetStar8Point() => Star(8, 38250);
        internal PdfPath GetStar10Point() => Star(10, 42533, 105146);
        internal PdfPath GetStar12Point() => Star(12, 37500);
        internal PdfPath GetStar16Point() => Star(16, 37500);
        internal PdfPath GetStar24Point() => Star(24, 37500);
        internal PdfPath GetStar32Point() => Star(32, 37500);
        /// <summary>
        /// The down ribbon's path mirrored vertically.
        /// </summary>
        internal PdfPath GetUpRibbon() => Pdf("adj1 16667 adj2 50000", RibbonGd, Ribbon, MirrorY);
        internal PdfPath GetDownRibbon() => Pdf("adj1 16667 adj2 50000", RibbonGd, Ribbon);
        /// <summary>
        /// The curved down ribbon mirrored vertically.
        /// </summary>
        internal PdfPath GetCurvedUpRibbon() => Pdf("adj1 25000 adj2 50000 adj3 12500", ERibbonGd, ERibbon, MirrorY);
        internal PdfPath GetCurvedDownRibbon() => Pdf("adj1 25000 adj2 50000 adj3 12500", ERibbonGd, ERibbon);
        /// <summary>
        /// A closed outline with stroke-only curls and edge lines after S, all sized from ch, ch2
        /// and ch4.
        /// </summary>
        internal PdfPath GetVerticalScroll() => Pdf("adj 12500", ScrollGd + "x3 +- ch ch2 0;x4 +- ch ch 0;x6 +- r 0 ch;x7 +- r 0 ch2;x5 +- x6 0 ch2;y3 +- b 0 ch;y4 +- b 0 ch2", "M ch y3 L ch ch2 A ch2 ch2 cd2 cd4 L x7 t A ch2 ch2 3cd4 cd2 L x6 ch L x6 y4 A ch2 ch2 0 cd4 L ch2 b A ch2 ch2 cd4 cd2 Z S M x3 t A ch2 ch2 3cd4 cd2 A ch4 ch4 cd4 cd2 L x4 ch2 M x6 ch L x3 ch M ch2 y3 A ch4 ch4 3cd4 cd2 L ch y4 M ch2 b A ch2 ch2 cd4 -5400000 L ch y3");
        /// <summary>
        /// Two paths: the filled scroll outline, and the curls and edge lines as stroke-only
        /// figures.
        /// </summary>
        internal PdfPath[] GetHorizontalScroll() => Pdfs("adj 12500", ScrollGd + "y3 +- ch ch2 0;y4 +- ch ch 0;y6 +- b 0 ch;y7 +- b 0 ch2;y5 +- y6 0 ch2;x3 +- r 0 ch;x4 +- r 0 ch2", "M l y3 A ch2 ch2 cd2 cd4 L x3 ch L x3 ch2 A ch2 ch2 cd2 cd2 L r y5 A ch2 ch2 0 cd4 L ch y6 L ch y7 A ch2 ch2 0 cd2 Z | S M x3 ch L x4 ch A ch2 ch2 cd4 -5400000 M x4 ch L x4 ch2 A ch4 ch4 0 cd2 M ch2 y4 L ch2 y3 A ch4 ch4 cd2 cd2 A ch2 ch2 0 cd2 M ch y3 L ch y6");
        /// <summary>
        /// a1 and a2 are defined first because WaveGd refers to them. Each wavy edge is one cubic
        /// curve, and the two are joined by straight sides.
        /// </summary>
        internal PdfPath GetWave() => Pdf("adj1 12500 adj2 0", "a1 pin 0 adj1 20000;a2 pin -10000 adj2 10000;" + WaveGd + "dx5 ?: of2 of2 0;x5 +- r 0 dx5;dx3 +/ dx2 x5 3;x3 +- x2 dx3 0;x4 +/ x3 x5 2;x6 +- l dx5 0;x10 +- r dx2 0;x7 +- x6 dx3 0;x8 +/ x7 x10 2", "M x2 y1 C x3 y2 x4 y3 x5 y1 L x10 y4 C x8 y6 x7 y5 x6 y4 Z");
        /// <summary>
        /// Each edge is two cubic curves joined at x5 and at x12. dx3 and dx4 are a sixth and a
        /// third of the span.
        /// </summary>
        internal PdfPath GetDoubleWave() => Pdf("adj1 6250 adj2 0", "a1 pin 0 adj1 12500;a2 pin -10000 adj2 10000;" + WaveGd + "dx8 ?: of2 of2 0;x8 +- r 0 dx8;dx3 +/ dx2 x8 6;x3 +- x2 dx3 0;dx4 +/ dx2 x8 3;x4 +- x2 dx4 0;x5 +/ x2 x8 2;x6 +- x5 dx3 0;x7 +/ x6 x8 2;x9 +- l dx8 0;x15 +- r dx2 0;x10 +- x9 dx3 0;x11 +- x9 dx4 0;x12 +/ x9 x15 2;x13 +- x12 dx3 0;x14 +/ x13 x15 2", "M x2 y1 C x3 y2 x4 y3 x5 y1 C x6 y2 x7 y3 x8 y1 L x15 y4 C x14 y6 x13 y5 x12 y4 C x11 y6 x10 y5 x9 y4 Z");
        #endregion
    }
}
