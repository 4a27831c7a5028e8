/*
 * Maps each IPageNavigator method to one encoder and passes its arguments along in order: Seek
 * builds a Group4Encoder, Skip a Group3Encoder, Move a Group3KEncoder and Jump a T6Encoder.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;

namespace Accessors
{
	internal class FaxEncoderFactory
        : IPageNavigator
	{
		// methods ------------------------

		#region IPageNavigator Members

		public IPageState Seek(BinaryStream pBuf, bool bReverseBlack, bool bFill1D, int cLineWidthBits )
		{
            // bReverseBlack reaches the base constructor as the byte bit-reversal flag and bFill1D
            // as the color-swap flag; Skip passes them the same way.
            return new AnnotationModels.Group4Encoder(pBuf, bReverseBlack, bFill1D, cLineWidthBits);
		}

		public IPageState Skip(BinaryStream pBuf, bool bReverseBlack, bool bFill1D, int cLineWidthBits )
		{
            return new AnnotationModels.Group3Encoder(pBuf, bReverseBlack, bFill1D, cLineWidthBits);
		}

		public IPageState Move(BinaryStream pBuf, ViewAlignment eFaxG42DFormat, bool bFill1D, bool bLightEndian, int cLineWidthBits, int cUncompressedMode)
		{
            return new AnnotationModels.Group3KEncoder(pBuf, eFaxG42DFormat, bFill1D, bLightEndian, cLineWidthBits, cUncompressedMode);
		}

		public IPageState Jump(BinaryStream pBuf, bool bLightEndian, bool bAllowNoEOLseqFix, int cLineWidthBits, ViewAlignment eFaxG42DFormat, bool bFillMinCount, bool bFill1D)
        {
            return new AnnotationModels.T6Encoder(pBuf, bLightEndian, bAllowNoEOLseqFix, cLineWidthBits, eFaxG42DFormat, bFillMinCount, bFill1D);
        }
        #endregion
	}
}
