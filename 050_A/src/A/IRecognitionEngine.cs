/*
 * Contract that passes image pixel buffers, with their size and row stride, to a recognition
 * engine; E returns the result.
 */
using System;

namespace A
{
    internal interface IRecognitionEngine
    {
        void C(IntPtr handle, Int32 width, Int32 height, Byte[] data, Int32 stride);
        void D(IntPtr handle, Int32 left, Int32 top, Int32 width, Int32 height, Int32 bitsPerPixel, Byte[] data, Int32 stride);
        void Dispose();
        RecognitionResult E();
    }
}
