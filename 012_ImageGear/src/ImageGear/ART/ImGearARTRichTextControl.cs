/*
 * Extends the Windows Forms rich-text box so an annotation can both edit its text in place and
 * render it offscreen. Draw passes a Graphics device context to EM_FORMATRANGE, with rectangles
 * converted to twips, to paint the text into a given rectangle, and TextChanged keeps the Info
 * record's RTF bytes in step with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace ImageGear.ART
{
	/// 
	/// <para>Inherits a <see cref="RichTextBox"/> class to instantiate an object for text </para>
	///  markups in the current <see cref="ImageGear.ART.ImGearARTRichText.Control"/> property.
	/// 
	/// 
	/// <para>Topic(s):</para>
	///  <list type="table">
	///   <listheader>	
	///    <description>Programmer's Guide | Advanced Imaging | Annotations |</description>
	///     <description>Annotation Classes | Text markup</description>
	///   </listheader>
	/// </list> 
	/// <para>Note to Inheritors: Overriders of this class should guarantee full <see cref="System.Windows.Forms.Control"/> class interface support.</para>
	/// 
	[Obsolete("This class depends on System.Windows.Forms and will be removed from the public API in a future release.")]
	public class ImGearARTRichTextControl : RichTextBox
	{
		// Constants
		private const int EM_FORMATRANGE = 1081;
		private const int EM_SETTARGETDEVICE = 1082;
		private const int WM_USER   = 1024;
		private const int EM_SETCHARFORMAT = WM_USER + 68;
		private const int SCF_SELECTION  = 0x1;
		private const int SCF_WORD       = 0x2;
		private const int SCF_ALL        = 0x4;
		private const uint CFM_COLOR       = 1073741824;
		private const uint CFM_BOLD        = 1;
		private const uint CFM_ITALIC      = 2;
		private const uint CFM_STRIKEOUT   = 8;
		private const uint CFM_UNDERLINE   = 4;
		private const uint CFM_PROTECTED   = 16;
		private const uint CFM_LINK        = 32;
		private const uint CFM_FACE        = 536870912;
		private const uint CFM_SIZE        = 2147483648;
		private const uint CFM_OFFSET      = 268435456;
		private const uint CFM_CHARSET     = 134217728;
		private const uint CFE_BOLD        = 1;
		private const uint CFE_ITALIC      = 2;
		private const uint CFE_UNDERLINE   = 4;
		private const uint CFE_STRIKEOUT   = 8;
		private const uint CFE_PROTECTED   = 16;
		private const uint CFE_LINK        = 32;
		private const uint CFE_AUTOCOLOR   = 1073741824;

		/// <summary>
		/// The mark's serializable record: created in the constructor, replaceable by the owning
		/// mark, and rewritten on each text change.
		/// </summary>
		internal ImageGear.ART.XML.ImGearARTRichTextXML Info;

		/// <summary>
		/// Used for EM_FORMATRANGE, where lParam points to a marshalled FORMATRANGE.
		/// </summary>
		[DllImport("User32")]
		private static extern int SendMessage(IntPtr hwnd, int msg, int wParam, IntPtr lParam);

		private struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		private struct CHARRANGE
		{
			public int cpMin;
			public int cpMax;
		}

		/// <summary>
		/// Field order and types must match the Win32 FORMATRANGE layout because the structure is
		/// copied to unmanaged memory.
		/// </summary>
		private struct FORMATRANGE
		{
			public IntPtr hdc;
			public IntPtr hdcTarget;
			public RECT rc;
			public RECT rcPage;
			public CHARRANGE chrg;
		}

        private struct CHARFORMAT2
        {
            public int cbSize;
            public uint dwMask;
            public uint dwEffects;
            public int yHeight;
            public int yOffset;
            public int crTextColor;
            public byte bCharSet;
            public byte bPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szFaceName;
        }

		/// <summary>
		/// Default look: white background, no border, and the default font at 11 points.
		/// </summary>
		internal ImGearARTRichTextControl ()
		{
			Info = A.F.CreateXMLrichText();
			TextChanged += new EventHandler(richTextBox_TextChanged);
			this.BackColor = System.Drawing.Color.White;
			Font = new System.Drawing.Font(ImGearDynamicString.GetString(ImGearARTDString.DIDefaultFontName), 11);
			BorderStyle = System.Windows.Forms.BorderStyle.None;
		}

		internal int Draw(System.Drawing.Graphics g, System.Drawing.Rectangle rect)
		{
			// The range 0 to -1 covers the whole text, and the visible clip bounds serve as the
			// page.
			return Draw(g, g.VisibleClipBounds, rect, 0, -1, false);
		}

		internal int Draw(System.Drawing.Graphics g, System.Drawing.RectangleF range, System.Drawing.Rectangle rect, int startPos, int endPos, bool doMeasurePage)
		{
			CHARRANGE chrg;
			chrg.cpMin = startPos;
			chrg.cpMax = endPos;

			RECT targetRgn = new RECT();
			targetRgn.top = Value(rect.Top);
			targetRgn.bottom = Value(rect.Bottom);
			targetRgn.left = Value(rect.Left);
			targetRgn.right = Value(rect.Right);

			RECT pageRgn = new RECT();
			pageRgn.top = Value(range.Top);
			pageRgn.bottom = Value(range.Bottom);
			pageRgn.left = Value(range.Left);
			pageRgn.right = Value(range.Right);

			IntPtr g_hdc = g.GetHdc();

			FORMATRANGE fmtRange = new FORMATRANGE();
			fmtRange.chrg         = chrg;
			fmtRange.hdc          =  g_hdc;
			fmtRange.hdcTarget     =  g_hdc;
			fmtRange.rc = targetRgn;
			fmtRange.rcPage = pageRgn;

			// wParam 1 renders the text; 0 only measures it.
			int measure = doMeasurePage? 0: 1;

			// The structure is copied into task memory for the call and freed right after it.
			IntPtr lpFmtRangeBuff = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange) );
			Marshal.StructureToPtr(fmtRange, lpFmtRangeBuff, false);

			int bugSPos = SendMessage(Handle, EM_FORMATRANGE, measure, lpFmtRangeBuff);
	
			Marshal.FreeCoTaskMem(lpFmtRangeBuff);
	
			// The device context is released before the cleanup call so the Graphics can be used
			// again.
			g.ReleaseHdc(g_hdc);

			lpFmtRangeBuff = new System.IntPtr( 0 );
			// A null FORMATRANGE frees the format information the control cached for the previous
			// call.
			SendMessage(Handle, EM_FORMATRANGE, 0, lpFmtRangeBuff); 

			// Per EM_FORMATRANGE, this is the index of the first character that did not fit.
			return bugSPos;
	}

		/// <summary>
		/// Multiplies by 15 to get twips for FORMATRANGE; e.g. 100 becomes 1500, and the float
		/// version truncates 10.9 to 163.
		/// </summary>
		private int Value(float nTwip)
		{
			return (int)(nTwip * 15);
		}

		private int Value(int nTwip)
		{
			return nTwip * 15;
		}

		/// <summary>
		/// Runs after each text change, so the record holds the current RTF when the mark is saved.
		/// </summary>
		private void richTextBox_TextChanged(object sender, EventArgs e)
		{
            //For compatibility witn ART.NET we HAVE to keep ASCII encoding.
			Info.RTF = System.Text.Encoding.ASCII.GetBytes(this.Rtf);
		}
	}
}
