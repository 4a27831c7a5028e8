/*
 * Finds the connected set of pixels around a seed that a checker accepts, and returns it as an ROI
 * mask cropped to its bounding box. FindRegion prepares a FillInfo holding the visited grid, image
 * bounds, bounding box and checker, then FloodFill runs a scanline fill. Each span is widened
 * along its row, then unvisited accepted pixels are sought in the row ahead and in the parts of
 * the row behind outside the parent span. Instead of recursing, the current span is pushed on the
 * SpanStack when a child is found and popped when the child is done. The visited grid, marking the
 * seed and every accepted pixel reached, becomes the mask.
 */
namespace A
{
   using System;
   using System.Collections;
   using ImageGear.Core;
   using ImageGear.Processing;

   internal class RegionFinder
   {
      public RegionFinder() { }

      /// <summary>
      /// One frame of the fill. X and Y are the start pixel, and Dir (+1 or -1) selects the row
      /// treated as ahead. ParentLeft and ParentRight are the spawning span's extent, Resume is the
      /// stage the parent continues in, and Left and Right are the extent after widening.
      /// </summary>
      private struct Span
      {
         public int X;
         public int Y;
         public int Dir;
         public int ParentLeft;
         public int ParentRight;
         public int Resume;
         public int Left;
         public int Right;

         public Span(int x, int y, int dir, int parentLeft, int parentRight, int resume)
         {
            X = x;
            Y = y;
            Dir = dir;
            ParentLeft = parentLeft;
            ParentRight = parentRight;
            Resume = resume;
            Left = Right = 0;
         }
      }

      /// <summary>
      /// State shared across one fill; IsPixelOutOfRange reads a pixel into _pixel and asks the
      /// checker.
      /// </summary>
      private class FillInfo
      {
         public bool[,] Visited;

         public int min_x, min_y;
         public int max_x, max_y;

         public int upbound_x, upbound_y;
         public int lowbound_x, lowbound_y;

         public IImGearPixelChecker PixelChecker;
         public SpanStack _points;

         private ImGearDIB source;
         private ImGearPixel _pixel;
         private byte[] _source_byte;
         private short[] _source_word;
         private int[] _source_int;

         private byte[] _maska_byte;
         private short[] _maska_word;
         private int[] _maska_int;

         public FillInfo(ImGearDIB source)
         {
            this.source = source;
            _pixel = new ImGearPixel(this.source.ChannelCount, this.source.BitsPerChannel);
            _source_byte = null;
            _source_word = null;
            _source_int = null;

            _maska_byte = null;
            _maska_word = null;
            _maska_int = null;

            // Typed views are chosen once by BitsPerChannel, so each read needs no further casts;
            // other depths leave them null.
            switch (this.source.BitsPerChannel)
            {
               case 8:
                  _source_byte = (byte[])_pixel.A;
                  _maska_byte = (byte[])((Annotations.Model.AlignedDib)this.source).ImageData;
                  break;

               case 16:
                  _source_word = (short[])_pixel.A;
                  _maska_word = (short[])((Annotations.Model.AlignedDib)this.source).ImageData;
                  break;

               case 32:
                  _source_int = (int[])_pixel.A;
                  _maska_int = (int[])((Annotations.Model.AlignedDib)this.source).ImageData;
                  break;
            }
         }



         /// <summary>
         /// Returns the checker's answer for (x, y); true means the pixel is outside the region and
         /// stops the fill there.
         /// </summary>
         public bool IsPixelOutOfRange(int x, int y)
         {
            int iChCnt = this.source.ChannelCount;

            if (this.source is Annotations.Model.DibBitmap)
            {
               // A DibBitmap source supplies one value, placed in channel 0.
               _pixel[0] = ((Annotations.Model.DibBitmap)this.source).GetValue(x, y);
            }
            else
            {
               // Interleaved layout: row offset plus x times the channel count.
               int i = ((Annotations.Model.AlignedDib)this.source).GetRowOffset(y) + (x * iChCnt);

               switch (this.source.BitsPerChannel)
               {
                  case 8:
                     for (int iCh = 0; iCh < iChCnt; iCh++)
                        _source_byte[iCh] = _maska_byte[iCh + i];
                     break;

                  case 16:
                     for (int iCh = 0; iCh < iChCnt; iCh++)
                        _pixel[iCh] = _maska_word[iCh + i];
                     break;

                  case 32:
                     for (int iCh = 0; iCh < iChCnt; iCh++)
                        _source_int[iCh] = _maska_int[iCh + i];
                     break;

               }
            }

            return PixelChecker.CheckPixel(_pixel);
         }
      }

      private static void FloodFill(ref FillInfo info, int x0, int y0)
      {
         int i = 0;
         int nLevel = 0;
         int stage = 0;
         bool newSpan = true;

         // Seed span: direction +1, a parent extent of just the seed column, and resume stage 0.
         Span ss1 = new Span(x0, y0, 1, x0, x0, 0);

         while (true)
         {
            if (newSpan)
            {
               ss1.Left = ss1.X;
               ss1.Right = ss1.X;
               // The start pixel is marked without asking the checker, so the seed always ends up
               // in the mask.
               info.Visited[ss1.Y, ss1.X] = true;

               // Left and Right stop on the first pixel that is out of bounds, already visited or
               // rejected, so afterwards they lie one past each end of the span.
               while (--ss1.Left >= info.lowbound_x
                  && !info.Visited[ss1.Y, ss1.Left]
                  && !info.IsPixelOutOfRange(ss1.Left, ss1.Y))
               {
                  info.Visited[ss1.Y, ss1.Left] = true;
               }

               while (++ss1.Right < info.upbound_x
                  && !info.Visited[ss1.Y, ss1.Right]
                  && !info.IsPixelOutOfRange(ss1.Right, ss1.Y))
               {
                  info.Visited[ss1.Y, ss1.Right] = true;
               }

               // The bounding box uses the span's real ends, Left + 1 and Right - 1.
               if (ss1.Left + 1 < info.min_x) info.min_x = ss1.Left + 1;
               if (ss1.Right - 1 > info.max_x) info.max_x = ss1.Right - 1;
               if (ss1.Y < info.min_y) info.min_y = ss1.Y;
               if (ss1.Y > info.max_y) info.max_y = ss1.Y;

               // Only a stop at the image edge is pulled back inside. Otherwise Left and Right
               // keep the neighbouring column, so the adjacent rows are scanned one column wider
               // than the span and diagonal neighbours join the region.
               if (ss1.Left < info.lowbound_x) ss1.Left++;
               if (ss1.Right >= info.upbound_x) ss1.Right--;

               i = ss1.Left;
               stage = 0;
               newSpan = false;
            }

            bool found = false;

            // i holds the scan position across passes of the loop, so after a child returns, the
            // same stage continues where it left off.
            if (stage == 0)
            {
               // row ahead in the current direction
               nLevel = ss1.Y + ss1.Dir;
               if (nLevel >= info.lowbound_y && nLevel < info.upbound_y)
               {
                  for (; i <= ss1.Right; i++)
                  {
                     if (!info.Visited[nLevel, i]
                        && !info.IsPixelOutOfRange(i, nLevel))
                     {
                        found = true;
                        break;
                     }
                  }
               } // if

               if (!found)
               {
                  i = ss1.Left;
                  stage = 1;
               }
            }

            // The row behind is the parent's row, and the parent span already covers ParentLeft to
            // ParentRight there, so only the overhang on each side is scanned.
            if (!found && stage == 1)
            {
               // row behind, left of the parent span
               nLevel = ss1.Y - ss1.Dir;
               if (nLevel >= info.lowbound_y && nLevel < info.upbound_y)
               {
                  for (; i <= ss1.ParentLeft; i++)
                  {
                     if (!info.Visited[nLevel, i]
                        && !info.IsPixelOutOfRange(i, nLevel))
                     {
                        found = true;
                        break;
                     }
                  }
               } // if

               if (!found)
               {
                  i = ss1.ParentRight;
                  stage = 2;
               }
            }

            if (!found && stage == 2)
            {
               // row behind, right of the parent span
               nLevel = ss1.Y - ss1.Dir;
               if (nLevel >= info.lowbound_y && nLevel < info.upbound_y)
               {
                  for (; i <= ss1.Right; i++)
                  {
                     if (!info.Visited[nLevel, i]
                        && !info.IsPixelOutOfRange(i, nLevel))
                     {
                        found = true;
                        break;
                     }
                  }
               } // if
            }

            // The current span is pushed as a boxed copy before ss1 becomes the child, so the
            // changes below leave the saved parent intact. A child found behind reverses Dir, so
            // its row ahead points away from this span.
            if (found)
            {
               info._points.PushSpan(ss1);
               ss1.X = i;
               ss1.Y = nLevel;
               if (stage != 0)
                  ss1.Dir = -ss1.Dir;
               ss1.ParentLeft = ss1.Left;
               ss1.ParentRight = ss1.Right;
               ss1.Resume = stage;
               newSpan = true;
               continue;
            }

            // An empty stack means the seed span is finished and the fill is complete.
            if (info._points.Count <= 0) // stack empty
               break;

            // The parent resumes just past the child's Right, in the stage recorded as the child's
            // Resume. newSpan stays false, so the popped parent is not widened again.
            i = ss1.Right + 1;
            stage = ss1.Resume;
            ss1 = info._points.PopSpan();
         }  // while
      } // FloodFill


      /// <summary>
      /// Find a region with continuous pixel values.
      /// </summary>
      public static ImGearROIMask FindRegion(ImGearDIB source, ImGearPoint p, IImGearPixelChecker pixelChecker)
      {
         // The grid is indexed [y, x] and becomes FillInfo.Visited, so after the fill it holds the
         // region.
         bool[,] pixelMask = new bool[source.Height, source.Width];
         Array.Clear(pixelMask, 0, pixelMask.Length);

         FillInfo info = new FillInfo(source);
         info.Visited = pixelMask;
         // The bounding box starts at the seed, and the bounds cover the whole image.
         info.min_x = p.X;
         info.min_y = p.Y;
         info.max_x = p.X;
         info.max_y = p.Y;
         info.lowbound_x = 0;
         info.lowbound_y = 0;
         info.upbound_x = source.Width;
         info.upbound_y = source.Height;
         info.PixelChecker = pixelChecker;
         info._points = new SpanStack();

         FloodFill(ref info, p.X, p.Y);

         // Extents are inclusive: min_x 5 and max_x 9 give a width of 5.
         int w = info.max_x - info.min_x + 1;
         int h = info.max_y - info.min_y + 1;

         Annotations.Model.DibBitmap mask = ImGearROIMask.CreateFromBoolGrid(w, h, pixelMask, info.min_x, info.min_y);

         return new ImGearROIMask(info.min_x, info.min_y, ImGearRasterPage.CreateFromDIB(mask));
      } // FindRegion(...)

      // ==========================================================

      private class SpanStack : ArrayList
      {
         public SpanStack() : base() { }

         public void PushPoint(int x, int y)
         {
            this.Add(new ImGearPoint(x, y));
         }

         /// <summary>
         /// Span is a struct, so Add stores a boxed copy; pushes and pops both work at the end of
         /// the list, last in, first out.
         /// </summary>
         public void PushSpan(Span s)
         {
            int nPos = this.Add(s);
         }

         public ImGearPoint PopPoint()
         {
            ImGearPoint p = (ImGearPoint)this[this.Count - 1];
            this.RemoveAt(this.Count - 1);
            return p;
         }

         /// <summary>
         /// Unboxes and removes the last entry; FloodFill checks Count before calling it.
         /// </summary>
         public Span PopSpan()
         {
            Span s = (Span)this[this.Count - 1];
            this.RemoveAt(this.Count - 1);
            return s;
         }



      } // SpanStack

   } // RegionFinder
} // A
