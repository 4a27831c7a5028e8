using System;
using System.Drawing;

namespace ImageGear.Comparison
{
	/// <summary>
	/// To be used during 
	/// <see cref="IComparisonResult.CreateOutputDocument(ImageGear.Core.ImGearDocument,OutputOptions)">generation of the output document</see>.
	/// </summary>
	public sealed class OutputOptions
	{
		/// <summary>
		/// Constructs a new output option object with default properties.
		/// </summary>
		public OutputOptions()
		{
			// New instances start with the defaults: red for deletions and opaque green (0,192,0)
			// for insertions.
			DeleteColor = DefaultDeleteColor;
			InsertColor = DefaultInsertColor;
		}

		/// <summary>
		/// The default delete color.
		/// </summary>
		internal static readonly Color DefaultDeleteColor = Color.Red;

		/// <summary>
		/// The default insert color.
		/// </summary>
		internal static readonly Color DefaultInsertColor = Color.FromArgb( 255, 0, 192, 0 );

		private Color deleteColor;
		private Color insertColor;

		/// <summary>
		/// The color to use to indicate text and images that have been deleted.
		/// </summary>
		public Color DeleteColor
		{
			get
			{
				return deleteColor;
			}
			set
			{
				deleteColor = value;
			}
		}

		/// <summary>
		/// The color to use to indicate text and images that have been added.
		/// </summary>
		public Color InsertColor
		{
			get
			{
				return insertColor;
			}
			set
			{
				insertColor = value;
			}
		}
	}
}
