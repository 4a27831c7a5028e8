/*
 * Represents a run of text as a diff item, keeping its page, the quads it covers, its font name
 * and its size. The bounding box is derived from the quads when the item is built. Equals compares
 * the text alone, so changes in font or position do not count as differences.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ImageGear.Formats.PDF;


namespace ImageGear.Comparison
{
	internal class TextItem : ComparisonItem
	{
		private string text;

		private string fontName;

		private float fontSize;

		private IList<ImGearPDFFixedQuad> quads;

		public TextItem( string text, int pageNumber, IList<ImGearPDFFixedQuad> quads, string fontName, float fontSize )
		{
			Text = text;
			PageNumber = pageNumber;
			Quads = quads;
			// A null quad list gives an empty rectangle instead of a call to GetBoundingBox, which
			// needs at least one quad.
			BBox = ( quads == null ? new RectangleF() : GetBoundingBox( Quads ) );
			FontName = fontName;
			FontSize = fontSize;
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public string FontName
		{
			get
			{
				return fontName;
			}
			private set
			{
				fontName = value;
			}
		}

		public float FontSize
		{
			get
			{
				return fontSize;
			}
			private set
			{
				fontSize = value;
			}
		}

		public IList<ImGearPDFFixedQuad> Quads
		{
			get
			{
				return quads;
			}
			private set
			{
				quads = value;
			}
		}

		public override bool Equals( ComparisonItem item )
		{
			if ( item is TextItem )
			{
				// BBox does not need to be compared. It is the boundingbox encasing
				// the entire string.
				return this.Text == ( (TextItem)item ).Text;
			}
			return false;
		}

		public override string ToString()
		{
			return this.Text;
		}

		/// <summary>
		/// Takes the smallest and largest H and V over all four corners of every quad, starting
		/// from the first quad's top-left corner. Each value is converted from fixed-point with
		/// ImGearPDF.FixedToDouble. X is the smallest H, Y is the largest V, and the width is right
		/// minus left.
		/// </summary>
		internal static RectangleF GetBoundingBox( IList<ImGearPDFFixedQuad> quads )
		{
			int left, bottom, right;
			left = right = quads[0].TopLeft.H;
			int top;
			bottom = top = quads[0].TopLeft.V;
			for ( int i = 0; i < quads.Count; i++ )
			{
				ImGearPDFFixedQuad quad = quads[i];
				left = Math.Min( left, Math.Min( quad.TopLeft.H,
					Math.Min( quad.TopRight.H, Math.Min( quad.BottomLeft.H, quad.BottomRight.H ) ) ) );
				right = Math.Max( right, Math.Max( quad.TopLeft.H,
					Math.Max( quad.TopRight.H, Math.Max( quad.BottomLeft.H, quad.BottomRight.H ) ) ) );
				bottom = Math.Max( bottom, Math.Max( quad.TopLeft.V,
					Math.Max( quad.TopRight.V, Math.Max( quad.BottomLeft.V, quad.BottomRight.V ) ) ) );
				top = Math.Min( top, Math.Min( quad.TopLeft.V,
					Math.Min( quad.TopRight.V, Math.Min( quad.BottomLeft.V, quad.BottomRight.V ) ) ) );
			}
			return new RectangleF(
				(float)ImGearPDF.FixedToDouble( left ), (float)ImGearPDF.FixedToDouble( bottom ),
				(float)ImGearPDF.FixedToDouble( right - left ), (float)ImGearPDF.FixedToDouble( top - bottom ) );
		}
	}
}
