/*
 * Builds a larger copy of an image framed by a gradient border that runs from an outer color to an
 * inner color. AddSoftBorder first fills a one-row ramp by calling InterpolatePixel between the
 * two colors. It then derives the corner, strip and side rows from that ramp and writes them into
 * a new image. Last, it copies the source rows over the middle at an offset set by a distance and
 * an angle.
 */
using System;
using ImageGear.Core;

namespace A
{
	class SoftBorder
	{
        public SoftBorder()
        {

        }

        #region Soft border methods

        /// <summary>
        /// Blends each channel as end + (2t³ − 3t²)(end − start), so position 0 gives the end
        /// pixel, 1 gives the start pixel, and the slope is flat at both ends. For example, start
        /// 0, end 200 and position 0.5 give 50 − 150 + 200 = 100. Any bitsPerChannel other than 8,
        /// 16 or 32 leaves destination unchanged.
        /// </summary>
        static private void InterpolatePixel(ImGearPixelArray destination, int destIndex, ImGearPixelArray start, int startIndex, ImGearPixelArray end, int endIndex, int bitsPerChannel, bool signed, double position)
        {
            //destination receives the interpolated pixel
            //start is start point pixel
            //end is end point pixel
            //calculate interpolated pixel value

            //Hermit interpolation curve
            double square = position * position;
            double cube = square * position;

            int ch = 0;
            double b1 = 0;
            double b2 = 0;

            switch (bitsPerChannel)
            {
                case 8:
                    for (ch = 0; ch < destination.ChannelCount; ch++)
                    {
                        // Signed samples are cast to sbyte so that the difference keeps its sign
                        // before blending.
                        if (signed)  //signed
                        {
                            b1 = 2.0 * ((sbyte)end[endIndex, ch] - (sbyte)start[startIndex, ch]);
                            b2 = -3.0 * ((sbyte)end[endIndex, ch] - (sbyte)start[startIndex, ch]);
                            destination[destIndex, ch] = (byte)(b1 * cube + b2 * square + (sbyte)end[endIndex, ch]);
                        }
                        else    //unsigned
                        {
                            b1 = 2.0 * (end[endIndex, ch] - start[startIndex, ch]);
                            b2 = -3.0 * (end[endIndex, ch] - start[startIndex, ch]);
                            destination[destIndex, ch] = (byte)(b1 * cube + b2 * square + end[endIndex, ch]);
                        }
                    }
                    break;
                case 16:
                    for (ch = 0; ch < destination.ChannelCount; ch++)
                    {
                        if (signed) //signed
                        {
                            b1 = 2.0 * ((short)end[endIndex, ch] - (short)start[startIndex, ch]);
                            b2 = -3.0 * ((short)end[endIndex, ch] - (short)start[startIndex, ch]);
                            destination[destIndex, ch] = (short)(b1 * cube + b2 * square + (short)end[endIndex, ch]);
                        }
                        else    //unsigned
                        {
                            b1 = 2.0 * ((ushort)end[endIndex, ch] - (ushort)start[startIndex, ch]);
                            b2 = -3.0 * ((ushort)end[endIndex, ch] - (ushort)start[startIndex, ch]);
                            destination[destIndex, ch] = (ushort)(b1 * cube + b2 * square + (ushort)end[endIndex, ch]);
                        }
                    }
                    break;
                // 32-bit channels are blended with no split between signed and unsigned.
                case 32:
                    for (ch = 0; ch < destination.ChannelCount; ch++)
                    {
                        b1 = 2.0 * (end[endIndex, ch] - start[startIndex, ch]);
                        b2 = -3.0 * (end[endIndex, ch] - start[startIndex, ch]);
                        destination[destIndex, ch] = (int)(b1 * cube + b2 * square + end[endIndex, ch]);
                    }
                    break;
            }
        }

        static public ImGearDIB AddSoftBorder(ImGearDIB image, int borderWidth, int distance, int angle, 
                                    ImGearPixel innerColor, ImGearPixel outerColor)
        {
            // A zero or negative width returns the input image itself, not a new one.
            if (borderWidth <= 0)
                return image;

            int i, j, ch;
            // The cast throws if the image is not an AlignedDib.
            Annotations.Model.AlignedDib source = (Annotations.Model.AlignedDib)image;

            //number of channels
            int cc = source.ChannelCount;
            int bd = source.BitsPerChannel;
            bool s = source.Signed;

            int w = source.Width, h = source.Height;

            // From here on, borderWidth is the total extra size on each axis, so the result is w +
            // borderWidth by h + borderWidth. For example, a width argument of 5 becomes 10.
            borderWidth *= 2;

            //destination image
            Annotations.Model.AlignedDib dest = new Annotations.Model.AlignedDib(w + borderWidth, h + borderWidth,  source.ColorSpace, source.ChannelDepths, true);
            ImGearDIB.N(dest, source);

            //border pixel coordinates step
            double dbPixelValueStep = 1.0 / (borderWidth-1);

            double dbPixelValue = 0.0;          //value of pixel in border

            int wDest = dest.Width, hDest = dest.Height;

            // lastpixpt holds the inner color as the interpolation start, and curpixpt holds the
            // outer color as the end.
            ImGearPixelArray lastpixpt = new ImGearPixelArray(1, cc, bd);
            ImGearPixelArray curpixpt = new ImGearPixelArray(1, cc, bd);
            for (ch = 0; ch < cc; ch++)
            {
                lastpixpt[0, ch] = innerColor[ch];
                curpixpt[0, ch] = outerColor[ch];
            }
            ImGearPixelArray line = new ImGearPixelArray(w - borderWidth, cc, bd);     //empty destination line of image
            ImGearPixelArray  destline = new ImGearPixelArray(borderWidth, cc, bd);     //destination line
            ImGearPixelArray  borderline = new ImGearPixelArray(borderWidth, cc, bd);   //empty smoothed border line
            ImGearPixelArray  borderline2 = new ImGearPixelArray(borderWidth, cc, bd);  //empty smoothed border line
            
            //create source line with border
            for (i = 0; i < borderWidth; i++)
            {
                // Rounding in the running sum can push the position just past 1, so it is clamped.
                if (dbPixelValue > 1)
                    dbPixelValue = 1;

                ////calculate interpolated pixel value
                InterpolatePixel(destline, i, lastpixpt, 0, curpixpt, 0, bd, s, dbPixelValue);

                dbPixelValue += dbPixelValueStep;
            }


            // This is the x where the right-hand corner and side blocks start, which equals w.
            int indShift = wDest - borderWidth;

            //fill destination image
            for (i = 0; i < borderWidth; i++)
            {
                // Each pass builds row i of the corner blocks and writes it both to row i and to
                // its mirror hDest - 1 - i, so the top and bottom corners match.
                dbPixelValue = 0.0;
                for (j = 0; j < borderWidth; j++)
                {
                    if (dbPixelValue > 1)
                        dbPixelValue = 1;

                    //calculate interpolated pixel value
                    InterpolatePixel(borderline, j, destline, i, curpixpt, 0, bd, s, dbPixelValue);

                    InterpolatePixel(borderline2, j, curpixpt, 0, destline, i, bd, s, dbPixelValue);

                    dbPixelValue += dbPixelValueStep;
                }

                //left border
                dest.UpdateRowFrom(0, i, borderline);
                //right border
                dest.UpdateRowFrom(indShift, i, borderline2);

                //left border
                dest.UpdateRowFrom(0, hDest -1 - i, borderline);
                //right border
                dest.UpdateRowFrom(indShift, hDest -1 - i, borderline2);
            }

            //fill top and bottom border
            for (i = 0; i < borderWidth; i++)
            {
                // The middle span of the top and bottom strips is filled with the single color
                // destline[i], so those strips vary only from row to row.
                for (j = 0; j < w - borderWidth; j++)
                {
                    System.Array.Copy(destline.A, i*cc, line.A, j*cc,cc);
                }
                //move line

                dest.UpdateRowFrom(borderWidth, i, line);
                dest.UpdateRowFrom(borderWidth, hDest - 1 - i, line);
            }


            indShift = wDest - borderWidth;
            // Rows borderWidth to h - 1 lie between the corner blocks. They reuse borderline and
            // borderline2 as the last corner pass left them, and that pass's ramp ends at the
            // inner color.
            for (i = 0; i < h - borderWidth; i++)
            {
                //left border
                dest.UpdateRowFrom(0, i + borderWidth, borderline);
                //right border
                dest.UpdateRowFrom(indShift, i + borderWidth, borderline2);
            }

            //convert angle to radians
            double Angle_in_rad = angle * 3.14159 / 180;

            ////find shift in pixels
            double DeltaX = distance * System.Math.Cos(Angle_in_rad);
            // The angle is in degrees. With a positive distance, angle 0 shifts the image toward x
            // = 0, and 90 shifts it toward row 0.
            double DeltaY = distance * System.Math.Sin(Angle_in_rad);

            // Starts from the centered offset borderWidth/2 (integer division) and adds 0.5 before
            // truncating. For example, borderWidth 10, distance 3 and angle 0 give X = (int)(5 - 3
            // + 0.5) = 2 and Y = 5.
            int CenterCoordX = (int)(borderWidth/2 - DeltaX + 0.5);
            int CenterCoordY = (int)(borderWidth/2 - DeltaY  + 0.5);

            // Clamping to 0..borderWidth keeps the w by h copy inside the destination, whose sides
            // are borderWidth larger.
            if (CenterCoordX < 0)
                CenterCoordX = 0;
            else if (CenterCoordX > borderWidth)
                CenterCoordX = borderWidth;

            if (CenterCoordY < 0)
                CenterCoordY = 0;
            else if (CenterCoordY > borderWidth)
                CenterCoordY = borderWidth;

            //copy image into destination image
            for (i = 0; i < h; i++)
            {
                // Source rows overwrite whatever border pixels lie under them, so the offset
                // decides how much border shows on each side.
                ImGearPixelArray TmpLine =  source.GetRowCopy(0, i, w);
                dest.UpdateRowFrom(CenterCoordX, CenterCoordY + i, TmpLine);
            }

            // Returns the new, larger image.
            return dest;
        }
        #endregion Soft border methods
    }
}
