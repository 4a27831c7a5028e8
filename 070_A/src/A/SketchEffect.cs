/*
 * Tiles the texture page across the page and darkens each texel by the page pixel's average
 * brightness, writing the result into the page's own RGB bytes. The page is indexed as 3 bytes per
 * pixel.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class SketchEffect
    {
        public SketchEffect(ImGearRasterPage pg, ImGearRasterPage pgTexture)
        {
            ImGearArrayRef tRasterRef = pgTexture.DIB.GetRaster(1);
            int tWidthBytes = tRasterRef.Offset;

            ImGearArrayRef rRasterRef = pg.DIB.GetRaster(1);
            int rWidthBytes = rRasterRef.Offset;

            int width = pg.DIB.Width;
            int height = pg.DIB.Height;
            int tWidth = pgTexture.DIB.Width;
            int tHeight = pgTexture.DIB.Height;

            ImGearArrayRef pgData = pg.DIB.GetRaster(0);
            byte[] pgBytes = pgData.Content as byte[];
            ImGearArrayRef pgTexturedData = pgTexture.DIB.GetRaster(0);
            byte[] pgTexturedBytes = pgTexturedData.Content as byte[];

            int iChannels = pgTexture.DIB.ChannelCount;

            // Any channel count other than 3 is treated as single-valued, and the first byte of
            // each texel is used for all three outputs.
            bool bSingleValue = (iChannels == 3) ? false : true;

            //for each row
            for (int y = 0; y < height; y++)
            {
                //for each column
                for (int x = 0; x < width; x++)
                {
                    // The modulo repeats the texture when the page is larger than it.
                    int textureY = y % tHeight;
                    int textureX = x % tWidth;
                    int pgIndex = y * rWidthBytes + x * 3;
                    int pgTextureIndex = textureY * tWidthBytes + textureX * iChannels;
                    // Dividing the sum of three bytes by 768 keeps alpha below 1. For example, a
                    // pixel of (128, 128, 128) gives 0.5, so a texel of 200 becomes 100.
                    double alpha = (pgBytes[pgIndex] + pgBytes[pgIndex + 1] + pgBytes[pgIndex + 2]) / 768f;

                    if (bSingleValue)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            pgBytes[pgIndex + k] = (byte)(pgTexturedBytes[pgTextureIndex] * alpha);
                        }
                    }
                    else
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            pgBytes[pgIndex + k] = (byte)(pgTexturedBytes[pgTextureIndex + k] * alpha);
                        }
                    }
                }
            }
        }
    }
}
