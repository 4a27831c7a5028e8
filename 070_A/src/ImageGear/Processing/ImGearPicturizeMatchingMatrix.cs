using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Processing
{
	/// <summary>
	/// <para>
	/// Defines a matrix of distances from each cell image of the main image to a corresponding cell image from the collection to
	/// use as mosaic cells.
	/// </para>
	/// <para>
	/// To learn more, please see the 
	/// <see href="fa556ed7-7523-4ffd-a531-00b28b284d50.htm">Using Preprocessed Cells to Build a Picturize Image</see> 
	/// topic.
	/// </para>
	/// </summary>	
	/// <remarks>
	/// <para>
	/// The type allows to search for the closest image in the mosaic for every cell of target image. It also allows to build a new image from the 
	/// preprecessed image collection.
	/// </para>
	/// <para>
	/// This type allows to save time when work with the number of images of the identical size in <see cref="ImGearPicturizePreprocessedCollection"/> type 
	/// since it involves only searching.
	/// </para>
	/// </remarks>
	public class ImGearPicturizeMatchingMatrix
	{
		// m_DistanceMatrix[i][image_number] is the distance from i_th target cell
		// to the particular image
		// The first value in the list is the min distance
		internal PicturizeCellDistance[][] m_DistanceMatrix;
		private int		cellsNumber; // M * N
		private ImGearPicturizePreprocessedCollection m_PreprocessedCollection;
		private ImGearPicturizeMatchingSettings m_MatchingSettings;
		private ImGearRasterPage result;
		/// <summary>
		/// Constructs a distance matrix from the <paramref name="preprocessedCollection"/> object and specified settings.
		/// </summary>
		/// <param name="preprocessedCollection">Precalculated images to be used as mosaic cells.</param>
		/// <param name="matchingSettings">Distance matrix settings providing the method to define
		/// how images color proximity is calculated.</param>
		public ImGearPicturizeMatchingMatrix( ImGearPicturizePreprocessedCollection preprocessedCollection, 
			ImGearPicturizeMatchingSettings matchingSettings )
		{
			m_PreprocessedCollection = preprocessedCollection;
			m_MatchingSettings = matchingSettings;
			MakeMatrix();
		}

		private ImGearRasterPage Image()
		{
			return m_PreprocessedCollection.m_MainImage;
		}
		#region " Matrix calculation "

		/// <summary>
		/// Scales the tiles and the main image so the longer cell side equals CompareSize, then for
		/// every target cell adds up the weighted absolute byte differences to every tile and sorts
		/// each row so the closest tile comes first.
		/// </summary>
		private void MakeMatrix()
		{
			// To quickly stretch significally small files 
			// to the size equal for every image
			double Ratio = 0;
			if( m_PreprocessedCollection.cellWidth > m_PreprocessedCollection.cellHeight )
				Ratio = 1.0f * m_MatchingSettings.CompareSize / 
					( m_PreprocessedCollection.cellWidth );
			else 
				Ratio = 1.0f * m_MatchingSettings.CompareSize / 
					( m_PreprocessedCollection.cellHeight );

			cellsNumber = m_PreprocessedCollection.cellHorCount * 
				m_PreprocessedCollection.cellVertCount;
			m_DistanceMatrix = new PicturizeCellDistance[ cellsNumber ][];

			for( int i = 0; i < cellsNumber; i++ )
				m_DistanceMatrix[i] = new PicturizeCellDistance[ m_PreprocessedCollection.m_CellImages.Length ];	
			// Distance between two images


			int channelCount = m_PreprocessedCollection.m_MainImage.DIB.ChannelCount;
			ImGearRasterPage[] Cells = new ImGearRasterPage[ 
				m_PreprocessedCollection.m_CellImages.Length ];
			ImGearRasterPage ResultImage = 
				(ImGearRasterPage)((ImGearPage)m_PreprocessedCollection.m_MainImage).Clone();

			int width = (int) ( m_PreprocessedCollection.cellWidth * Ratio );
			int height = (int) ( m_PreprocessedCollection.cellHeight * Ratio );
			for( int i = 0; i < Cells.Length; i++ )
			{
				Cells[i] = (ImGearRasterPage)((ImGearPage)m_PreprocessedCollection.m_CellImages[i]).Clone();
				ImGearInterpolationOptions options = new ImGearInterpolationOptions(ImGearInterpolations.BILINEAR,Imaging.ResizeMode.FixedSize);
				((ImGearPage)Cells[i]).Resize( width, height, options );
			}

			ImGearInterpolationOptions options1 = new ImGearInterpolationOptions(ImGearInterpolations.BILINEAR,Imaging.ResizeMode.FixedSize);
			((ImGearPage)ResultImage).Resize( width*m_PreprocessedCollection.cellHorCount,
				height*m_PreprocessedCollection.cellVertCount, options1 );

			// The first byte of each pixel is weighted by ColorMatchingFactor and the other two by
			// 1 - ColorMatchingFactor. With a factor of 0.5 all three channels count equally.
			double[] ColorMatchingFactor = new double[]{ m_MatchingSettings.ColorMatchingFactor, 
										 1-m_MatchingSettings.ColorMatchingFactor, 
										 1-m_MatchingSettings.ColorMatchingFactor};
			for( int i = 0; i < cellsNumber; i++ )
			{
				// Cells are numbered row by row, so with 8 columns cell 19 is in row 2, column 3.
				int rastery = i/m_PreprocessedCollection.cellHorCount;
				int rasterx = i%m_PreprocessedCollection.cellHorCount;

				for( int j = 0; j < Cells.Length; j++ )// j == CellNumber
				{
					ImGearRasterPage curCell = Cells[ j ];

					double pixelDiff = 0;
					for( int y = 0; y < height; ++y )
					{
						ImGearArrayRef ResultImInfo = (ImGearArrayRef)ResultImage.DIB.GetRaster(rastery*height + y);			
						ImGearArrayRef CurCellInfo = (ImGearArrayRef)curCell.DIB.GetRaster(y);			
					
						byte[] ResultData = (byte[])ResultImInfo.Content;
						byte[] CurCellRowData = (byte[])CurCellInfo.Content;
						// The target block starts rasterx cells of width pixels into the row, each
						// pixel being channelCount bytes.
						int ResultOffset = ResultImInfo.Offset + (channelCount * (rasterx * width));
						int CurOffset = CurCellInfo.Offset ;

						for( int x = 0; x < width*channelCount; ++x)
						{
							pixelDiff += System.Math.Abs(CurCellRowData[CurOffset+x] - ResultData[ResultOffset+x])*ColorMatchingFactor[System.Math.Min(x%channelCount, 2)];
						}
					}
					
					m_DistanceMatrix[i][j].distance = pixelDiff;
					m_DistanceMatrix[i][j].Number = j;
				}
				// The row is sorted here, so from now on index k no longer equals the tile number;
				// use Number to find the tile.
				Array.Sort( this.m_DistanceMatrix[i] );
			}
		}
		/// <summary>
		/// Constructs a raster object of the type of <see cref="Picturized"/> object based on the 
		/// distance matrix and minimum images repeat count provided.
		/// </summary>
		/// <param name="minRepeatCount">The minimum count of the repetition of a cell
		/// (when possible) in the resulting <see cref="ImGearPicturize"/>.Picturized image.</param>
		/// <remarks>
		/// <para>
		/// You have to use <see cref="ImGearPicturizePreprocessedCollection.GetMinRepeatCount"/> method to ensure you do not break
		/// minimum repeat count requirement.
		/// </para>
		/// </remarks>
		/// <returns>The resulting image raster object.</returns>
		internal ImGearRasterPage MakeResultingImage(int minRepeatCount, double[] FilterWeights, double[] FilterCenters )
		{
			// A requested repeat count lower than the collection minimum is raised to it, so the
			// cells can never run out of tiles that are still allowed.
			if( minRepeatCount < m_PreprocessedCollection.GetMinRepeatCount() )
				minRepeatCount = m_PreprocessedCollection.GetMinRepeatCount();

			bool []ExcludedMatrixRecords = null;

			int [] occurences = null;

			result = (ImGearRasterPage)((ImGearPage)m_PreprocessedCollection.m_MainImage).Clone();

			// Make sure that every cell appears the minRepeatCount times
			occurences = new int[ m_PreprocessedCollection.m_CellImages.Length ];
			for( int i = 0; i < occurences.Length; i++ )
				occurences[i] = 0;

			ExcludedMatrixRecords = new bool[ cellsNumber ]; 

			for( int i = 0; i < cellsNumber; i++ )
				ExcludedMatrixRecords[i] = true;

			int maxIndex = m_PreprocessedCollection.m_CellImages.Length;      

			// On each pass, take the best still-allowed tile for every unfilled cell and fill the
			// single cell whose best match is closest overall. This puts the strongest matches in
			// first, before the repeat limits use up their tiles.
			for( int i = 0; i < cellsNumber; ++i )
			{
				double distance = 10000000;
				int cellNumber = 0;
				int minIndex = 0;
				for( int j = 0; j < cellsNumber; j++ )
				{
					if( ExcludedMatrixRecords[ j ] )
					{
						for(int k = 0; k < maxIndex; k++)
						{
							// Rows are sorted, so the first tile still under the repeat limit is
							// that cell's best allowed tile; break stops the search after it.
							if( occurences[m_DistanceMatrix[j][k].Number ] < minRepeatCount )
							{
								if(distance > m_DistanceMatrix[j][k].distance)
								{
									distance = m_DistanceMatrix[j][k].distance;
									cellNumber = j;
									minIndex = m_DistanceMatrix[j][k].Number;
								}
								break;
							}
						}
					}
				}       

				ExcludedMatrixRecords[ cellNumber ] = false;
				occurences[minIndex]++;

				int nraster = cellNumber / m_PreprocessedCollection.cellHorCount;
				int ncolumn = cellNumber % m_PreprocessedCollection.cellHorCount;
				MixImagePair( ncolumn, nraster, minIndex, FilterWeights, FilterCenters);
			}
			// Converts back to the colour space and depths recorded during preprocessing; a gray
			// image only has its depths restored.
			if( result.DIB.ColorSpace.Value != ImGearColorSpaceIDs.GRAY )
			{
				result.ConvertColorSpace( new ImGearColorSpace( m_PreprocessedCollection.originalColorSpace ));
			}
			result.ChangeChannelDepths( m_PreprocessedCollection.originalDepths );

			return result;
		}

		/// <summary>
		/// Replaces one target cell with the tile, scaled per channel toward the cell's mean
		/// colour, then blends it with the original pixels using FilterCenters.
		/// </summary>
		internal void MixImagePair( int xPos, int yPos, int CellNumber, double[] FilterWeights, double[] FilterCenters )
		{
			ImGearRasterPage secondImage = m_PreprocessedCollection.m_CellImages[CellNumber];
			int channelCount = secondImage.DIB.ChannelCount;

			double[] secondImageColorSum = new double[ channelCount ];

			for(int y = 0; y < m_PreprocessedCollection.cellHeight; y++)
			{
				ImGearArrayRef firstImage = (ImGearArrayRef)result.DIB.GetRaster(yPos * m_PreprocessedCollection.cellHeight + y);
			    
				byte[] FirstImageScanLines = (byte[])firstImage.Content;

				int firstOffset = firstImage.Offset + channelCount *
					(xPos * m_PreprocessedCollection.cellWidth);
				
				for( int x = 0; x < m_PreprocessedCollection.cellWidth * channelCount; x++ )
				{
					secondImageColorSum[ x % channelCount ] += FirstImageScanLines[
						firstOffset + x];
				}
			}

			for( int channel = 0; channel < channelCount; channel++ )
			{
				// Medium color of the remixed original image
				secondImageColorSum[channel] /= m_PreprocessedCollection.cellHeight *
					m_PreprocessedCollection.cellWidth;
				// COMPUTE an information about the difference of the matching cell to the cel to be replaced:
				// 1) Evaluate the ratio of the medium color components from the image provided to the matching image 
				// (to evaluate the coefficients of the multiplication that will provide a sampling error 
				// of the matching image from the image to be replaced)
				secondImageColorSum[channel] /= this.m_PreprocessedCollection.m_CellColor[ channel,
														CellNumber ];
				// 2) Weigth it with the picturized: the bigger image filter weight, the closer image sampling errors matching to 
				// the 1.0 value.
				secondImageColorSum[channel] = 1.0 - FilterWeights[channel]*( 1.0 - secondImageColorSum[channel] );
			}

			// mixing images
			for(int yIndex = 0; yIndex < m_PreprocessedCollection.cellHeight; 
				yIndex++ )
			{
				ImGearArrayRef firstImage = (ImGearArrayRef)result.DIB.GetRaster(
					yPos * m_PreprocessedCollection.cellHeight + yIndex);

				ImGearArrayRef secondInfo = (ImGearArrayRef)secondImage.DIB.GetRaster(yIndex);
			    
				byte[]	FirstImageScanLines = (byte[])firstImage.Content;
				byte[] SecondImageScanLines = (byte[])secondInfo.Content;

				int firstOffset = firstImage.Offset + channelCount *
					(xPos * m_PreprocessedCollection.cellWidth);
				int secondOffset = secondInfo.Offset;
			
				for( int x = 0; x < m_PreprocessedCollection.cellWidth * channelCount; x++, firstOffset++, secondOffset++)
				{
					int channel = x%channelCount;
					double mixed = SecondImageScanLines[secondOffset] * secondImageColorSum[ channel ];

					// The gain can be above 1, so the product is capped at 255 before it is stored
					// as a byte.
					if( mixed > 255 )
						mixed = 255;

					// FilterCenters is the share of the original pixel that is kept: 0 writes only
					// the tinted tile and 1 keeps the original.
					FirstImageScanLines[ firstOffset ] = (byte)( FirstImageScanLines[ firstOffset ] * FilterCenters[ channel ] +
						mixed * ( 1 - FilterCenters[ channel ] ) );
				}
			}
		}
		#endregion
	}
}
