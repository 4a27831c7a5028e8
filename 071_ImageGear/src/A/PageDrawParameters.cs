/*
 * Mutable bag of drawing settings: the target bitmap, clip rectangle and orientation given at
 * construction, plus byte, flag, pointer, byte-array and integer properties that callers read and
 * write. Q exposes the clip as given and has no setter, while the bitmap P and the orientation T
 * can be replaced later.
 */
namespace A
{
    using System;
    using ImageGear.Core;

    class PageDrawParameters : IPageDrawParameters
    {
        /// <summary>
        /// Other settings start at fixed defaults: V, W and X at 0, Y true, U a null pointer, Z
        /// null, AB 0 and BB 32.
        /// </summary>
        public PageDrawParameters(MBB bitmap, ImGearRectangle clip, ImGearOrientationModes orientation) {
            this.bitmap = bitmap;
            this.clip = clip;
            this.orientation = orientation;

            imageSize = default;
            physicalRes = default;
            logicalRes = default;
            interlace = true;
            ddbPointer = IntPtr.Zero;
            dibBytes = null;
            dibOffset = 0;
            dibLength = 32;
        }
        MBB bitmap;
        public MBB P { get { return bitmap; } set { bitmap = value; } }
        IImGearRectangle clip;
        IImGearRectangle rotatedClip;

        IImGearRectangle sourceImageSize;
        public IImGearRectangle Q { get { return clip; } }
        public IImGearRectangle R { get { return rotatedClip; } }
        public IImGearRectangle S { get { return sourceImageSize; } }

        ImGearOrientationModes orientation;
        public ImGearOrientationModes T { get { return orientation; } set { orientation = value; } }

        byte imageSize;
        byte physicalRes;
        byte logicalRes;
        bool interlace;
        public byte V { get { return imageSize; } set { imageSize = value; } }
        public byte W { get { return physicalRes; } set { physicalRes = value; } }
        public byte X { get { return logicalRes; } set { logicalRes = value; } }
        public bool Y { get { return interlace; } set { interlace = value; } }

        IntPtr ddbPointer;
        public IntPtr U { get { return ddbPointer; } set { ddbPointer = value; } }

        byte[] dibBytes;
        public byte[] Z { get { return dibBytes; } set { dibBytes = value; } }

        int dibOffset;
        int dibLength;
        public int AB { get { return dibOffset; } set { dibOffset = value; } }
        public int BB { get { return dibLength; } set { dibLength = value; } }
    }
}
