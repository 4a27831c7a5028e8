/*
 * Groups several small internal types. XCB, YCB and ZCB are read-only holders: a client with a URL
 * and attempt number, and two event-argument types carrying a success flag, one also with a
 * metering id and license info. ADB keeps a list of FCB clients under a lock, pruning, resetting
 * and waiting on them. CDB stores one of eight orientation modes, maps each mode to a 2x2 integer
 * BDB matrix, and applies a rotation or flip by multiplying matrices and mapping the product back
 * to a mode. PaletteTools sizes, builds, tests, inverts, resizes and reads palettes of RGB quads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using ImageGear.Core;

#pragma warning disable 1591
#pragma warning disable 1573

namespace A
{
    /// <summary>
    /// Immutable bundle of a client, the URL it targets and an attempt number; the setters are
    /// private, so the values are fixed once the constructor has run.
    /// </summary>
    internal class XCB
    {
        private FCB webClient;
        private String requestUrl;
        private Int32 attempt;
        public XCB(FCB client, String url, Int32 attemptNumber)
        {
            WebClient = client;
            RequestUrl = url;
            Attempt = attemptNumber;
        }
        public FCB WebClient
        {
            get { return webClient; }
            private set { webClient = value; }
        }
        public String RequestUrl
        {
            get { return requestUrl; }
            private set { requestUrl = value; }
        }
        public Int32 Attempt
        {
            get { return attempt; }
            private set { attempt = value; }
        }
    }
    /// <summary>
    /// Event arguments that carry only a success flag, fixed at construction.
    /// </summary>
    internal sealed class YCB : EventArgs
    {
        private Boolean successful;
        public YCB(Boolean successful)
        {
            Successful = successful;
        }
        public Boolean Successful
        {
            get { return this.successful; }
            private set { this.successful = value; }
        }
    }
    /// <summary>
    /// Event arguments that carry a success flag together with a metering id and license info, all
    /// fixed at construction.
    /// </summary>
    internal sealed class ZCB : EventArgs
    {
        private Boolean successful;
        private String meteringId;
        private FBB licenseInfo;
        public ZCB(Boolean successful, String meteringId, FBB licenseInfo)
        {
            Successful = successful;
            LicenseInfo = licenseInfo;
            MeteringId = meteringId;
        }
        public Boolean Successful
        {
            get { return this.successful; }
            private set { this.successful = value; }
        }
        public String MeteringId
        {
            get { return meteringId; }
            private set { meteringId = value; }
        }
        public FBB LicenseInfo
        {
            get { return licenseInfo; }
            private set { licenseInfo = value; }
        }
    }
    /// <summary>
    /// Keeps every FCB handed out by B in one list, which also serves as the lock object. B, C, D
    /// and E all lock it, so pruning, resetting, clearing and waiting never overlap.
    /// </summary>
    internal class ADB : OBB
    {
        private List<FCB> clients;

        public ADB()
        {
            clients = new List<FCB>();
        }

        /// <summary>
        /// Prunes the list before creating and adding the new client, so the list holds only
        /// entries whose C was true plus the one just returned. The caller gets an object that
        /// stays in the list and can be reached later by C and D.
        /// </summary>
        public FCB B()
        {
            lock (clients)
            {
                RemoveIdle();

                FCB client = new FCB();
                clients.Add(client);

                return client;
            }
        }

        /// <summary>
        /// Walks the list backwards so RemoveAt does not shift entries that have not been visited
        /// yet. Each client is locked while its C flag is read and F is called, and null entries
        /// are dropped. It must be called with the lock on clients already held, as B does.
        /// </summary>
        private void RemoveIdle()
        {
            for (Int32 i = clients.Count - 1; i >= 0; i--)
            {
                FCB client = clients[i];
                if (client != null)
                {
                    lock (client)
                    {
                        if (!client.C)
                        {
                            client.F();
                            clients.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    clients.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Calls D on each non-null client under that client's own lock, but leaves every entry in
        /// the list.
        /// </summary>
        public void C()
        {
            lock (clients)
            {
                foreach (FCB client in clients)
                {
                    if (client != null)
                    {
                        lock (client)
                        {
                            client.D();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls D and then F on each non-null client, then clears the list. Null entries are
        /// skipped and removed by the Clear.
        /// </summary>
        public void D()
        {
            lock (clients)
            {
                foreach (FCB client in clients)
                {
                    if (client != null)
                    {
                        lock (client)
                        {
                            client.D();
                            client.F();
                        }
                    }
                }

                clients.Clear();
            }
        }

        /// <summary>
        /// Polls every 10 ms until no client reports C as true, returning true at that moment or
        /// false once timeout milliseconds have passed. With a timeout of zero or less, the loop
        /// never runs and the result is false, even if nothing is busy. The lock on clients is held
        /// for the whole wait, so B, C and D block until this returns.
        /// </summary>
        public Boolean E(Int32 timeout)
        {
            lock (clients)
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                while (stopwatch.ElapsedMilliseconds < timeout)
                {
                    Boolean busy = false;
                    foreach (FCB client in clients)
                    {
                        if (client.C)
                        {
                            busy = true;
                            break;
                        }
                    }
                    if (busy)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
    /// <summary>
    /// A 2x2 integer matrix used by CDB to represent an orientation mode.
    /// </summary>
    internal struct BDB
    {
        /// <summary>
        /// Row-major layout: A and B form the first row, C and D the second.
        /// </summary>
        public Int32 A, B, C, D;

        public BDB(Int32 a, Int32 b, Int32 c, Int32 d)
        {
            this.A = a;
            this.B = b;
            this.C = c;
            this.D = d;
        }

        /// <summary>
        /// Ordinary matrix product left x right. For example, RightTopMatrix (0,-1,1,0) times
        /// itself gives (0*0 + -1*1, 0*-1 + -1*0, 1*0 + 0*1, 1*-1 + 0*0) = (-1,0,0,-1), which is
        /// BottomRightMatrix.
        /// </summary>
        public static BDB E(BDB left, BDB right)
        {
            return new BDB(
                left.A * right.A + left.B * right.C,
                left.A * right.B + left.B * right.D,
                left.C * right.A + left.D * right.C,
                left.C * right.B + left.D * right.D
            );
        }
    }

    /// <summary>
    /// Mutable orientation whose Value changes raise PropertyChanged. Rotate and Flip never edit
    /// the mode directly: they compose the current mode with a fixed operand through L and store
    /// the resulting mode.
    /// </summary>
    internal class CDB : INotifyPropertyChanged, IImGearOrientation
    {
        private PropertyChangedEventHandler propertyChanged;
        private ImGearOrientationModes mode;

        public CDB(ImGearOrientationModes initialMode)
        {
            mode = initialMode;
        }

        //! The matricies that correspond to each ImGearOrientationMode value.
        private static BDB TopLeftMatrix = new BDB(1, 0, 0, 1);  //!< TOP_LEFT
        private static BDB RightTopMatrix = new BDB(0, -1, 1, 0); //!< RIGHT_TOP
        private static BDB BottomRightMatrix = new BDB(-1, 0, 0, -1); //!< BOTTOM_RIGHT
        private static BDB LeftBottomMatrix = new BDB(0, 1, -1, 0); //!< LEFT_BOTTOM
        private static BDB TopRightMatrix = new BDB(1, 0, 0, -1); //!< TOP_RIGHT
        private static BDB BottomLeftMatrix = new BDB(-1, 0, 0, 1); //!< BOTTOM_LEFT
        private static BDB RightBottomMatrix = new BDB(0, 1, 1, 0); //!< RIGHT_BOTTOM
        private static BDB LeftTopMatrix = new BDB(0, -1, -1, 0); //!< LEFT_TOP

        /// <summary>
        /// The add and remove accessors use a compare-and-swap loop instead of a lock. If another
        /// thread replaced the delegate between the read and the exchange, CompareExchange returns
        /// the newer value and the combine or remove is retried against it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current, previous;
                current = this.propertyChanged;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(
                        previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined,
                        previous);
                } while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current, previous;
                current = this.propertyChanged;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Remove(
                        previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined,
                        previous);
                } while (current != previous);
            }
        }

        protected void OnPropertyChanged(String propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the mode actually differs. Assigning the
        /// same value, including a rotation or flip that lands on the current mode, raises nothing.
        /// </summary>
        public ImGearOrientationModes Value
        {
            get
            {
                return mode;
            }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// True for the four modes whose matrices sit on the anti-diagonal of the mirrored set
        /// (LEFT_TOP, RIGHT_BOTTOM) or on the diagonal with mixed signs (TOP_RIGHT, BOTTOM_LEFT),
        /// which are the mirrored modes.
        /// </summary>
        private Boolean Transposed
        {
            get
            {
                return mode == ImGearOrientationModes.LEFT_TOP ||
                    mode == ImGearOrientationModes.TOP_RIGHT ||
                    mode == ImGearOrientationModes.RIGHT_BOTTOM ||
                    mode == ImGearOrientationModes.BOTTOM_LEFT;
            }
        }

        /// <summary>
        /// True for the four modes whose matrices have zeros on the main diagonal, meaning the axes
        /// are swapped.
        /// </summary>
        private Boolean Rotated
        {
            get
            {
                return mode == ImGearOrientationModes.LEFT_TOP ||
                    mode == ImGearOrientationModes.RIGHT_TOP ||
                    mode == ImGearOrientationModes.RIGHT_BOTTOM ||
                    mode == ImGearOrientationModes.LEFT_BOTTOM;
            }
        }


        /// <summary>
        /// Right-multiplies the current matrix by a quarter-turn or half-turn matrix. From
        /// TOP_LEFT, VALUE_90 gives identity x RightTop = RIGHT_TOP; from TOP_RIGHT, the transposed
        /// branch uses LeftBottom instead, and (1,0,0,-1) x (0,1,-1,0) = (0,1,1,0) = RIGHT_BOTTOM.
        /// VALUE_0 and unknown values leave the mode unchanged.
        /// </summary>
        public void Rotate(ImGearRotationValues rotationValue)
        {
            switch (rotationValue)
            {
                case ImGearRotationValues.VALUE_90:
                    if (Transposed)
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM)).Value;
                    }
                    else
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP)).Value;
                    }
                    break;
                case ImGearRotationValues.VALUE_180:
                    Value = L(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_RIGHT)).Value;
                    break;
                case ImGearRotationValues.VALUE_270:
                    if (Transposed)
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.RIGHT_TOP)).Value;
                    }
                    else
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.LEFT_BOTTOM)).Value;
                    }
                    break;
                case ImGearRotationValues.VALUE_0:
                default:
                    break;
            }
        }

        /// <summary>
        /// Composes the current matrix with a one-axis mirror matrix. For modes with swapped axes
        /// (Rotated), HORIZONTAL and VERTICAL exchange their operands, because after the swap the
        /// other matrix mirrors the intended axis. Unknown flip values change nothing.
        /// </summary>
        public void Flip(ImGearFlipModes flipMode)
        {
            switch (flipMode)
            {
                case ImGearFlipModes.HORIZONTAL:
                    if (Rotated)
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
                    }
                    else
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
                    }
                    break;
                case ImGearFlipModes.VERTICAL:
                    if (Rotated)
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT)).Value;
                    }
                    else
                    {
                        Value = L(this, new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT)).Value;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets to the identity orientation, raising PropertyChanged only if the mode was
        /// different.
        /// </summary>
        public void SetToDefault()
        {
            Value = ImGearOrientationModes.TOP_LEFT;
        }


        #region Composition Function
        //! Generate a composite ImGearOrientation from first and second by using the first matrix on the second matrix.
        /*!
            \param first The first operand ImGearOrientation whos matrix is used first
            \param second The second operand ImGearOrientation whos matrix is used second
        */
        public static ImGearOrientation L(IImGearOrientation first, IImGearOrientation second)
        {
            // The result is a new ImGearOrientation rather than this object, so callers such as
            // Rotate copy its Value back. Unknown modes on either side reach the error path in
            // ToMatrix.
            BDB firstMatrix = ToMatrix(first.Value);
            BDB secondMatrix = ToMatrix(second.Value);
            BDB product = BDB.E(firstMatrix, secondMatrix);
            ImGearOrientation result = new ImGearOrientation();
            result.Value = ToMode(product);
            return result;
        }
        #endregion

        /// <summary>
        /// Same product as the interface overload, for callers that hold bare mode values instead
        /// of orientation objects.
        /// </summary>
        internal static ImGearOrientation L(ImGearOrientationModes first, ImGearOrientationModes second)
        {
            BDB firstMatrix = ToMatrix(first);
            BDB secondMatrix = ToMatrix(second);
            BDB product = BDB.E(firstMatrix, secondMatrix);
            ImGearOrientation result = new ImGearOrientation();
            result.Value = ToMode(product);
            return result;
        }


        #region ImGearOrientationModes to ImGearRotationValues Transform

        //! Transform an ImGearOrientationMode value into it's corresponding ImGearRotationValue.
        internal static ImGearRotationValues M(ImGearOrientationModes mode)
        {
            // Any mode outside the eight cases falls through with VALUE_0 from this initial value.
            // Mirrored modes map to the rotation part of their matrix: LEFT_TOP gives 270,
            // RIGHT_BOTTOM gives 90, and TOP_RIGHT and BOTTOM_LEFT give 0.
            ImGearRotationValues rotation = ImGearRotationValues.VALUE_0;
            switch (mode)
            {
                case ImGearOrientationModes.TOP_LEFT: rotation = ImGearRotationValues.VALUE_0; break;
                case ImGearOrientationModes.RIGHT_TOP: rotation = ImGearRotationValues.VALUE_90; break;
                case ImGearOrientationModes.BOTTOM_RIGHT: rotation = ImGearRotationValues.VALUE_180; break;
                case ImGearOrientationModes.LEFT_BOTTOM: rotation = ImGearRotationValues.VALUE_270; break;
                case ImGearOrientationModes.LEFT_TOP: rotation = ImGearRotationValues.VALUE_270; break;
                case ImGearOrientationModes.RIGHT_BOTTOM: rotation = ImGearRotationValues.VALUE_90; break;
                case ImGearOrientationModes.TOP_RIGHT: rotation = ImGearRotationValues.VALUE_0; break;
                case ImGearOrientationModes.BOTTOM_LEFT: rotation = ImGearRotationValues.VALUE_0; break;
            }
            return rotation;
        }
        #endregion


        #region ImGearOrientationModes to Matrix Transform
        //! Transform an ImGearOrientationMode value into it's corresponding matrix.
        /*!
            \param mode The ImGearOrientationMode to transform
            \returns The matrix of the associated mode
        */
        private static BDB ToMatrix(ImGearOrientationModes mode)
        {
            switch (mode)
            {
                case ImGearOrientationModes.TOP_LEFT: return TopLeftMatrix;
                case ImGearOrientationModes.RIGHT_TOP: return RightTopMatrix;
                case ImGearOrientationModes.BOTTOM_RIGHT: return BottomRightMatrix;
                case ImGearOrientationModes.LEFT_BOTTOM: return LeftBottomMatrix;
                case ImGearOrientationModes.TOP_RIGHT: return TopRightMatrix;
                case ImGearOrientationModes.BOTTOM_LEFT: return BottomLeftMatrix;
                case ImGearOrientationModes.RIGHT_BOTTOM: return RightBottomMatrix;
                case ImGearOrientationModes.LEFT_TOP: return LeftTopMatrix;
            }
            // Reached only for a value outside the eight modes, and passes that value in the
            // error. The following return supplies the identity matrix only if ThrowError returns.
            ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, "INVALID ImGearOrientationMode VALUE", (Int32)mode);
            return TopLeftMatrix;
        }
        #endregion


        #region Comparison Function
        //! Calculate the corresponding ImGearOrientationMode from a given matrix.
        /*!
            \param matrix The matrix to change into it's corresponding ImGearOrientationMode.
        */
        private static ImGearOrientationModes ToMode(BDB matrix)
        {
            // The eight matrices are all the 2x2 signed permutation matrices, and a product of two
            // of them is again one of them, so results from BDB.E on known modes always match one
            // of these checks. Equals on the struct compares the four fields by value.
            if (matrix.Equals(TopLeftMatrix))
                return ImGearOrientationModes.TOP_LEFT;
            if (matrix.Equals(RightTopMatrix))
                return ImGearOrientationModes.RIGHT_TOP;
            if (matrix.Equals(BottomRightMatrix))
                return ImGearOrientationModes.BOTTOM_RIGHT;
            if (matrix.Equals(LeftBottomMatrix))
                return ImGearOrientationModes.LEFT_BOTTOM;
            if (matrix.Equals(TopRightMatrix))
                return ImGearOrientationModes.TOP_RIGHT;
            if (matrix.Equals(BottomLeftMatrix))
                return ImGearOrientationModes.BOTTOM_LEFT;
            if (matrix.Equals(RightBottomMatrix))
                return ImGearOrientationModes.RIGHT_BOTTOM;
            if (matrix.Equals(LeftTopMatrix))
                return ImGearOrientationModes.LEFT_TOP;
            // Reached only for a matrix outside the eight, which products of known modes cannot
            // produce.
            ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE, "INVALID ImGearOrientationMode VALUE");
            return ImGearOrientationModes.TOP_LEFT;
        }
        #endregion
    }

    /// <summary>
    /// Static helpers with a private constructor, so the class is never instantiated.
    /// </summary>
    internal sealed class PaletteTools
    {
        private PaletteTools() { }

        /// <summary>
        /// E, F, G and H reject palettes shorter than this, so a single-entry palette never counts
        /// as a ramp.
        /// </summary>
        private static readonly Int32 MinPaletteLength = 2;
        //! The number of bytes that an ImGearRGBQuad takes up.
        public static readonly Int32 B = 4;

        // Number of palette entries for a bit depth:
        // [1] -> 2, [2] -> 4, [4] -> 16, [8] -> 256; 0 above 8 bits.
        public static Int32 C(Int32 bitDepth)
        {
            if (bitDepth > 8)
            {
                return 0;
            }
            return 1 << bitDepth;
        }


        #region Checkers/Updaters
        //! Check two RGB quad values to verify that the first is less than or equal to the second.
        /*!
            \param first The first ImGearRGBQuad value.
            \param second The second ImGearRGBQuad value.
            \returns True if the first is less than or equal to the second, false if not.
        */
        public static Boolean D(IImGearRGBQuad first, IImGearRGBQuad second)
        {
            // Compares channel by channel, so it is not a total order: red 10 with green 20 and
            // red 20 with green 10 each fail against the other.
            return (first.Red <= second.Red && first.Green <= second.Green && first.Blue <= second.Blue);
        }

        //! Check if a palette is in gray-scale and only goes up in value.
        /*!
            \param palette The palette to check.
            \returns True if the palette is up gray-scale.
        */
        public static Boolean E(ImGearRGBQuad[] palette)
        {
            // Checks that every entry is gray and that each step goes up or stays equal on all
            // three channels. The loop checks IsGray only from index 1 on, so the return covers
            // entry 0.
            if (palette == null || MinPaletteLength > palette.Length)
                return false;
            for (Int32 i = 1; i < palette.Length; i++)
	        {
                if (!D(palette[i - 1], palette[i]) || palette[i].IsGray() == false)
	            {
                    return false;
	            }
	        }
            return (palette[0].IsGray());
        }

        //! Check if a palette is in inverse gray-scale and only goes up in value.
        /*!
            \param palette The palette to check.
            \returns True if the palette is up inverse gray-scale.
        */
        public static Boolean F(ImGearRGBQuad[] palette)
        {
            // Mirror of E with the comparison reversed, so each entry must be less than or equal
            // to the one before it; entry 0 is checked for gray by the return.
            if (palette == null || MinPaletteLength > palette.Length)
                return false;
            for (Int32 i = 1; i < palette.Length; i++)
            {
                if (!D(palette[i], palette[i - 1]) || palette[i].IsGray() == false)
                {
                    return false;
                }
            }
            return (palette[0].IsGray());
        }

        //! Check if a palette is an evenly spaced gray-scale ramp.
        public static Boolean G(ImGearRGBQuad[] palette)
        {
            // Requires an exact ramp rather than just a rising one: each entry must be gray, and
            // its Red must equal the rounded value that index i takes when 0..maxValue is spread
            // over 0..255.
            if (palette == null || MinPaletteLength > palette.Length)
                return false;

            // Counts the bits needed for the highest index. For length 16, i starts at 7 and goes
            // 7, 3, 1, giving bits 4; for length 256 it runs seven times, giving bits 8; for
            // length 2 it does not run, leaving bits 1.
            Int32 bits = 1;
            for (Int32 i = (palette.Length - 1) >> 1; i > 0; i >>= 1)
            {
                bits++;
            }

            // Adding half before dividing rounds to nearest instead of truncating. The zero check
            // guards the later division.
            Int32 maxValue = (Int32)App.ByteConversion.MathUtil.BITMASK[bits];
            Int32 half = maxValue / 2;
            if (maxValue == 0)
                return false;

            for (Int32 i = 0; i < palette.Length; i++)
            {
                if (palette[i].IsGray() == false)
                    return false;
                // Only Red is compared with the ramp value; Green and Blue are covered only by the
                // IsGray test on the line above.
                if (((Byte)((i * 0xff + half) / maxValue)) != palette[i].Red)
                    return false;
            }
            return true;
        }

        //! Check if a palette is an evenly spaced inverted gray-scale ramp.
        public static Boolean H(ImGearRGBQuad[] palette)
        {
            // Same test as G, except entry i is compared with the ramp value of index
            // palette.Length - 1 - i, so the ramp runs from bright down to dark.
            if (palette == null || MinPaletteLength > palette.Length)
                return false;

            Int32 bits = 1;
            for (Int32 i = (palette.Length - 1) >> 1; i > 0; i >>= 1)
            {
                bits++;
            }

            Int32 maxValue = (Int32)App.ByteConversion.MathUtil.BITMASK[bits];
            Int32 half = maxValue / 2;
            if (maxValue == 0)
                return false;

            for (Int32 i = 0; i < palette.Length; i++)
            {
                if (palette[i].IsGray() == false)
                    return false;
                if (((Byte)(((palette.Length - 1 - i) * 0xff + half) / maxValue)) != palette[i].Red)
                    return false;
            }
            return true;
        }
        #endregion

        #region Palette Builders
        //! Create a new empty palette.
        /*!
            \param bitDepth The bit depth the palette is sized for.
            \returns The new empty palette.
        */
        public static ImGearRGBQuad[] I(Int32 bitDepth)
        {
            // Entries are left at their default value; above 8 bits the array is empty.
            return new ImGearRGBQuad[PaletteTools.C(bitDepth)];
        }
        //! Create a new grey-scale non-inverted palette.
        /*!
            \param bitDepth The bit depth the palette is sized for.
            \returns The new grey-scale non-inverted palette.
        */
        public static ImGearRGBQuad[] J(Int32 bitDepth)
        {
            // Fills Red, Green and Blue with the same value, rising with the index and rounded by
            // the BITROUND entry before dividing by the BITMASK entry for the bit depth.
            ImGearRGBQuad[] palette = I(bitDepth);

            Int32 denominator = (Int32)App.ByteConversion.MathUtil.BITMASK[bitDepth];
            Int32 rounding = (Int32)App.ByteConversion.MathUtil.BITROUND[bitDepth];
            Int32 index = palette.Length;
            // The post-decrement visits index Length-1 down to 0 and stops after 0; an empty
            // palette skips the loop.
            while (index-- != 0)
            {
                palette[index].Blue =
                    palette[index].Green =
                    palette[index].Red = (Byte)((index * 0xff + rounding) / denominator);
            }
            return palette;
        }

        //! Create a new grey-scale inverted palette.
        /*!
            \param bitDepth The bit depth the palette is sized for.
            \returns The new grey-scale inverted palette.
        */
        public static ImGearRGBQuad[] K(Int32 bitDepth)
        {
            // Same fill as J, but each value is subtracted from 255, so index 0 is the brightest
            // entry.
            ImGearRGBQuad[] palette = I(bitDepth);
            Int32 denominator = (Int32)App.ByteConversion.MathUtil.BITMASK[bitDepth];
            Int32 rounding = (Int32)App.ByteConversion.MathUtil.BITROUND[bitDepth];
            Int32 index = palette.Length;
            while (index-- != 0)
            {
                palette[index].Blue =
                    palette[index].Green =
                    palette[index].Red = (Byte)(0xff - ((index * 0xff + rounding) / denominator));
            }
            return palette;
        }
        #endregion

        /// <summary>
        /// Inverts each color channel in place, leaving Reserved untouched. The palette must not be
        /// null.
        /// </summary>
        public static void L(ImGearRGBQuad[] palette)
        {
            for (Int32 i = 0; i < palette.Length; i++)
            {
                palette[i].Red = (Byte)(0xff - palette[i].Red);
                palette[i].Blue = (Byte)(0xff - palette[i].Blue);
                palette[i].Green = (Byte)(0xff - palette[i].Green);
            }
        }
        #region Scaling Functions
        //! Modify a palette's size, either by increasing or decreasing it.
        /*!
            \param palette The original palette.
            \param bitDepth The bit depth the resized palette is sized for.
            \returns The resized palette.
        */
        public static ImGearRGBQuad[] M(ImGearRGBQuad[] palette, Int32 bitDepth)
        {
            // Resamples into a new palette sized for bitDepth: each target index is scaled from
            // the target range onto 0..lastIndex of the source with rounding, and that source
            // entry is copied. The source must have at least one entry, and the sizes of the
            // BITMASK and BITROUND entries decide which source indices are chosen.
            ImGearRGBQuad[] result = I(bitDepth);

            Int32 denominator = (Int32)App.ByteConversion.MathUtil.BITMASK[bitDepth];
            Int32 rounding = (Int32)App.ByteConversion.MathUtil.BITROUND[bitDepth];
            Int32 lastIndex = palette.Length - 1;
            Int32 index = result.Length;
            while (index-- != 0)
            {
                Int32 sourceIndex = (rounding + index * lastIndex) / denominator;
                result[index] = palette[sourceIndex];
            }
            return result;
        }

        /// <summary>
        /// Keeps entries by position instead of resampling: the leading entries are copied, extra
        /// source entries are dropped, and extra target entries keep their default value.
        /// </summary>
        public static ImGearRGBQuad[] N(ImGearRGBQuad[] palette, Int32 bitDepth)
        {
            ImGearRGBQuad[] result = I(bitDepth);
            Array.Copy(palette, 0, result, 0, Math.Min(palette.Length, result.Length));
            return result;
        }
        #endregion
        /// <summary>
        /// Reads one quad stored as four bytes in Blue, Green, Red, Reserved order starting at
        /// offset; data needs at least offset + 4 bytes.
        /// </summary>
        public static void O(ref ImGearRGBQuad quad, Byte[] data, Int32 offset)
        {
            quad.Blue    = data[offset + 0];
            quad.Green   = data[offset + 1];
            quad.Red     = data[offset + 2];
            quad.Reserved = data[offset + 3];
        }
        /// <summary>
        /// Reads palette.Length consecutive quads, advancing B (4) bytes per entry, so data must
        /// hold palette.Length * 4 bytes from offset. offset is a by-value parameter, so the
        /// caller's value does not move.
        /// </summary>
        public static void O(ImGearRGBQuad[] palette, Byte[] data, Int32 offset)
        {
            Int32 index = 0;
            while (index < palette.Length)
            {
                O(ref palette[index], data, offset);
                index++;
                offset += PaletteTools.B;
            }
        }
    }
}
