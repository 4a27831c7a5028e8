using System;
using ImageGear.Core;
using ImageGear.Formats;
using System.IO;

namespace ImageGear.Processing
{
	/// <summary>
	/// <para>
	/// Precalculates data and additional small images from which the <b>Picturized</b> image will be constructed based on the 
	/// specified settings.
	/// </para>
	/// <para>
	/// To learn more, please see the 
	/// <see href="fa556ed7-7523-4ffd-a531-00b28b284d50.htm">Using Preprecessed Cells to Build a Picturize Image</see> 
	/// topic.
	/// </para>
	/// </summary>	
	/// <remarks>
	/// <para>
	/// A number of images (<i>Cell images</i>) are precalculated as well as data on them. At the second stage these images are put in the resulting
	/// image. This allows to save time when processing a number of images of the identical size.
	/// </para>
	/// <para>
	/// This class works very quickly as it makes only resizing for the <see cref="Picturized"/> image and comparing the sections of identical size.
	/// </para>
	/// </remarks>
	public class ImGearPicturizePreprocessedCollection
	{
		#region " Member variables "

		// This is the size of a single cell picture
		internal int cellWidth;
		internal int cellHeight;

		// This is the size of the array of cells
		internal int cellHorCount;
		internal int cellVertCount;

		// The main image to make the mosaic from
		internal ImGearRasterPage m_MainImage;

		// CellImages represents the array of images that are adjusted
		// to be as a mosaic. No matter what size they are, they are resized, 
		// converted, and cropped so each image is an Image object
		// of the shape cellWidth * cellHeight;
		internal ImGearRasterPage[] m_CellImages;

		// This array of doubles contains precalculated medium values of the
		// color for each of the cell images
		internal double[,] m_CellColor;

		internal ImGearColorSpaceIDs originalColorSpace;
		internal int[] originalDepths;
		#endregion

		#region " Constructors "

		/// <summary>
		/// Constructs the object as well as reads and modifies the cell images from
		/// specified files to a mosaic array.
		/// </summary>
		/// <param name="mainImage">The image to be used as a source for color calculations.</param>
		/// <param name="cellWidth">Width of a cell image in any mosaic provided.</param>
		/// <param name="cellHeight">Height of a cell image in any mosaic provided.</param>
		/// <param name="cellFileNames">Array of the file names with images to be used as cell images.</param>
		public ImGearPicturizePreprocessedCollection( ImGearRasterPage mainImage, int cellWidth,
			int cellHeight, string[] cellFileNames )
		{
			int i;

			if( !ImGearEffects.Verifier.CanApplyPicturize( mainImage ) )
			{
				ImGearException.ThrowError(ImGearErrorCodes.IG_IMAGE_NOT_VALID_COLOR_SPACE);
			}

			if( cellFileNames == null )
			{
				ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_INVALID_INPUT, "PictureMyPixels.ImagesNameArray");
			}

			m_CellImages = new ImGearRasterPage[ cellFileNames.Length ];

			this.cellHeight = cellHeight;
			this.cellWidth = cellWidth;
			m_MainImage = mainImage;

			// Integer division drops the partial cells at the right and bottom edges; a 1030-wide
			// image with 100-wide cells gives 10 columns and the last 30 pixels are never matched.
			cellHorCount = m_MainImage.DIB.Width / this.cellWidth;
			cellVertCount = m_MainImage.DIB.Height / this.cellHeight;

			ImGearPage TheImage = null;
			// Resizes cell images not to distort aspect ratio and crops 
			for( i = 0; i < m_CellImages.Length; i++ )
			{
				// A file that fails to load leaves its slot null, and the slot is removed after
				// the loop, so a bad file shrinks the collection instead of stopping construction.
				bool openSuccessfull = true;
				try
				{
					using( Stream cellStream = File.OpenRead(cellFileNames[i]) )
						TheImage =  ImGearFileFormats.LoadPage(cellStream, 0);
				}
				catch
				{
					openSuccessfull = false;
				}

				if( openSuccessfull )
				{
					// Fit the tile so it covers the whole cell: one of the two scaled sizes equals
					// the cell side and the other is at least the cell side. Example: a 200x100
					// tile into a 50x50 cell gives newHeight 25, newWidth 100, so it is resized to
					// 100x50 and cropped to the middle 50 columns.
					int newHeight = (int) (1.0f * this.cellWidth * TheImage.DIB.Height / TheImage.DIB.Width );
					int newWidth  = (int) (1.0f * this.cellHeight * TheImage.DIB.Width / TheImage.DIB.Height );
					
					// When scaling to the cell width leaves the tile taller than the cell, the
					// width is kept at the cell width and the extra height is cropped; otherwise
					// the height is pinned to the cell height and the width is raised to at least
					// the cell width.
					if(newHeight > cellHeight)
						newWidth = this.cellWidth;
					else 
					{
						newHeight = cellHeight;
						if( newWidth < this.cellWidth )
							newWidth = this.cellWidth;
					}
            
					// Make each image 8 bit color and the same resolution
					((ImGearRasterPage)TheImage).ConvertColorSpace(new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
					((ImGearRasterPage)TheImage).ChangeChannelDepths(new int[]{8,8,8});
                
					ImGearInterpolationOptions opt1 = new ImGearInterpolationOptions(ImGearInterpolations.NONE,Imaging.ResizeMode.FixedSize);
					((ImGearPage)TheImage).Resize( newWidth , newHeight , opt1 );
					// Cropping the centre keeps equal margins on both sides; with newWidth 100 and
					// cellWidth 50 the crop starts at column 25.
					TheImage.Crop((newWidth - this.cellWidth ) /2, (newHeight - cellHeight)/2, 
						this.cellWidth, cellHeight);

					this.m_CellImages[i] = (ImGearRasterPage)TheImage;
				}
			}
			// Files that could not be opened are left out of the collection
			m_CellImages = Array.FindAll( m_CellImages, image => image != null );
			Preprocess();			
		}

		/// <summary>
		/// Constructs the object with the cell images provided.
		/// </summary>
		/// <param name="mainImage">The image to be used as a source for color calculations.</param>
		/// <param name="cellWidth">Width of a cell image in any mosaic provided.</param>
		/// <param name="cellHeight">Height of a cell image in any mosaic provided.</param>
		/// <param name="cellImages">Array of images to be used as cell images.</param>
		public ImGearPicturizePreprocessedCollection( ImGearRasterPage mainImage, int cellWidth,
			int cellHeight, ImGearRasterPage[] cellImages )
		{
			if( !ImGearEffects.Verifier.CanApplyPicturize( mainImage ) )
			{
				ImGearException.ThrowError(ImGearErrorCodes.IG_IMAGE_NOT_VALID_COLOR_SPACE);
			}
			
			// These pages are resized and cropped in place, so the caller's images are changed and
			// are stored as they are, not copied.
			m_CellImages = new ImGearRasterPage[ cellImages.Length ];

			this.cellHeight = cellHeight;
			this.cellWidth = cellWidth;
			m_MainImage = mainImage;
			
			ImGearPage TheImage = null;

			this.cellHorCount = m_MainImage.DIB.Width / this.cellWidth;
			this.cellVertCount = m_MainImage.DIB.Height / this.cellHeight;


			// Resizes cell images not to distort aspect ratio and crops 
			for( int i = 0; i < cellImages.Length; i++ )
			{
				TheImage = cellImages[i]; 

				int newHeight = (int) (1.0f * this.cellWidth * TheImage.DIB.Height / TheImage.DIB.Width );
				int newWidth  = (int) (1.0f * this.cellHeight * TheImage.DIB.Width / TheImage.DIB.Height );
            
				if(newHeight > cellHeight)
					newWidth = this.cellWidth;
				else 
				{
					newHeight = cellHeight;
					if( newWidth < this.cellWidth )
						newWidth = this.cellWidth;
				}

				ImGearInterpolationOptions opt1 = new ImGearInterpolationOptions(ImGearInterpolations.NONE,Imaging.ResizeMode.FixedSize);
				((ImGearPage)TheImage).Resize( newWidth , newHeight , opt1 );
				TheImage.Crop(( newWidth - this.cellWidth ) /2, (newHeight - cellHeight)/2,  
					this.cellWidth, cellHeight);
				this.m_CellImages[i] = cellImages[i];
			}
			Preprocess();
		}

		#endregion

		/// <summary>
		/// Converts the main image to 8-bit BGR, or 8-bit gray, and records the original colour
		/// space and depths so the result can be converted back. It then stores the mean of every
		/// channel of every cell image in the same colour space, so tile means and target pixels
		/// are compared channel for channel.
		/// </summary>
		private void Preprocess()
		{
			if( this.m_MainImage.DIB.ColorSpace.Value != ImGearColorSpaceIDs.GRAY )
			{
				originalColorSpace = m_MainImage.DIB.ColorSpace.Value;
				originalDepths = m_MainImage.DIB.ChannelDepths;

				m_MainImage.ConvertColorSpace(new ImGearColorSpace(ImGearColorSpaceIDs.BGR ));
				m_MainImage.ChangeChannelDepths(new int[]{8,8,8});
			}
			else
			{
				originalDepths = m_MainImage.DIB.ChannelDepths;
				m_MainImage.ChangeChannelDepths(new int[]{8});
			}
            
			int channelCount = m_MainImage.DIB.ChannelCount;
			m_CellColor = new double[ channelCount, m_CellImages.Length ];
			for(int i = 0; i < m_CellImages.Length; i++ )
			{
				// Cell images are put in the main image's colour space so their byte order matches
				// the target rows read in the matching step.
				m_CellImages[i].ConvertColorSpace(new ImGearColorSpace(m_MainImage.DIB.ColorSpace.Value) );
				m_CellImages[i].ChangeChannelDepths(channelCount == 1 ? new int[]{8} : new int[]{8,8,8});

				for(int y = 0; y < cellHeight; y++ )
				{
					ImGearArrayRef info = (ImGearArrayRef)m_CellImages[i].DIB.GetRaster(y);
			    
					byte[] RowData = (byte[])info.Content;
					// Each row holds channelCount bytes per pixel, so x % channelCount gives the
					// channel of each byte.
					for(int x = 0; x < cellWidth * channelCount; x++ )
					{
						m_CellColor[x%channelCount, i] += RowData[info.Offset + x];
					}
				}
				// Dividing the sums by the pixel count gives the mean; a 10x10 cell with channel
				// sum 12800 has a mean of 128.
				for( int channel = 0; channel < channelCount ; channel ++ )
					m_CellColor[ channel, i ] /= cellHeight * cellWidth;
			}
		}
		#region " Public properties "

		/// <summary>
		/// Calculates the minimum count of the repetition of a cell in a resulting image against the current 
		/// precalculated collection of images.
		/// </summary>
		/// <returns>The minimum count of the repetition of a cell.</returns>
		/// <remarks>
		/// Since total count of the cells in the resulting image is MxN (number of rows and columns), 
		/// the method provides this number can be devided by the number of the images in the collection.
		/// </remarks>

		public int GetMinRepeatCount()
		{
			// An empty collection asks for no repeats, which avoids a division by zero below.
			if( m_CellImages.Length == 0 )
				return 0;
			// One more than the whole-number share of cells per tile. With 100 cells and 30 tiles
			// this gives 100 / 30 + 1 = 4, and 30 * 4 = 120 covers all 100 cells.
			return ( cellHorCount * cellVertCount / m_CellImages.Length ) + 1;
		}
	
		#endregion	
	}
}
