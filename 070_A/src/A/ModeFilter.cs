/*
 * Replaces each sample, channel by channel, with the most common value in a square window around
 * it, reading from an unmodified copy of the image. Process copies the data once. For each row and
 * channel it builds a FrequencyList for the first column, then slides the window one column at a
 * time by removing the column that leaves and adding the one that enters. Window positions outside
 * rows B..F or columns A..E are clamped to the edge, so edge samples are counted more than once.
 */
using System;
using System.Resources;
using ImageGear.Core;

namespace A
{
    internal class ModeFilter:RectangleFilterBase
    {
        private Annotations.Model.AlignedDib dib;
        private FrequencyList histogram;

        private int radius; // must be at least 2

        public ModeFilter ( ImGearDIB image, int radius, IImGearRectangle rect ): base(image, rect)
        {
            dib = (Annotations.Model.AlignedDib) image;

            this.radius = radius;

            // Create insatance of the processing class
            if (!dib.Signed)
            {
                // Eight bits or fewer uses the byte-based lists, and anything wider uses the
                // 16-bit ones, matching FrequencyList's 256 or 65536 slots.
                if (dib.BitsPerChannel<=8)
                    histogram = new FrequencyListU8 ( dib );
                else histogram = new FrequencyListU16 ( dib );
            }
            else
            {
                if (dib.BitsPerChannel<=8)
                    histogram = new FrequencyListS8 ( dib );
                else histogram = new FrequencyListS16 ( dib );
            }
        }

        private void Process ( )
        {
            // check Radius
            if (radius<2) return;

            int row, column, channel, windowRow, windowColumn, target;

            // The histogram reads from the copy made next, so modes already written into the image
            // never feed later windows.
            int channels = dib.ChannelCount;  // - количество каналов в изображении

            // Create temporary image buffert
            Array buffer = Array.CreateInstance( dib.ImageData.GetType().GetElementType(), dib.ImageData.Length);
            // copy data from the image to the buffer
            System.Array.Copy ( dib.ImageData, 0 , buffer, 0, buffer.Length );

            // the copy is the source of the pixel values
            histogram.SetSource ( buffer );

            // Размер строки в пикселах 
            int stride = dib.GetRowStride ();

            // Запускаем обработку
            for( row=B; row<=F; row++)
                for( channel=0; channel<channels; channel++)
                {
                    target = dib.GetRowOffset ( row ) + channel;
                    // Each row and channel starts an empty histogram, which is filled in full at
                    // column A.
                    histogram.Reset ();

                    // The window spans 2*(radius/2) rows and columns, from -radius/2+1 to
                    // +radius/2 around the pixel. For example, radius 4 covers row-1..row+2, and
                    // radius 5 covers the same four rows.
                    int top = -radius/2+1+row;
                    int bottom = radius/2+row;
                    int left = -radius/2+1+A;
                    int right = radius/2+A;

                    for( column=A; column<=E; column++)
                    {
                        int removed;
                        int added;
                        // While left is at or before A, the first build counted column A several
                        // times, so removing A keeps the counts right. With radius 4 at column A,
                        // the window counts A twice (A-1 is clamped), then A+1 and A+2; the next
                        // column drops one A and adds A+3.
                        if ( left<=A) removed = A;
                        else removed = left-1;

                        if ( right>E) added = E;
                        else added=right;

                        for( windowRow=top; windowRow<=bottom; windowRow++)
                        {
                            int y;
                            if (windowRow<B) y = B;
                            else if (windowRow>F) y=F;
                            else y=windowRow;

                            if ( column==A)
                            {
                                for( windowColumn=left; windowColumn<=right; windowColumn++)
                                {
                                    int x;
                                    if (windowColumn<A) x=A;
                                    else if (windowColumn>E) x=E;
                                    else x=windowColumn;

                                    histogram.Increment ( y*stride + x*channels + channel );
                                }
                            }
                            else
                            { 
                                // For each window row, the leaving sample is decremented before
                                // the entering one is incremented, which slides the window one
                                // column to the right.
                                histogram.Decrement( y*stride + removed*channels + channel );
                                histogram.Increment( y*stride + added*channels + channel );
                            }
                        }

                        // Writes the value with the highest count, found just before the rear
                        // sentinel, into the image at target.
                        histogram.StoreMostFrequent ( target );

                        // target moves one pixel along the row and stays on the same channel.
                        target += channels;
                        left++;
                        right++;
                    }
                }
        }

        // Статический метод для обработки заданного изображения
        public static ImGearDIB GJ ( ImGearDIB image, int radius, IImGearRectangle rect )
        {
            // создаем инстанс класса обработки
            ModeFilter processor = new ModeFilter ( image, radius, rect );
            // запускаем обработку
            processor.Process ();
            // возвращаем обработанное изображение
            return image;
        }
    }
}
