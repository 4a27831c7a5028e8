/*
 * Provides internal helpers for the annotation control: the drag rectangle drawn during selection,
 * the select and resize interaction states, AnnotatorBase, which owns the current state and the
 * mark-controller registrations, a cardinal-spline-to-Bezier converter that builds a WPF Path, a
 * TextBox that can block clipboard commands, and decoding of an embedded string table.
 * AnnotatorBase forwards mouse events to its current state object only after checking that a
 * display manager and either an image or an internal ART page exist. EndInteractionMode,
 * ArtScrollSelectMode and ArtSelectMarkMode call OnExit on the old state before replacing it.
 * ReferenceResource's static constructor reads a manifest resource through Decrypter.Decrypt, and
 * GetString then reads length-prefixed UTF-16 strings from the resulting byte array. Decrypter
 * keeps two static MemoryStreams that every call shares, guarded by a single lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using A;
// the annotator of this generation's states is the annotator view, AnnotatorView
using ImGearAnnotator = A.AnnotatorView;

namespace ImageGear.Windows.Controls
{    
    /// <summary>
    /// Draws the selection rectangle on a private canvas that is attached to the annotator's
    /// AnnotationPanel while a drag is in progress and detached when it ends. Each instance owns
    /// one canvas, so OnMove and OnEnd must be called on the same instance for the canvas to be
    /// removed again.
    /// </summary>
    internal class AnnotatorDrawingUtility
    {
        //class variables

        #region Variables

        Style m_Style;

        /// <summary>
        /// Canvas to draw selection rectangle on when the user selects marks with a rectangle.
        /// Our own custom canvas not used by m_ImGearAnnotator to handle drawing in progress
        /// more easily.
        /// </summary>
        Canvas m_TempCanvas = new Canvas();

        #endregion        
       

        public AnnotatorDrawingUtility(Style pStyle)
        {
            // The style is applied to every rectangle that drawRectangle creates.
            this.m_Style = pStyle;
        }

        /// <summary>
        /// Called on each drag update with the start point and the current point. It does nothing
        /// when the annotator or its AnnotationPanel is null.
        /// </summary>
        public void OnMove(ImGearAnnotator pImGearAnnotator, ImGearPoint[] points)
        {
            if (pImGearAnnotator != null && pImGearAnnotator.AnnotationPanel != null)
            {
                //Add Canvas to Annotator visual children
                if (!pImGearAnnotator.AnnotationPanel.Children.Contains(m_TempCanvas))
                {
                    // The Contains check lets OnMove run many times per drag while adding the
                    // canvas to the panel only once.
                    pImGearAnnotator.AnnotationPanel.Children.Add(m_TempCanvas);
                }

                // Clearing first keeps a single rectangle on the canvas. Without it, every move
                // would leave the previous rectangle behind.
                m_TempCanvas.Children.Clear();                
                drawRectangle(points);                
            }
        }

        /// <summary>
        /// Empties the canvas and detaches it from the panel, so the next OnMove starts from a
        /// clean canvas and attaches it again.
        /// </summary>
        public void OnEnd(ImGearAnnotator pImGearAnnotator)
        {
            if (pImGearAnnotator != null && pImGearAnnotator.AnnotationPanel != null)
            {
                m_TempCanvas.Children.Clear();
                //Remove Canvas from Annotator visual children
                pImGearAnnotator.AnnotationPanel.Children.Remove(m_TempCanvas);
            }
        }

        #region Private Methods

        /// <summary>
        /// points[0] and points[1] are opposite corners in either order. Min gives the top-left
        /// corner, and Abs plus one gives a size that covers both end pixels. For example, corners
        /// (10,20) and (4,25) give left 4, top 20, width 7 and height 6. With fewer than two points
        /// nothing is drawn.
        /// </summary>
        private void drawRectangle(ImGearPoint[] points)
        {
            if (points.Length > 1)
            {
                Rectangle rectangle = new Rectangle();
                // Turning off hit testing keeps the rectangle from taking mouse input away from
                // the elements beneath it during the drag.
                rectangle.IsHitTestVisible = false;
                Canvas.SetLeft(rectangle, Math.Min(points[0].X, points[1].X));
                Canvas.SetTop(rectangle, Math.Min(points[0].Y, points[1].Y));
                rectangle.Width = Math.Abs(points[1].X - points[0].X) + 1;
                rectangle.Height = Math.Abs(points[1].Y - points[0].Y) + 1;                
                rectangle.Style = m_Style;
                m_TempCanvas.Children.Add(rectangle);
            }
        }
       

        #endregion
    }
    
    /// <summary>
    /// Interaction state for selecting marks with a box. While dragging it shows the rectangle, and
    /// on release it adds to the selection every mark on the page whose bounds lie entirely inside
    /// the box, then removes the rectangle.
    /// </summary>
    internal class AnnotatorSelectMarkState : AnnotatorStateBase
    {       
        private AnnotatorDrawingUtility m_AnnotatorDrawingUtility;        

        public AnnotatorSelectMarkState(AnnotatorBase pAnnotator, ImGearARTPage pPage)
            : base(pAnnotator, pPage)
        {
            // The drawing utility is created once per state, with the annotator's selection style.
            m_AnnotatorDrawingUtility = new AnnotatorDrawingUtility(pAnnotator.ImGearAnnotator.GetSelectionStyle());
        }

        

        public override void OnMove(ImGearPoint[] points, bool pIsCursorOverCanvas) //initial and current
        {
            // The scaled points are used only for the limiter check here and for the containment
            // test in OnEnd. The rectangle itself is drawn with the unscaled points passed to
            // OnMove.
            ImGearPoint[] scaledPoints = getPointsArrayScaledBasedOnDisplayZoom(points);

            // When InteractionLimiter.OnSelect returns true for the scaled start point, this move
            // draws nothing.
            if (InteractionLimiter.OnSelect(scaledPoints[0])) return;   

            m_AnnotatorDrawingUtility.OnMove(m_Annotator.ImGearAnnotator, points);
        }

        public override void OnEnd(ImGearPoint[] points, bool pIsCursorOverCanvas)
        {
            // The bounds test below compares mark bounds with these scaled corners, not with the
            // raw points that were drawn.
            ImGearPoint[] scaledPoints = getPointsArrayScaledBasedOnDisplayZoom(points);

            // An ImGearARTAccessDeniedException thrown while walking or selecting marks ends the
            // loop early. Marks selected before it stay selected.
            try
            {
                if (!InteractionLimiter.OnSelect(scaledPoints[0]))
                {
                    //Select all marks within defined box
                    foreach (ImGearARTMark mark in m_Page)
                    {
                        ImGearARTMark tempMark = mark;

                        // A single point defines no box, so no mark is selected.
                        if (scaledPoints.Length > 1)
                        {
                            // All four edge tests must pass, so a mark only partly inside the box
                            // is skipped. For example, corners (0,0) and (100,50) select a mark
                            // with bounds 10,10 to 90,40 but not one whose Right is 101.
                            if (tempMark.Bounds.Left >= Math.Min(scaledPoints[0].X, scaledPoints[1].X))
                            {
                                if (tempMark.Bounds.Top >= Math.Min(scaledPoints[0].Y, scaledPoints[1].Y))
                                {
                                    if (tempMark.Bounds.Right <= Math.Max(scaledPoints[0].X, scaledPoints[1].X))
                                    {
                                        if (tempMark.Bounds.Bottom <= Math.Max(scaledPoints[0].Y, scaledPoints[1].Y))
                                        {                                        
                                            // Checked for each mark, so a missing display manager
                                            // or page skips selection without throwing.
                                            if (m_Annotator.ImGearAnnotator != null && m_Annotator.ImGearAnnotator.DisplayManager != null
                                                && m_Page != null)
                                            {
                                                // pAddToSelect is true, and each hit goes through
                                                // the same SelectMark used elsewhere for single
                                                // selection.
                                                m_Annotator.SelectMark(m_Page, tempMark, true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                                               
            }
            catch (ImGearARTAccessDeniedException){}

            // Runs both when the limiter blocked selection and after a caught access-denied
            // exception, so the rectangle is removed in those cases too.
            m_AnnotatorDrawingUtility.OnEnd(m_Annotator.ImGearAnnotator);
        }
    }

    /// <summary>
    /// Turns a stream whose first byte holds flags into raw bytes. If the encrypted bit is set the
    /// data is DES-decrypted, and if the compressed bit is set it is then Deflate-decompressed.
    /// Otherwise the rest of the stream is returned as read.
    /// </summary>
    internal class Decrypter
    {
        /// <summary>
        /// The stream must support Length and Position, and it must be positioned at the flag byte.
        /// For encrypted input the layout read is: the flag byte, an 8-byte IV, an 8-byte key, then
        /// ciphertext up to the end. The whole body runs under SyncLock because the working buffers
        /// are static and shared by every call.
        /// </summary>
        internal static byte[] Decrypt(Stream fileStream)
        {
            lock (SyncLock)
            {
                Stream stream = fileStream;

                // zipStream stays null unless decryption or decompression produced output. The
                // null check at the end uses it to choose between returning a buffer and reading
                // the remaining input directly.
                MemoryStream zipStream = null;

                // Read the flag as the first byte in the file
                ushort flag = (ushort)fileStream.ReadByte();

                // If the stream has been encrypted, first decrypt the stream
                if ((flag & EncryptedFlag) != 0)
                {
                    // The provider's default cipher mode and padding are used. TransformFinalBlock
                    // relies on that padding to find where the plaintext ends.
                    DESCryptoServiceProvider desCryptoProvider = new DESCryptoServiceProvider();

                    // Read the iV from the file
                    byte[] iVBytes = new byte[8];
                    int iVBytesRead = fileStream.Read(iVBytes, 0, 8);
                    // The IV is the 8 bytes that follow the flag byte.
                    desCryptoProvider.IV = iVBytes;

                    // Read the Key from the file
                    byte[] keyBytes = new byte[8];
                    // The key is the next 8 bytes, right after the IV.
                    int keyBytesRead = fileStream.Read(keyBytes, 0, 8);

                    // Check up the encryption key.
                    bool keyIsZero = true;
                    // The loop stops at the first nonzero byte. Only when every stored key byte is
                    // zero does the key come from GetKeyBytes instead.
                    foreach (byte b in keyBytes)
                    {
                        if (b != 0x0)
                        {
                            keyIsZero = false;
                            break;
                        }
                    }

                    // Also retrieve the key from the current assembly by default
                    if (keyIsZero)
                    {
                        // The replacement key is derived from the public key token in the
                        // executing assembly's full name.
                        keyBytes = GetKeyBytes(Assembly.GetExecutingAssembly());
                    }

                    desCryptoProvider.Key = keyBytes;

                    //Pre-allocate memory for the decyption. If max. memory has been set, then pre-allocated that many bytes
                    //to minimize possible stream resizing memory allocations during decompression
                    if (m_CryptoMemoryStream == null)
                    {
                        if (m_MaxMemoryAllocationInBytesForDecryption == Int32.MaxValue)
                        {
                            m_CryptoMemoryStream.Capacity = (int)fileStream.Length;
                        }
                        else
                        {
                            m_CryptoMemoryStream.Capacity = m_MaxMemoryAllocationInBytesForDecryption;
                        }
                    }

                    // Rewinds the shared buffer so that this call's output is written from offset
                    // 0.
                    m_CryptoMemoryStream.Position = 0;

                    // Decrypt the data into a memory cache stream to be returned
                    ICryptoTransform transform = desCryptoProvider.CreateDecryptor();

                    // For DES both block sizes are 8 bytes, so each loop pass feeds one 8-byte
                    // ciphertext block.
                    int decryptblockSize = transform.InputBlockSize;
                    int blockOutputSize = transform.OutputBlockSize;

                    byte[] outputBlock = new byte[transform.OutputBlockSize];
                    byte[] blockBytes = new byte[transform.InputBlockSize];

                    // lastCryptPosition tracks the offset of the next unread ciphertext byte. The
                    // loop stops while up to one block is still unread, leaving it for
                    // TransformFinalBlock. For example, with the cipher starting at offset 17 and
                    // Length 41, blocks at 17 and 25 go through the loop, and the 8 bytes at 33 go
                    // to the final call.
                    int lastCryptPosition = (int)fileStream.Position;
                    // Get what is left on the file

                    while (lastCryptPosition + decryptblockSize < fileStream.Length)
                    {
                        fileStream.Read(blockBytes, 0, decryptblockSize);
                        // With padding enabled, a decryptor can hold back the latest block until
                        // it knows whether that block is the last one. decryptBytes can therefore
                        // be 0, and only the returned count is written.
                        int decryptBytes = transform.TransformBlock(blockBytes, 0, decryptblockSize, outputBlock, 0);
                        m_CryptoMemoryStream.Write(outputBlock, 0, decryptBytes);

                        // The position advances by a full block whatever the decryptor returned,
                        // because it tracks input, not output.
                        lastCryptPosition += decryptblockSize;
                    }

                    int bytesLeft = fileStream.Read(blockBytes, 0, (int)(fileStream.Length - lastCryptPosition));
                    // TransformFinalBlock strips the padding, so finalBlock can be shorter than a
                    // block or empty.
                    byte[] finalBlock = transform.TransformFinalBlock(blockBytes, 0, (int)(fileStream.Length - lastCryptPosition));

                    m_CryptoMemoryStream.Write(finalBlock, 0, finalBlock.Length);
                   
                    // From here on, decompression reads the decrypted buffer from its start rather
                    // than the file.
                    stream = m_CryptoMemoryStream;
                    stream.Position = 0;
                    // Set here so that input which is encrypted but not compressed is returned
                    // from the decrypted buffer.
                    zipStream = m_CryptoMemoryStream;
                }

                // Reads from the decrypted buffer when the input was encrypted, and otherwise from
                // the file stream at the byte after the flag.
                if ((flag & CompressedFlag) != 0)
                {
                    try
                    {
                        if (m_DecompressionMemoryStream == null)
                        {
                            if (m_MaxMemoryAllocationInBytesForDecompression == Int32.MinValue)
                            {
                                m_DecompressionMemoryStream.Capacity = (int)stream.Length * 2;
                            }
                            else
                            {
                                m_DecompressionMemoryStream.Capacity = m_MaxMemoryAllocationInBytesForDecompression;
                            }
                        }

                        // Rewinds the shared decompression buffer so this call's output starts at
                        // offset 0.
                        m_DecompressionMemoryStream.Position = 0;

                        // Decompress the stream
                        DeflateStream compressedStream = new DeflateStream(stream, CompressionMode.Decompress);

                        // Read the data in blocks of 1000 bytes until the end of the compressed stream reached
                        int n;
                        int blockSize = 1000;
                        byte[] b = new byte[blockSize];

                        // Reading stops after the first read that returns fewer than 1000 bytes.
                        // For example, 2500 decompressed bytes are read as 1000, 1000 and 500, and
                        // the loop then ends.
                        do
                        {
                            n = compressedStream.Read(b, 0, blockSize);
                            if (n > 0)
                            {
                                m_DecompressionMemoryStream.Write(b, 0, n);
                            }
                        }
                        while (n >= blockSize);

                        // Reached only when decompression did not throw. On an exception zipStream
                        // keeps its earlier value, so encrypted input falls back to the decrypted
                        // bytes and plain input to the direct read below.
                        zipStream = m_DecompressionMemoryStream;
                    }
                    catch (Exception)
                    {
                        // Uncompression failed. So, assume stream is uncompressed already!
                    }
                }

                if (zipStream != null)
                {
                    // ToArray returns a new array, so the result is not affected when a later call
                    // reuses the shared stream.
                    return zipStream.ToArray();
                }

                // Else just return the file/cache stream input to the function
                byte[] memBytes = new byte[fileStream.Length - fileStream.Position];
                // The plain path returns the bytes from the current position, just after the flag
                // byte, to the end of the stream.
                int bytesRead = fileStream.Read(memBytes, 0, memBytes.Length);
                return memBytes;
            }
        }

        #region Private

        /// <summary>
        /// Returns the text before the first comma of the assembly's full name, or the whole name
        /// when it has no comma. For example, "Sample, Culture=neutral" gives "Sample".
        /// </summary>
        private static string GetAssemblyName(Assembly assembly)
        {
            string fullName = assembly.FullName;
            int index = fullName.IndexOf(',');
            if (index >= 0)
            {
                fullName = fullName.Substring(0, index);
            }
            return fullName;
        }

        /// <summary>
        /// Looks for "PublicKeyToken=" in that exact casing or all lowercase, skips its 15
        /// characters, and parses the next 16 characters as hex. The bytes are reversed from
        /// BitConverter's order, so on a little-endian machine they follow the order written in the
        /// token; for example, 0102030405060708 gives bytes 01 to 08 in sequence. It returns null
        /// when the token is missing, null-valued, or fails to parse.
        /// </summary>
        private static byte[] GetKeyBytes(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return null;
                }
                index += 15;
                // A token written as null begins with n or N and carries no key bytes.
                if ((fullName[index] == 'n') || (fullName[index] == 'N'))
                {
                    return null;
                }
                string hex = fullName.Substring(index, 16);
                // Parsing with HexNumber into a long reads 16 digits as a two's-complement value,
                // so a token whose high bit is set does not overflow.
                long key = long.Parse(hex, NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(key);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            // Also reached when any step above throws, for example when fewer than 16 characters
            // follow the token label.
            return null;
        }

        /// <summary>
        /// Serialises all Decrypt calls, since the two buffers below belong to every call.
        /// </summary>
        static readonly Object SyncLock;
        /// <summary>
        /// These readonly limits are set only by the static constructor, where decryption gets
        /// Int32.MaxValue and decompression Int32.MinValue.
        /// </summary>
        static readonly int m_MaxMemoryAllocationInBytesForDecryption;
        static readonly int m_MaxMemoryAllocationInBytesForDecompression;
        /// <summary>
        /// Output buffers reused by every call. Each call rewinds them rather than allocating new
        /// streams.
        /// </summary>
        static readonly MemoryStream m_CryptoMemoryStream;
        static readonly MemoryStream m_DecompressionMemoryStream;

        // Flags on this encoding are hardcoded into this file, so be careful about changes to them later on
        private const ushort EncryptedFlag = 0x0002;
        /// <summary>
        /// Both flags are tested against the first byte of the stream. When both are set,
        /// decryption runs before decompression.
        /// </summary>
        private const ushort CompressedFlag = 0x0008;      

        /// <summary>
        /// Runs once before Decrypter is first used, so the lock and both buffers exist before any
        /// Decrypt call. The buffers start with capacity 0 and grow as data is written.
        /// </summary>
        static Decrypter()
        {
            m_DecompressionMemoryStream = null;
            m_CryptoMemoryStream = null;
          
            m_MaxMemoryAllocationInBytesForDecompression = Int32.MinValue;
            m_MaxMemoryAllocationInBytesForDecryption = Int32.MaxValue;
            m_DecompressionMemoryStream = new MemoryStream(0);
            m_CryptoMemoryStream = new MemoryStream(0);

            
            SyncLock = new Object();
        }
        #endregion

    }

    /// <summary>
    /// Converts a cardinal spline through a point list into cubic Bezier points: one start point,
    /// then three points per segment. CreateSplinePath uses it to build an open WPF Path from
    /// integer points.
    /// </summary>
    internal class CubicSpline
    {
        private ImGearDoublePoint[] m_points;
        private double m_tension;
        private bool m_isClosed;

        /// <summary>
        /// Constructor with Initialization
        /// </summary>
        /// <param name="pCardinalPoints"></param>
        public CubicSpline(ImGearDoublePoint[] pCardinalPoints)
        {
            this.CardinalPoints = pCardinalPoints;
            // The defaults are tension 0.5 and an open spline.
            this.Tension = 0.5;
            this.IsClosed = false;
        }

        #region Properties

        /// <summary>
        /// Sets the control points of the cardinal spline.  This points are double points
        /// are passed to the SplineToBeziers() method.
        /// </summary>
        public ImGearDoublePoint[] CardinalPoints
        {
            set
            {
                this.m_points = value;
            }
            get
            {
                return m_points;
            }
        }

        /// <summary>
        /// Spline tension from 0.0 to 1.0.  The higher the tension, the more allowed variance
        /// from a line through the points, resulting in more curvature in the spline.  A tension 
        /// of 0 (no curvature, just lines) is allowed.  Tension values greater than 1.0
        /// are typically not useful.
        /// </summary>
        public double Tension
        {
            set
            {
                m_tension = value;
            }
            get
            {
                return m_tension;
            }
        }

        /// <summary>
        /// Set to true if the spline will be closed.  Currently CardinalPoints must
        /// not contain an identical point as the last point for closed splines.
        /// </summary>
        public bool IsClosed
        {
            set
            {
                m_isClosed = value;
            }
            get
            {
                return m_isClosed;
            }
        }

        #endregion

        /// <summary>
        /// Converts the cardinal spline to cubic bezier and returns the bezier points.
        /// </summary>
        public ImGearDoublePoint[] SplineToBeziers()
        {
            int numBezierPoints;

            // alpha is the fraction of the neighbouring chord used for each handle length. For
            // example, tension 0.5 gives an alpha of 1/6.
            double alpha = this.Tension * (1.0 / 3.0);

            // An open spline through n points has n-1 segments, giving 3n-2 entries. A closed
            // spline adds a segment back to the first point, giving 3n+1 entries. For example, 3
            // points give 7 entries open and 10 closed.
            if (IsClosed)
            {
                numBezierPoints = (CardinalPoints.Length + 1) * 3 - 2;
            }
            else
            {
                numBezierPoints = CardinalPoints.Length * 3 - 2;
            }

            ImGearDoublePoint[] bezierPoints = new ImGearDoublePoint[numBezierPoints];

            // For an open spline the first handle lies alpha of the way from the first point
            // toward the second. An open spline needs at least two points for this indexing to
            // fit.
            if (!IsClosed)
            {
                bezierPoints[0] = CardinalPoints[0];
                bezierPoints[1] = pointByTension(CardinalPoints[0], CardinalPoints[1], alpha);
            }

            // Each interior point P[i+1] gets handles alpha times the chord P[i+2]-P[i] before and
            // after it, so the curve passes through it parallel to that chord. For example, with
            // alpha 1/6, P0 (0,0), P1 (6,0) and P2 (12,6) give handles (4,-1) and (8,1) around P1.
            // The modulo only wraps for closed splines, on the last pass.
            for (int i = 0; i < this.CardinalPoints.Length - (IsClosed ? 1 : 2); i++)
            {
                ImGearDoublePoint[] iNextPoints = shortenAsNeeded(new ImGearDoublePoint[]{
                                CardinalPoints[i],
                                CardinalPoints[i+1],
                                CardinalPoints[(i+2)%this.CardinalPoints.Length]}, alpha);

                bezierPoints[3 * i + 2] = iNextPoints[0];
                bezierPoints[3 * i + 3] = CardinalPoints[i + 1];
                bezierPoints[3 * i + 4] = iNextPoints[1];
            }

            // For a closed spline the handles around P[0] use the chord from the last point to
            // P[1]. P[0] is written as both the first and the last entry, which closes the loop.
            if (IsClosed)
            {
                ImGearDoublePoint[] newPoints = shortenAsNeeded(new ImGearDoublePoint[]{
                                CardinalPoints[this.CardinalPoints.Length -1],
                                CardinalPoints[0],CardinalPoints[1]}, alpha);

                bezierPoints[numBezierPoints - 2] = newPoints[0];
                bezierPoints[0] = CardinalPoints[0];
                bezierPoints[1] = newPoints[1];
                bezierPoints[numBezierPoints - 1] = bezierPoints[0];
            }
            else
            {
                // For an open spline the last handle lies alpha of the way from the final point
                // back toward the one before it. In the example above, that is (11,5).
                bezierPoints[numBezierPoints - 2] = pointByTension(
                    CardinalPoints[this.CardinalPoints.Length - 1],
                    CardinalPoints[this.CardinalPoints.Length - 2], alpha);
                bezierPoints[numBezierPoints - 1] =
                    CardinalPoints[this.CardinalPoints.Length - 1];

            }

            return bezierPoints;
        }

        /// <summary>
        /// A helper that returns a double point ratio along a line.
        /// </summary>
        /// <param name="pP1"></param>
        /// <param name="pP2"></param>
        /// <param name="pT"></param>
        /// <returns></returns>
        private static ImGearDoublePoint pointByTension(
            ImGearDoublePoint pP1, ImGearDoublePoint pP2, double pT)
        {
            // Linear interpolation: a pT of 0 gives pP1 and 1 gives pP2.
            return new ImGearDoublePoint(pT * (pP2.X - pP1.X) + pP1.X,
                  pT * (pP2.Y - pP1.Y) + pP1.Y);
        }

        /// <summary>
        /// A helper that returns an array contain two points given an array containing three points.
        /// </summary>
        /// <param name="pPoints"></param>
        /// <param name="pAlpha"></param>
        /// <returns></returns>
        private static ImGearDoublePoint[] shortenAsNeeded(ImGearDoublePoint[] pPoints, double pAlpha)
        {
            // Returns the middle point minus and plus pAlpha times the vector from the first point
            // to the third. These are the incoming and outgoing handles.
            double dx = pPoints[2].X - pPoints[0].X;
            double dy = pPoints[2].Y - pPoints[0].Y;

            return new ImGearDoublePoint[2] {
                new ImGearDoublePoint(
                   pPoints[1].X - pAlpha * dx,
                   pPoints[1].Y - pAlpha * dy),
                new ImGearDoublePoint(
                   pPoints[1].X + pAlpha * dx,
                   pPoints[1].Y + pAlpha * dy)
            };
        }

        /// <summary>
        /// Takes Array of ImGearPoints and converts them to ImGearDoublePoint, checking to remove any duplicates
        /// </summary>
        /// <param name="pPoints"></param>
        /// <returns></returns>
        private static ImGearDoublePoint[] convertToDoublePointArrayWithoutDuplicates(ImGearPoint[] pPoints)
        {
            // Drops only consecutive repeats, so a point equal to a non-adjacent one is kept. The
            // first pass counts the repeats to size the result. For example, (1,1),(1,1),(2,3)
            // gives (1,1),(2,3), and an empty input gives an empty array.
            int duplicateCount = 0;
            ImGearDoublePoint[] tempArray = null;
            for (int i = 1; i < pPoints.Length; i++)
            {
                if (pPoints[i].X == pPoints[i - 1].X)
                {
                    if (pPoints[i].Y == pPoints[i - 1].Y)
                    {
                        duplicateCount++;
                    }
                }
            }

            if (duplicateCount > 0)
            {
                tempArray = new ImGearDoublePoint[pPoints.Length - duplicateCount];
                int i = 1;
                int j = 0;
                for (; i < pPoints.Length; i++)
                {
                    if (pPoints[i].X == pPoints[i - 1].X)
                    {
                        if (pPoints[i].Y == pPoints[i - 1].Y)
                        {
                            continue;
                        }
                    }

                    // Writes the previous point once the current one differs, so each run of equal
                    // points produces one entry.
                    tempArray[j++] = new ImGearDoublePoint((double)pPoints[i - 1].X, (double)pPoints[i - 1].Y);
                }

                // The loop never writes the final point, so it is added here. At this point i
                // equals pPoints.Length.
                tempArray[j++] = new ImGearDoublePoint(pPoints[i - 1].X, (double)pPoints[i - 1].Y);
            }
            else
            {
                tempArray = new ImGearDoublePoint[pPoints.Length];
                for (int i = 0; i < pPoints.Length; i++)
                {
                    tempArray[i] = new ImGearDoublePoint(pPoints[i].X, (double)pPoints[i].Y);
                }
            }

            return tempArray;
        }

        /// <summary>
        /// Static method to make a spline given an array of points and create a Path to represent the spline
        /// </summary>
        /// <param name="pPointsArray"></param>
        /// <param name="pAlpha"></param>
        /// <returns></returns>
        public static System.Windows.Shapes.Path CreateSplinePath(ImGearPoint[] pPointsArray, double pAlpha, System.Windows.Media.Color pInteriorColor)
        {

            // pAlpha is assigned to Tension, so the handle fraction actually used is pAlpha
            // divided by 3. Consecutive duplicate points are removed before the conversion.
            CubicSpline test = new CubicSpline(convertToDoublePointArrayWithoutDuplicates(pPointsArray));
            test.Tension = pAlpha;
            test.IsClosed = false;
            ImGearDoublePoint[] pointsArray = test.SplineToBeziers();

            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();

            // Entry 0 is the start point, and each following group of three (two controls and an
            // end point) forms one BezierSegment. That is why i steps 1, 4, 7 and so on; with 3n-2
            // entries the last group ends exactly at the final index.
            for (int i = 1; i < pointsArray.Length; i += 3)
            {
                BezierSegment bezierSegment = new BezierSegment();
                bezierSegment.Point1 = convertImGearDoublePointToPoint(pointsArray[i]);
                bezierSegment.Point2 = convertImGearDoublePointToPoint(pointsArray[i + 1]);
                bezierSegment.Point3 = convertImGearDoublePointToPoint(pointsArray[i + 2]);
                pathFigure.Segments.Add(bezierSegment);
            }

            pathFigure.IsClosed = false;
            // pInteriorColor colours only the 1-pixel stroke, because the figure is neither filled
            // nor closed.
            pathFigure.IsFilled = false;
            pathFigure.StartPoint = convertImGearDoublePointToPoint(pointsArray[0]);
            pathGeometry.Figures.Add(pathFigure);
            path.Data = pathGeometry;
            path.Stroke = new SolidColorBrush(pInteriorColor);
            path.StrokeThickness = 1.0;
            return path;
        }

        /// <summary>
        /// Converts an IImGearDoublePoint (interface) to a .NET Point for use with .NET objects
        /// </summary>
        /// <param name="pPoint"></param>
        /// <returns></returns>
        private static Point convertImGearDoublePointToPoint(IImGearDoublePoint pPoint)
        {
            return new Point(pPoint.X, pPoint.Y);
        }

    }

    /// <summary>
    /// TextBox that, when constructed with pIsEditable false, removes its context menu and adds
    /// handlers for Copy, Paste and Cut once it has loaded.
    /// </summary>
    internal class ExtendedTextBox : TextBox
    {
        private bool m_IsEditable;

        public ExtendedTextBox(bool pIsEditable)
        {
            this.m_IsEditable = pIsEditable;
            // m_IsEditable is set only here and read in the Loaded handler, so the behaviour is
            // fixed for the life of the instance.
            this.Loaded += new RoutedEventHandler(ArtTextBox_Loaded);
        }

        #region events

        protected void ArtTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_IsEditable)
            {
                ContextMenu = null;
                // Each of the three bindings reports CanExecute as false and marks the query
                // handled. Its Executed handler marks execution handled without doing anything.
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CommandBinding_Executed, CommandBinding_CanNotExecute));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, CommandBinding_Executed, CommandBinding_CanNotExecute));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, CommandBinding_Executed, CommandBinding_CanNotExecute));
            };
        }
       
        protected void CommandBinding_CanNotExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        protected void CommandBinding_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        #endregion
    }
    
    /// <summary>
    /// State for dragging one resize handle of a single mark. The constructor records the mark's
    /// starting bounds and an anchor point in the shared controller data. Each move then passes the
    /// current point to the controller's Resize together with that data.
    /// </summary>
    internal class AnnotatorPolyResizeMarkState : AnnotatorStateBase
    {       
        private ImageGear.Windows.Controls.ImGearAnnotatorMarkController m_ImGearAnnotatorMarkController;
        private ImageGear.Windows.Controls.ImGearAnnotatorMarkControllerData m_ImGearAnnotatorMarkControllerData;
        private ImGearARTMark m_mark;

        public AnnotatorPolyResizeMarkState(AnnotatorBase pAnnotator,
        ImGearARTPage pPage, ImGearARTMark pMark, ImageGear.Windows.Controls.ImGearAnnotatorMarkController pImGearAnnotatorMarkController, ImageGear.Windows.Controls.ImGearAnnotatorMarkControllerData pImGearAnnotatorMarkControllerData)
            : base(pAnnotator, pPage)
        {
            m_mark = pMark;
            m_ImGearAnnotatorMarkController = pImGearAnnotatorMarkController;
            m_ImGearAnnotatorMarkControllerData = pImGearAnnotatorMarkControllerData;

            // The starting bounds are captured once here and reach every later Resize call through
            // the data object.
            m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle = pMark.Bounds;

            // For a Point resize the anchor is a new ImGearPoint(). The switch below has no Point
            // case, so it keeps that value.
            if (m_ImGearAnnotatorMarkControllerData.ResizeType == ImGearResizeType.Point)
            {
                m_ImGearAnnotatorMarkControllerData.InitialOppositePoint = new ImGearPoint();
            }
            else
            {
                // Otherwise the anchor starts at the bottom-right corner and is moved according to
                // the handle. For example, bounds at Left 10, Top 20 with Width 30, Height 40
                // start at (40,60). NorthEast, North and East give (10,60), SouthEast gives
                // (10,20), SouthWest and South give (40,20), and West or an unlisted type keeps
                // (40,60).
                m_ImGearAnnotatorMarkControllerData.InitialOppositePoint = new ImGearPoint(
                    m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Left + m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Width,
                    m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Top + m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Height);
            }

            ImGearPoint temp = m_ImGearAnnotatorMarkControllerData.InitialOppositePoint;
            switch (m_ImGearAnnotatorMarkControllerData.ResizeType)
            {
                case ImGearResizeType.NorthEast:
                    temp.X -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Width;
                    break;
                case ImGearResizeType.SouthEast:
                    temp.X -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Width;
                    temp.Y -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Height;
                    break;
                case ImGearResizeType.SouthWest:
                    temp.Y -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Height;
                    break;
                case ImGearResizeType.North:
                    temp.X -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Width;
                    break;
                case ImGearResizeType.East:
                    temp.X -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Width;
                    break;
                case ImGearResizeType.South:
                    temp.Y -= m_ImGearAnnotatorMarkControllerData.InitialMarkRectangle.Height;
                    break;
                case ImGearResizeType.West:
                    break;
            }
            // The adjusted copy is written back so that Resize receives the final anchor.
            m_ImGearAnnotatorMarkControllerData.InitialOppositePoint = temp;

        }

        /// <summary>
        /// Stores the modifier keys in the shared data object, which the next Resize call receives.
        /// </summary>
        public void SetModifierKeys(bool pIsHoldingCtrl, bool pIsHoldingShift)
        {
            m_ImGearAnnotatorMarkControllerData.IsHoldingCtrl = pIsHoldingCtrl;
            m_ImGearAnnotatorMarkControllerData.IsHoldingShift = pIsHoldingShift;

        }

        /// <summary>
        /// Needs the start point and the current point; after scaling, only points[1] goes to
        /// Resize, and the annotator is then redrawn.
        /// </summary>
        public override void OnMove(ImGearPoint[] points, bool pIsCursorOverCanvas)
        {
            if (points.Length < 2)
            {
                return;
            }

            points = getPointsArrayScaledBasedOnDisplayZoom(points);
            InteractionLimiter.OnMove(points);   

            m_ImGearAnnotatorMarkController.Resize(m_mark, points[1], m_ImGearAnnotatorMarkControllerData);
            m_Annotator.ImGearAnnotator.InvalidateVisual(true); 

        }

        /// <summary>
        /// Nothing is done on release, because each move has already applied the resize.
        /// </summary>
        public override void OnEnd(ImGearPoint[] points, bool pIsCursorOverCanvas)
        {

        }

    }
   
     /// <summary>
     /// Holds the annotator and its current interaction state, forwards mouse input to that state,
     /// and swaps the state when the mode changes. The constructor starts in AnnotatorDefaultState
     /// and registers one controller for each mark type name.
     /// </summary>
     internal class AnnotatorBase
    {
        private AnnotatorState m_state;
        private ImGearAnnotator m_imGearAnnotator;
        private bool m_useMouseButton;
        private bool m_onKeyEventTrigger;

        internal AnnotatorBase(ImGearAnnotator pAnnotator)
        {
            this.m_imGearAnnotator = pAnnotator;

            this.m_state = new AnnotatorDefaultState(this, false);

            // Controllers are keyed by type name, matching the lookup in GetPropertiesWindow,
            // which uses the mark's runtime type name.
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTRectangle).Name, new RectangleController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTEllipse).Name, new AnnotatorEllipseMarkController());
            // This key is read from the embedded string table; reading it runs ReferenceResource's
            // static constructor if the table is not yet loaded.
            ImGearAnnotatorMarkController.RegisterCustomController(ReferenceResource.GetString(143), new TextController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTImage).Name, new ImageController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTText).Name, new TextController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTPoint).Name, new PointController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTLine).Name, new LineController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTPolyline).Name, new PolylineController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTRuler).Name, new RulerController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTPolyRuler).Name, new PolyRulerController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTPolygon).Name, new PolygonController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTProtractor).Name, new ProtractorController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTCurve).Name, new AnnotatorCurveMarkController());
            ImGearAnnotatorMarkController.RegisterCustomController(typeof(ImGearARTPopupText).Name, new PopupTextController());
        }      

        internal void EndInteractionMode()
        {
            m_state.OnExit();
            // Creates a fresh default state with true, whereas the constructor passes false.
            m_state = new AnnotatorDefaultState(this, true);
            if (this.m_imGearAnnotator != null)
            {
                this.m_imGearAnnotator.InvalidateVisual(true);
            }
        }

        internal void ArtScrollSelectMode()
        {
            m_state.OnExit();
            // The old state is exited before the switch. All marks on the display page are then
            // deselected by passing a null mark, and the annotator is repainted.
            m_state = new AnnotatorScrollSelectState(this);

            if (ImGearAnnotator != null)
            {
                if (ImGearAnnotator.DisplayManager != null)
                {
                    if (ImGearAnnotator.DisplayManager.ARTPage != null)
                    {

                        // The as-cast yields null when ARTPage is not an ImGearARTPage, and
                        // SelectMark then does nothing.
                        SelectMark(ImGearAnnotator.DisplayManager.ARTPage as ImGearARTPage, null, false); 
                    }
                }
            }
            if (this.m_imGearAnnotator != null)
            {
                this.m_imGearAnnotator.InvalidateVisual(true);
            }
        }

        internal void ArtSelectMarkMode()
        {
            m_state.OnExit();            
            // Same sequence as ArtScrollSelectMode, but it switches to AnnotatorMarkSelectState.
            m_state = new AnnotatorMarkSelectState(this);

            if (ImGearAnnotator != null)
            {
                if (ImGearAnnotator.DisplayManager != null)
                {
                    if (ImGearAnnotator.DisplayManager.ARTPage != null)
                    {
                        SelectMark(ImGearAnnotator.DisplayManager.ARTPage as ImGearARTPage, null, false); 
                    }
                }
            }
            if (this.m_imGearAnnotator != null)
            {
                this.m_imGearAnnotator.InvalidateVisual(true);
            }
        }

        internal void ArtNoninteractionMode()
        {
            // Exits the current state but keeps the same object in m_state, so later mouse events
            // still reach it.
            m_state.OnExit();
        }

        internal void FinishPolyInteraction()
        {
            // Acts only when the current state is AnnotatorDefaultState; any other state is left
            // as it is.
            AnnotatorDefaultState polyTool = m_state as AnnotatorDefaultState;
            if (polyTool != null)
            {
                polyTool.cancelDrawing();
            }
        }

        internal ImGearAnnotator ImGearAnnotator
        {
            get
            {
                return this.m_imGearAnnotator;
            }
        }

        internal void MouseMove(double pX, double pY)
        {
            // Called before any check, so it runs on every move, even when the event is not
            // forwarded.
            ImGearAnnotator.ResetMouseDownHandled();

            // Events are forwarded only when the state, its annotator and display manager exist,
            // and either an image or an internal ART page is present.
            if (this.m_state == null) { return; }

            // Check up the image geometry for a drawing page first
            if (
                (this.m_state.Annotator == null) ||
                (this.m_state.Annotator.DisplayManager == null) ||
                ((this.m_state.Image == null) && (((ImGearPageDisplay)this.m_state.Annotator.DisplayManager.InternalUseOnly()).InternalARTPage == null))
                )
            {
                return;
            }

            this.m_state.OnMouseMove(pX, pY);
        }

        internal void MouseLeftButtonDown(double x, double y)
        {
            // Same guard as in MouseMove, but without resetting the mouse-down flag.
            if (this.m_state == null) { return; }

            // Check up the image geometry for a drawing page first
            if (
                (this.m_state.Annotator == null) ||
                (this.m_state.Annotator.DisplayManager == null) ||
                (
                (this.m_state.Image == null) &&
                (((ImGearPageDisplay)this.m_state.Annotator.DisplayManager.InternalUseOnly()).InternalARTPage == null)
                )

                )
            {
                return;
            }

            this.m_state.OnMouseDown(x, y);
        }

        internal void MouseLeftButtonUp(double x, double y)
        {
            // Same guard as in MouseLeftButtonDown.
            if (m_state == null) { return; }

            // Check up the image geometry for a drawing page first
            if (
                (this.m_state.Annotator == null) ||
                (this.m_state.Annotator.DisplayManager == null) ||
                (
                (this.m_state.Image == null) &&
                (((ImGearPageDisplay)this.m_state.Annotator.DisplayManager.InternalUseOnly()).InternalARTPage == null)
                )

                )
            {
                return;
            }

            this.m_state.OnMouseUp(x, y);
        }

        /// <summary>
        /// A null pMark deselects every mark on the page; otherwise pMark is selected through
        /// MarkSelect. Nothing happens without an annotator, a display manager and a page.
        /// </summary>
        internal void SelectMark(ImGearARTPage pPage, ImGearARTMark pMark, bool pAddToSelect)
        {
            if (ImGearAnnotator != null)
            {
                if (ImGearAnnotator.DisplayManager != null && pPage != null)
                {
                    if (pMark == null)
                    {
                        pPage.SelectMarks(false);
                    }
                    else
                    {
                        pPage.MarkSelect(pMark, true);
                    }

                    if (pMark != null && pAddToSelect == true)
                    {
                        int selectedMarks = 0;
                        foreach (ImGearARTMark mark in pPage)
                        {
                            if (pPage.AccessController != null)
                            {
                                if (!pPage.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, mark))
                                {
                                    continue;
                                }
                            }
                            if (pPage.MarkIsSelected(mark))
                            {
                                selectedMarks++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the controller registered for the mark's runtime type name, gives it the
        /// annotator and display manager, and asks it for a properties window. It returns null when
        /// the type was never registered.
        /// </summary>
        internal IImGearMarkEditorWindow GetPropertiesWindow(ImGearARTMark markEditor)
        {
            ImGearAnnotatorMarkController markController = ImGearAnnotatorMarkController.GetCustomController(markEditor.GetType().Name);
            if (markController != null)
            {
                markController.Annotator = ImGearAnnotator;
                markController.PageDisplay = ImGearAnnotator.DisplayManager;
                return markController.GetPropertiesWindow();
            }                        
            return null;
        }

        internal bool CanUserAccessMark
        {
            get
            {
                return m_useMouseButton;
            }
            set
            {
                m_useMouseButton = value;
            }
        }

        internal bool MouseDownOnKeyEventTrigger
        {
            get
            {
                return m_onKeyEventTrigger;
            }
            set
            {
                m_onKeyEventTrigger = value;
            }
        }
               

    }
    
    /// <summary>
    /// Loads a byte table from a manifest resource once, in the static constructor, and returns
    /// strings from it by byte offset.
    /// </summary>
    internal class ReferenceResource
    {
        internal static readonly byte[] resources;

        static ReferenceResource()
        {
            if (resources == null)
            {
                // The resource name is stored base64-encoded and turned back into text with UTF-8
                // before the lookup.
                string baseToEncode = "SW1hZ2VHZWFyLldpbmRvd3MuQ29udHJvbHMuQXJ0SW1hZ2VHZWFyLldpbmRvd3MuQ29udHJvbHMuQXJ0";
                byte[] encodeByte = Convert.FromBase64String(baseToEncode);
                baseToEncode = System.Text.Encoding.UTF8.GetString(encodeByte, 0, encodeByte.Length);


                System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(baseToEncode);
                // The table is whatever Decrypter.Decrypt returns for that resource stream.
                resources = Decrypter.Decrypt(stream);
            }
        }


        /// <summary>
        /// Get String based on resource id.
        /// </summary>
        /// <param name="resid"></param>
        /// <returns></returns>
        internal static string GetString(int resid)
        {            
            // resid is a byte offset into the table. The length prefix takes 1, 2 or 4 bytes
            // depending on the top bits of its first byte: 0xxxxxxx holds up to 127 in one byte,
            // 10xxxxxx plus one byte holds 14 bits, and 11xxxxxx plus three bytes holds 30 bits.
            // For example, the prefix 0x81 0x04 gives 260 bytes read from resid+2.
            int stringLength = 0;
            if ((resources[resid] & 0x80) == 0)
            {
                stringLength = resources[resid];
                resid += 1;
            }
            else if ((resources[resid] & 0x40) == 0)
            {
                stringLength = (resources[resid] & 0x7F) << 8;
                stringLength |= resources[resid + 1];
                resid += 2;
            }
            else
            {
                stringLength = (resources[resid] & ~0xC0) << 24;
                stringLength |= resources[resid + 1] << 16;
                stringLength |= resources[resid + 2] << 8;
                stringLength |= resources[resid + 3];
                resid += 4;
            }

            // The length counts bytes of UTF-16 text, so it is twice the number of characters. A
            // length of zero returns the empty string.
            if (stringLength < 1)
            {
                return string.Empty;
            }

            string result = System.Text.Encoding.Unicode.GetString(resources, resid, stringLength);
          
      
            // Interning returns the same string instance for repeated lookups of the same text.
            return string.Intern(result);
        }
    }
}
