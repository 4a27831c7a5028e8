/*
 * Holds the DICOM grayscale display chain for a raster page and turns it into one summary LUT:
 * modality rescale or LUT, VOI window or LUT, inversion, presentation LUT and standard display
 * LUT. The Extract and Update methods move these settings between this object and a DICOM metadata
 * tree, reading them from an image object or a presentation-state object and writing them back.
 * AddModifyersToLut does the core work: BuildSummaryLUT, UpdateDisplaySummaryLUT and ApplyContrast
 * each create a LUT sized for the image, then have it fill every entry by passing the input value
 * through the chain. UpdateDisplaySummaryLUT caches the result in DisplaySummaryLUT and raises
 * DisplaySummaryLUTUpdated, so it must run again after any setting changes; assigning the public
 * fields directly rebuilds nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Formats.DICOM
{
   ////////////////////////////////////////////////////////////////////////////////////////////////
   /// <summary>Encapsulates settings for displaying a DICOM image.</summary>
   /// <remarks>
   ///   
   /// Used in
   /// <list type="bullet">
   ///   <item>
   ///     <term><see cref="ImGearRasterPage.DICOMDisplaySettings"/></term>
   ///   </item>
   /// </list>
   /// </remarks>
   //--------------------------------------------------------------------------------
   public class ImGearDICOMDisplaySettings : IImGearDICOMDisplaySettings, INotifyPropertyChanged
   {
      #region Public Fields

      /// <summary>
      /// VOI Transform to use when displaying the DICOM image.
      /// </summary>
      //-------------------------------------------------------
      public ImGearVOITransform VOI;

      /// <summary>
      /// Modality Transform to use when displaying the DICOM image.
      /// </summary>
      //---------------------------------------------------------
      public ImGearModalityTransform Modality;

      /// <summary>
      /// Presentation LUT to use when displaying the DICOM image.
      /// </summary>
      //----------------------------------------------------------
      public ImGearFullLUT PresentationLUT;

      /// <summary>
      /// Standard display LUT to use when displaying the DICOM image.
      /// </summary>
      //----------------------------------------------------------
      public ImGearFullLUT StandardDisplayLUT;

      #endregion

      #region Private Fields

      /// <summary>
      /// Set from PhotometricInterpretation by ExtractInverted. When true, the chain flips values
      /// after the VOI step, and the write-back stores MONOCHROME1.
      /// </summary>
      private bool m_Inverted;
      /// <summary>
      /// Cached summary LUT. UpdateDisplaySummaryLUT sets it to null whenever neither Modality nor
      /// VOI is set, and replaces it only when its depths or signedness no longer match the image.
      /// </summary>
      private ImGearLUT mSummaryLut;
      /// <summary>
      /// Output depth of the cached summary LUT built by UpdateDisplaySummaryLUT. The static
      /// constructor sets it to 8, and nothing here changes it afterwards.
      /// </summary>
      private static int sm_DefaultDisplayDepth;
      /// <summary>
      /// One instance of the shape strings, shared by all settings objects. It is compared with,
      /// and written to, the PresentationLutShape tag.
      /// </summary>
      private static PresentationLutShapeConstants sm_PresentationLutShapeConstants;

      /// <summary>
      /// DICOM tags are packed with the group in the high 16 bits and the element in the low 16.
      /// The item tag marks each item inside a sequence, and unchecked lets its value, whose high
      /// bit is set, fit a signed int.
      /// </summary>
      private const int SequenceItemTag = unchecked((int)0xFFFEE000);
      private const int BitsStoredTag = 0x00280101;
      private const int PixelRepresentationTag = 0x00280103;
      private const int SoftcopyVOILUTSequenceTag = 0x00283110;
      private const int PresentationLutSequenceTag = 0x20500010;

      #endregion

      #region Constructors
      /// <summary>
      /// Runs once before the type is first used. It sets the summary output depth to 8, creates
      /// the shared shape strings, and creates the DICOM format object through ImGearDICOM.
      /// </summary>
      static ImGearDICOMDisplaySettings()
      {
         ImGearDICOMDisplaySettings.sm_DefaultDisplayDepth = 8;
         ImGearDICOMDisplaySettings.sm_PresentationLutShapeConstants = new PresentationLutShapeConstants();
         IImGearFormat format = ImGearDICOM.CreateDICOMFormat();
      }


      /// <summary>
      /// A constructor for the public fields of the ImGearDICOMDisplaySettings class
      /// </summary>
      /// <remarks>
      /// </remarks>
      //-------------------------------------------------------------------------
      public ImGearDICOMDisplaySettings()
      {
         this.m_Inverted = false;
      }
      #endregion

      #region Events
      /// <summary>
      /// Backing delegate for DisplaySummaryLUTUpdated. The explicit add and remove accessors below
      /// update it without taking a lock.
      /// </summary>
      private EventHandler _DisplaySummaryLUTUpdated;
      /// <summary>
      /// Notifies clients that the DisplaySummaryLUT has been updated.
      /// </summary>
      //----------------------------------------------------------------
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public event EventHandler DisplaySummaryLUTUpdated
      {
         // Lock-free subscribe: the handler is combined into a snapshot, which is published with
         // CompareExchange. If another thread replaced the delegate in the meantime, the exchange
         // returns a different instance and the loop retries with it, so no concurrent
         // subscription is lost.
         add
         {
            EventHandler _DisplaySummaryLUTUpdated;
            EventHandler _DisplaySummaryLUTUpdated2 = this._DisplaySummaryLUTUpdated;
            do
            {
               _DisplaySummaryLUTUpdated = _DisplaySummaryLUTUpdated2;
               EventHandler value2 = (EventHandler)Delegate.Combine(_DisplaySummaryLUTUpdated, value);
               _DisplaySummaryLUTUpdated2 = Interlocked.CompareExchange<EventHandler>(ref this._DisplaySummaryLUTUpdated, value2, _DisplaySummaryLUTUpdated);
            }
            while (_DisplaySummaryLUTUpdated2 != _DisplaySummaryLUTUpdated);
         }
         // Same compare-and-swap loop as add, but using Delegate.Remove. Removing a handler that
         // was never added leaves the invocation list unchanged.
         remove
         {
            EventHandler _DisplaySummaryLUTUpdated;
            EventHandler _DisplaySummaryLUTUpdated2 = this._DisplaySummaryLUTUpdated;
            do
            {
               _DisplaySummaryLUTUpdated = _DisplaySummaryLUTUpdated2;
               EventHandler value2 = (EventHandler)Delegate.Remove(_DisplaySummaryLUTUpdated, value);
               _DisplaySummaryLUTUpdated2 = Interlocked.CompareExchange<EventHandler>(ref this._DisplaySummaryLUTUpdated, value2, _DisplaySummaryLUTUpdated);
            }
            while (_DisplaySummaryLUTUpdated2 != _DisplaySummaryLUTUpdated);
         }
      }

      /// <param name="e">Arguments to associate with the events.</param>
      /// <summary>Raises the DisplaySummaryLUTUpdated event.</summary>
      //----------------------------------------------------------------
      protected void OnDisplaySummaryLUTUpdated(EventArgs e)
      {
         // The event is raised only when at least one handler is attached, and handlers receive
         // this settings object as the sender.
         if (this._DisplaySummaryLUTUpdated != null)
         {
            this._DisplaySummaryLUTUpdated(this, e);
         }
      }


      /// <summary>
      /// Backing delegate for PropertyChanged, maintained with the same compare-and-swap pattern as
      /// the summary LUT event.
      /// </summary>
      private PropertyChangedEventHandler _PropertyChanged;
      /// <summary>
      /// Occurs when a property value changes.
      /// </summary>
      //------------------------------------------
      public event PropertyChangedEventHandler PropertyChanged
      {
         // Retries exactly like the DisplaySummaryLUTUpdated accessor, so concurrent add and
         // remove calls cannot overwrite each other.
         add
         {
            PropertyChangedEventHandler _PropertyChanged;
            PropertyChangedEventHandler _PropertyChanged2 = this._PropertyChanged;
            do
            {
               _PropertyChanged = _PropertyChanged2;
               PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
               _PropertyChanged2 = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, value2, _PropertyChanged);
            }
            while (_PropertyChanged2 != _PropertyChanged);
         }
         remove
         {
            PropertyChangedEventHandler _PropertyChanged;
            PropertyChangedEventHandler _PropertyChanged2 = this._PropertyChanged;
            do
            {
               _PropertyChanged = _PropertyChanged2;
               PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
               _PropertyChanged2 = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, value2, _PropertyChanged);
            }
            while (_PropertyChanged2 != _PropertyChanged);
         }
      }

      /// <param name="name">Name to associate with the event.</param>
      /// <summary>Raises the PropertyChanged event.</summary>
      //---------------------------------------------------------
      protected void OnPropertyChanged(String name)
      {
         // In this class, only the DisplaySummaryLUT setter raises this. The name passed in is
         // whatever the caller supplies.
         if (this._PropertyChanged != null)
         {
            this._PropertyChanged(this, new PropertyChangedEventArgs(name));
         }
      }
      #endregion

      #region Public Properties

      /// <summary>
      /// Determines whether or not the data was inverted.
      /// </summary>
      //----------------------------------------------------
      public bool Inverted
      {
         get { return this.m_Inverted; }
         // Plain assignment: changing Inverted raises no PropertyChanged and leaves
         // DisplaySummaryLUT as it is until UpdateDisplaySummaryLUT rebuilds it.
         set { this.m_Inverted = value; }
      }

      /// <summary>
      /// A composite LUT that reflects the combined effect of Modality and VOI transforms.  
      /// </summary>
      //------------------------------------------------------------------------------------------
      [EditorBrowsable( EditorBrowsableState.Advanced )]
      public ImGearLUT DisplaySummaryLUT
      {
         get { return this.mSummaryLut; }
         set
         {
            // Assigning a value that is equal by != to the stored one raises no notification; this
            // includes assigning null when the cache is already null.
            if ( this.mSummaryLut != value )
            {
               this.mSummaryLut = value;
               // The property name passed to listeners is taken from the resource table rather
               // than written as a literal.
               this.OnPropertyChanged( ResourceStrings.Get( 198181 ));
            }
         }
      }

      #endregion

      #region Public Methods


      /// <summary>
      /// Creates a deep copy of the current instance.
      /// </summary>
      /// <returns>A new object that is a deep copy of the current instance.</returns>
      //------------------------------------------------------------------------------
      public ImGearDICOMDisplaySettings Clone()
      {
         // The new instance starts with no summary LUT and no event subscribers. Only the four
         // chain members and Inverted carry over, and each non-null member is copied through its
         // own Clone.
         ImGearDICOMDisplaySettings settings = new ImGearDICOMDisplaySettings();
         if ( this.Modality != null )
         {
            settings.Modality = this.Modality.Clone();
         }
         if ( this.VOI != null )
         {
            settings.VOI = this.VOI.Clone();
         }
         if ( this.PresentationLUT != null )
         {
            // The result of Clone is cast back to ImGearFullLUT, so the copy keeps the full-table
            // type that AddModifyersToLut indexes.
            settings.PresentationLUT = ( ImGearFullLUT )this.PresentationLUT.Clone();
         }
         if ( this.StandardDisplayLUT != null )
         {
            settings.StandardDisplayLUT = ( ImGearFullLUT )this.StandardDisplayLUT.Clone();
         }
         settings.Inverted = this.Inverted;
         return settings;
      }

      #endregion
      #region IImGearDICOMDisplaySettings Members

      /// <summary>
      /// Explicit interface implementation that forwards to the typed Clone, so both return the
      /// same kind of deep copy.
      /// </summary>
      IImGearDICOMDisplaySettings IImGearDICOMDisplaySettings.Clone()
      {
         return this.Clone();
      }

      #endregion

      /// <summary>
      /// True when neither Modality nor VOI carries a LUT. In that case the modality, VOI and
      /// inversion steps fold into a single linear transform; a Modality with only a rescale, or a
      /// VOI with only a window, still counts as having no LUT.
      /// </summary>
      private bool NoFullLutOperators()
      {
         return ((this.Modality == null) || (this.Modality.LUT == null)) && ((this.VOI == null) || (this.VOI.LUT == null));
      }

      /// <summary>
      /// Composes the modality rescale, the VOI window and optional inversion into one slope and
      /// intercept at the given depth. AddModifyersToLut uses the result only when
      /// NoFullLutOperators is true.
      /// </summary>
      private ImGearLinearTransform GetDefaultDisplayTransform( int depth )
      {
         ImGearLinearTransform transform2;
         if (this.Modality != null)
         {
            // Without a Modality, the rescale step is the identity transform.
            transform2 = this.Modality.Rescale;
         }
         else
         {
            transform2 = ImGearLinearTransform.CreateIdentity();
         }
         // Without a VOI, a window spanning 0 to the depth's maximum is used. Depths above 16 bits
         // go through the 64-bit factory, while 16 or fewer cast the maximum to int.
         ImGearVOIWindow window = (this.VOI == null) ? ((depth > 0x10) ? ImGearVOIWindow.CreateFromMinMax64(0L, DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue(depth)) : ImGearVOIWindow.CreateFromMinMax(0, (int)DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue(depth))) : this.VOI.Window;
         ImGearLinearTransform transform = window.CalculateLinearTransform(depth);
         // Applying rescale y = s1*x + i1 and then window z = s2*y + i2 gives z = (s1*s2)*x +
         // (s2*i1 + i2). For example, rescale slope 2 and intercept -100 followed by window slope
         // 0.5 and intercept 10 give slope 1 and intercept -40.
         transform2.Slope *= transform.Slope;
         transform2.Intercept = (transform.Slope * transform2.Intercept) + transform.Intercept;
         if (this.Inverted)
         {
            // Reflects the result: slope -s and intercept max - i give z' = max - z, where max is
            // TranslateBitsDeptToMaxValue(depth).
            uint max = DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue(depth);
            transform2.Slope = -transform2.Slope;
            transform2.Intercept = max - transform2.Intercept;
         }
         return transform2;
      }

      /// <returns def="N">This method does not return a value.</returns>
      //------------------------------------------------------------------------------------------
      /// <summary>
      /// This method updates the Summary LUT based on changes in the DICOM tags to the raster image.
      /// </summary>
      /// <param name="dib">A reference to the current raster image.</param>
      //------------------------------------------------------------------------------
      public void UpdateDisplaySummaryLUT( ImGearDIB dib )
      {
         // Input depth and signedness come from the first channel, and the output is always
         // sm_DefaultDisplayDepth, unsigned. PrepareSummaryLUT may keep the cached LUT, replace it
         // (raising PropertyChanged) or set it to null.
         this.PrepareSummaryLUT( dib.ChannelDepths[0], dib.Signed, sm_DefaultDisplayDepth, false );
         // Null here means neither Modality nor VOI is set, so no table is filled and
         // DisplaySummaryLUTUpdated is not raised.
         if ( this.DisplaySummaryLUT != null )
         {
            // Refills every entry in place, so listeners holding the same LUT instance see the new
            // contents even when PrepareSummaryLUT kept it.
            this.AddModifyersToLut( this.DisplaySummaryLUT );

            this.OnDisplaySummaryLUTUpdated( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Always builds a fresh LUT, independent of the cached DisplaySummaryLUT. Its input follows
      /// the DIB's first channel, and its output has the given depth and signedness. Unlike
      /// PrepareSummaryLUT, it builds a LUT even when Modality and VOI are both null;
      /// AddModifyersToLut then applies the default full-range transform.
      /// </summary>
      internal ImGearLUT BuildSummaryLUT(ImGearDIB dib, int depth, bool signed)
      {
         ImGearLUT dataLut = null;
         // Above 16 bits a full table would need 2^depth entries, so a slope-and-intercept LUT is
         // used instead, and AddModifyersToLut only sets its linear transform.
         if (dib.ChannelDepths[0] > 0x10)
         {
            dataLut = new ImGearLinearLUT(dib.ChannelDepths[0], dib.Signed, depth, signed);
         }
         else
         {
            dataLut = new ImGearFullLUT(dib.ChannelDepths[0], dib.Signed, depth, signed);
         }
         this.AddModifyersToLut(dataLut);
         return dataLut;
      }

      /// <summary>
      /// Builds a summary LUT from the display settings and the image.
      /// </summary>
      //-------------------------------------------------------------------
      public ImGearLUT BuildSummaryLUT(ImGearDIB dib)
      {
         // Output depth equals input depth and is unsigned, so for example a 12-bit signed image
         // maps to a 12-bit unsigned table.
         return this.BuildSummaryLUT(dib, dib.ChannelDepths[0], false);
      }

      /// <summary>
      /// Applies display settings to the image to produce a human viewabale image.
      /// </summary>
      /// <param name="page">The image to apply display settings to.</param>
      /// <remarks>
      /// During this methods execution the image may be transformed 
      /// by LUT's. On execution completion the displaySettings property
      /// is set to null.
      /// </remarks>
      //-----------------------------------------------------------------
      internal static void ApplyContrast( ImGearRasterPage page )
      {
         // Nothing happens when the page carries no display settings; this includes a second call
         // after this method has cleared them.
         if (page.DICOMDisplaySettings != null)
         {
            // The LUT keeps the image's own depth, so the transform changes pixel values but not
            // bit depth.
            ImGearLUT dataLut = (page.DICOMDisplaySettings as ImGearDICOMDisplaySettings).BuildSummaryLUT(page.DIB, page.DIB.ChannelDepths[0], false);
            ImGearMultichannelLUT viewLut = new ImGearMultichannelLUT(1);
            viewLut[0] = dataLut;
            ImGearRasterProcessing.TransformWithLUT(page, viewLut);
            // The summary LUT was built with unsigned output, so the transformed pixels are now
            // unsigned.
            page.DIB.Signed = false;

            // From here on the page's pixels already hold display values, and the page carries no
            // display settings.
            page.DICOMDisplaySettings = null;
         }
      }

      /// <summary>
      /// Widens a boxed LUT entry to int. Bytes map to 0..255, and Int16 values are masked to
      /// 0..65535, so (short)-1 becomes 65535. An int passes through unchanged; any other type, or
      /// null, yields 0.
      /// </summary>
      private static int ToInt32(Object obj)
      {
         int ret = 0;
         if (obj is Byte)
         {
            ret = (int)((byte)(obj)) & 0x00FF;
         }
         else if (obj is Int16)
         {
            ret = (int)((short)(obj)) & 0xFFFF;
         }
         else if (obj is int)
         {
            ret = (int)obj;
         }
         return ret;
      }

      /// <summary>
      /// Fills summaryLut so that each input value maps through the whole display chain. For a full
      /// table every entry is computed one by one; for a linear LUT only slope and intercept are
      /// set. Callers must create the LUT with the right depths first.
      /// </summary>
      private void AddModifyersToLut( ImGearLUT summaryLut )
      {
         if ( summaryLut is ImGearFullLUT )
         {
            ImGearFullLUT lut = summaryLut as ImGearFullLUT;

            //Init variables based on input summaryLut 
            int outputDepth = DICOMTagsStaticFunctions.TranslateBitsDeptToStorageDepth( lut.OutputDepth );
            int val;

            // Get the Lut's display depth and determine how that determines in-between depths.
            int displayDepth = ( this.PresentationLUT != null ) ? this.PresentationLUT.InputDepth : ( this.StandardDisplayLUT != null ) ? this.StandardDisplayLUT.InputDepth : lut.OutputDepth;

            // Get the default display slope/intercept
            ImGearLinearTransform displayModTransform = ImGearLinearTransform.CreateIdentity();
            ImGearLinearTransform defaultTransform;
            // When neither Modality nor VOI has a LUT, the modality rescale, VOI window and
            // inversion are folded at displayDepth into one transform. Otherwise defaultTransform
            // stays identity, and the loop never reads it.
            if (this.NoFullLutOperators())
            {
               defaultTransform = this.GetDefaultDisplayTransform(displayDepth);
            }
            else
            {
               defaultTransform = ImGearLinearTransform.CreateIdentity();
            }

            // Variables for applying modifyers.
            int maxVal = ( 1 << lut.InputDepth );

            int modMinVal = 0; // Modality LUT lower limit
            int modMaxVal = 0; // Modality LUT upper limit
            // The as cast yields null when Modality.LUT is not a full LUT; the loop then applies
            // the modality rescale instead.
            ImGearFullLUT modLut = ( this.Modality != null ) ? this.Modality.LUT as ImGearFullLUT : null;

            int vmMinVal = 0; // VOI LUT lower limit
            int vmMaxVal = 0; // VOI LUT upper limit
            ImGearFullLUT vmLut = ( this.VOI != null ) ? this.VOI.LUT as ImGearFullLUT : null;


            // maxVal tracks the exclusive top of the value range after each stage. A modality LUT,
            // a VOI LUT or window, and a presentation LUT each reset it when present, so the last
            // of these decides the range that mult maps from.
            if ( this.Modality != null && this.Modality.LUT != null )
            {
               // Signed ranges are centred on zero: RawEntries 4096 gives -2048..2047, while
               // unsigned input gives 0..4095. Pixels outside the range are clamped before the
               // lookup.
               modMinVal = lut.InputIsSigned ? -( this.Modality.RawEntries / 2 ) : 0;
               modMaxVal = modMinVal + this.Modality.RawEntries - 1;
               maxVal = ( 1 << this.Modality.LUT.OutputDepth );
            }

            if ( this.VOI != null && this.VOI.LUT != null )
            {
               vmMinVal = lut.InputIsSigned ? -( this.VOI.RawEntries / 2 ) : 0;
               vmMaxVal = vmMinVal + this.VOI.RawEntries - 1;
               maxVal = ( 1 << this.VOI.LUT.OutputDepth );
            }
            else if ( this.VOI != null )
            {
               // A VOI with a window only: the window is mapped to displayDepth, and the range
               // becomes 2^displayDepth values.
               displayModTransform = this.VOI.Window.CalculateLinearTransform( displayDepth );
               maxVal = ( 1 << displayDepth );
            }

            // The inversion bounds and presMaxVal are fixed here, before a presentation LUT can
            // change maxVal, so they describe the range leaving the VOI step. For example, maxVal
            // 256 gives inverseMax 255.
            int inverseMin = 0;
            int inverseMax = maxVal - 1;

            int presMaxVal = maxVal - 1;
            int presMinVal = 0;
            int presHigLim = 0;
            double presMult = 0;

            if ( this.PresentationLUT != null )
            {
               // Sets the presentation LUT's input clamp range and presMult. presMult rescales the
               // presentation output range to the input range of the next stage: the standard
               // display LUT if there is one, otherwise the summary LUT's output.
               presMinVal = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMinValue( this.PresentationLUT.InputDepth );
               presHigLim = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( this.PresentationLUT.InputDepth );
               presMult = ( double )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( this.StandardDisplayLUT != null ? this.StandardDisplayLUT.InputDepth : lut.OutputDepth ) / ( double )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( this.PresentationLUT.OutputDepth );
               maxVal = ( 1 << this.PresentationLUT.OutputDepth );
            }

            int standardDisplayMinVal = 0;
            int standardDisplayHigLim = 0;
            double standardDisplayMult = 0;
            if ( this.StandardDisplayLUT != null )
            {
               // Same setup for the standard display LUT, whose output range is scaled to the
               // summary LUT's output range.
               standardDisplayMinVal = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMinValue( this.StandardDisplayLUT.InputDepth );
               standardDisplayHigLim = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( this.StandardDisplayLUT.InputDepth );
               standardDisplayMult = ( double )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( lut.OutputDepth ) / ( double )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( this.StandardDisplayLUT.OutputDepth );
            }

            // Final clamp bounds, taken from the summary LUT's output depth.
            int outputMinVal = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMinValue( lut.OutputDepth );
            int outputHigLim = ( int )DICOMTagsStaticFunctions.TranslateBitsDeptToMaxValue( lut.OutputDepth );
            // For a signed LUT the start is the signed minimum. The uint cast and the later int
            // cast both wrap unchecked, so a negative start such as -2048 survives the round trip,
            // and the loop visits exactly Table.Length input values.
            uint entryStart = lut.InputIsSigned ? ( uint )DICOMTagsStaticFunctions.TranslateBitsDeptToSignedMinValue( lut.InputDepth ) : DICOMTagsStaticFunctions.TranslateBitsDeptToMinValue( lut.InputDepth );
            int entryEnd = ( int )entryStart + lut.Table.Length;

            int index;
            // Maps 0..maxVal-1 onto the summary LUT's full output range. For example, maxVal 4096
            // with 8-bit output gives 255/4095, so after rounding 4095 becomes 255 and 2048
            // becomes 128.
            double mult = ( ( 1 << lut.OutputDepth ) - 1 ) / ( double )( maxVal - 1 );

            // Holds the result of NoFullLutOperators, so it is true when no Modality or VOI LUT
            // exists; the single precomputed transform then replaces the stepwise branch.
            bool fullLuts = this.NoFullLutOperators();

            // loop on all the entries in the LUT, aplying the modifyers
            for ( int scale = ( int )entryStart; scale < entryEnd; scale++ )
            {
               // val starts as the raw input value, which is negative for part of the range when
               // the input is signed.
               val = scale;

               if (fullLuts)
               {
                  // Rounds half away from zero, so 2.5 becomes 3 and -2.5 becomes -3; a plain cast
                  // would truncate both toward zero.
                  double doubVal = ((val * defaultTransform.Slope) + defaultTransform.Intercept);
                  val = (int)(doubVal > 0 ? doubVal + 0.5 : doubVal - 0.5);
               }
               else
               {
                  // Modality LUT
                  if ( modLut != null )
                  {
                     // Clamped to the modality table's range, so out-of-range pixels take the
                     // first or last entry. GetTableIndex then turns the possibly negative value
                     // into an array position.
                     val = global::A.ImGearMath.Clamp( modMinVal, val, modMaxVal );
                     val = ToInt32(modLut.Table.GetValue((int)modLut.GetTableIndex(val)));
                  }
                  else if ( this.Modality != null )
                  {
                     // Ensure we handle negatives right.
                     double doubVal = ( ( ( double )this.Modality.Rescale.Slope * val ) + this.Modality.Rescale.Intercept );
                     // Same half-away-from-zero rounding as above. For example, slope 1 and
                     // intercept -1024 turn input 0 into -1024.
                     if ( doubVal > 0 )
                        val = ( int )( doubVal + 0.5 );
                     else
                        val = ( int )( doubVal - 0.5 );
                  }

                  // VOI LUT
                  if ( vmLut != null )
                  {
                     // The VOI LUT input is clamped to its own range, in the same way as for the
                     // modality LUT.
                     val = global::A.ImGearMath.Clamp( vmMinVal, val, vmMaxVal );
                     val = ToInt32(vmLut.Table.GetValue((int)vmLut.GetTableIndex(val)));
                  }
                  else
                  {
                     // Without a VOI LUT, displayModTransform is the window transform when a VOI
                     // exists, and the identity when VOI is null.
                     double doubVal = ( val * displayModTransform.Slope ) + displayModTransform.Intercept;
                     val = ( int )( doubVal > 0 ? doubVal + 0.5 : doubVal - 0.5 );
                  }

                  // Inversion
                  if ( this.Inverted )
                  {
                     // Clamps, then takes the bitwise complement masked by presMaxVal. With
                     // presMaxVal 255, 10 becomes 245 and 0 becomes 255. In the single-transform
                     // path, inversion is already part of defaultTransform.
                     val = global::A.ImGearMath.Clamp( inverseMin, val, inverseMax );
                     val = ~val & presMaxVal;
                  }
               }

               // Presentation LUT
               if ( this.PresentationLUT != null )
               {
                  // The presentation LUT is indexed within its input range, and its output is
                  // rescaled by presMult with rounding.
                  val = global::A.ImGearMath.Clamp( presMinVal, val, presHigLim );
                  val = this.PresentationLUT[val];
                  val = ( int )( val * presMult + 0.5 );
               }

               // StandardDisplayLUT
               if ( this.StandardDisplayLUT != null )
               {
                  // The standard display LUT is indexed within its input range, and its output is
                  // scaled to the summary LUT's output range.
                  val = global::A.ImGearMath.Clamp( standardDisplayMinVal, val, standardDisplayHigLim );
                  val = this.StandardDisplayLUT[val];
                  val = ( int )( val * standardDisplayMult + 0.5 );
               }

               // if the summary LUT's size is less than the input's, we should normalize
               val = ( int )( val * mult + 0.5 );

               // Apply Max and Min
               val = global::A.ImGearMath.Clamp( outputMinVal, val, outputHigLim );

               // Set index and value in table
               index = ( int )lut.GetTableIndex( scale );
               // Chooses the table's element type from the output storage depth.
               // Convert.ChangeType returns the table object itself when it already has that array
               // type, so the store lands in the LUT. Byte and Int16 stores keep the low 8 or 16
               // bits, and any other storage depth writes nothing.
               switch ( outputDepth )
               {
                  case 8:
                     ( ( byte[] )Convert.ChangeType( lut.Table, typeof( byte[] ) ) )[index] = ( byte )( val & 0xFF );
                     break;
                  case 16:
                     ( ( Int16[] )Convert.ChangeType( lut.Table, typeof( Int16[] ) ) )[index] = ( Int16 )( val & 0xFFFF );
                     break;
                  case 32:
                     ( ( int[] )Convert.ChangeType( lut.Table, typeof( int[] ) ) )[index] = val;
                     break;
                  default:
                     break;
               }
            }
         }
         else if ( summaryLut is ImGearLinearLUT )
         {
            // Linear LUT for inputs above 16 bits: only one slope and intercept fit, so the
            // identity is stored when Modality or VOI has a LUT. Presentation and standard display
            // LUTs are not applied on this path.
            ImGearLinearLUT lut = ( ImGearLinearLUT )summaryLut;

            ImGearLinearTransform dTransform = ( this.NoFullLutOperators() ) ? this.GetDefaultDisplayTransform( lut.OutputDepth ) : ImGearLinearTransform.CreateIdentity();
            lut.Slope = dTransform.Slope;
            lut.Intercept = dTransform.Intercept;
         }

      }

      /// <summary>
      /// Decides whether the cached summary LUT can be reused. With Modality or VOI set, a missing
      /// LUT, or one whose input or output depth or signedness differs, is replaced through the
      /// setter, which raises PropertyChanged; a matching one is kept. With both unset, the cache
      /// becomes null.
      /// </summary>
      private void PrepareSummaryLUT(int inputDepth, bool inputSigned, int outputDepth, bool outputSigned)
      {
         if (((this.VOI != null) || (this.Modality != null)) && ((this.DisplaySummaryLUT == null) || ((this.DisplaySummaryLUT.InputDepth != inputDepth) || (this.DisplaySummaryLUT.InputIsSigned != inputSigned) || (this.DisplaySummaryLUT.OutputDepth != outputDepth) || (this.DisplaySummaryLUT.OutputIsSigned != outputSigned))))
         {
            // Above 16 bits a slope-and-intercept LUT replaces the full table, matching
            // BuildSummaryLUT.
            if (inputDepth > 0x10)
            {
               this.DisplaySummaryLUT = new ImGearLinearLUT(inputDepth, inputSigned, outputDepth, outputSigned);
            }
            else
            {
               this.DisplaySummaryLUT = new ImGearFullLUT(inputDepth, inputSigned, outputDepth, outputSigned);
            }
         }
         else if ((this.VOI == null) && (this.Modality == null))
         {
            this.DisplaySummaryLUT = null;
         }
      }

      /// <summary>
      /// Resets only Modality and VOI. Inverted is reset by ExtractInverted, while PresentationLUT
      /// and StandardDisplayLUT keep their values.
      /// </summary>
      private void ClearDisplaySettings()
      {
         this.Modality = null;
         this.VOI = null;
      }

      /// <returns def="N">This method does not return a value.</returns>
      //-------------------------------------------------------------------------------------------------------
      /// <summary>
      /// This method extracts DICOM display settings from a metadata tree object.
      /// </summary>
      /// <param name="metadata">The metadata tree obejct that is to be extracted.</param>
      //------------------------------------------------------------------------------
      public void UpdateFromMetadata(ImGearMetadataHead metadata)
      {
         // When no domain tree is found, nothing changes, not even the clearing done by
         // UpdateFromObjectsMetadataTree.
         ImGearMetadataTree objectsTree = GetDomainsTreeFromMetadataHead(metadata);

         if (objectsTree != null)
         {
            this.UpdateFromObjectsMetadataTree(objectsTree);
         }
      }

      internal void UpdateFromObjectsMetadataTree(ImGearMetadataTree meta)
      {
         // Clearing comes first, so a tree lacking rescale, window or LUT tags leaves Modality or
         // VOI null. A tree of another format is also cleared before the method returns.
         this.ClearDisplaySettings();

         if (meta.Format != ImGearMetadataFormats.ImGeareMFDicom3)
            return;

         // Runs modality, then VOI, then inversion. Each Extract step sets only what it finds in
         // the tree.
         this.ExtractModality(meta);

         this.ExtractVOI(meta);

         this.ExtractInverted(meta);
      }

      /// <summary>
      /// Writes the settings back into an image tree; trees of another format are left unchanged.
      /// Modality tags are written only when Modality is set and VOI tags only when VOI is set,
      /// while PhotometricInterpretation is always written.
      /// </summary>
      internal void UpdateObjectsMetadataTreeFromThis(ImGearMetadataTree meta)
      {
         if (meta.Format != ImGearMetadataFormats.ImGeareMFDicom3)
            return;

         this.UpdateModalityMetadataFromDisplaySettings(meta);

         this.UpdateVOITags(meta);

         this.UpdatePhotometricInterpretationTag(meta);

      }


      //---------------------------------------------------------------------------
      /// <summary>
      /// This method extracts Presentation-State DICOM display settings from a metadata tree object.
      /// </summary>
      /// <param name="metadata">The metadata tree obejct that is to be extracted.</param>
      //---------------------------------------------------------------------------------------------
      public void UpdateFromPresStateMetadata(ImGearMetadataHead metadata)
      {
         // Unlike UpdateFromMetadata, the presentation-state path does not clear first. Values
         // read earlier from the image therefore stay unless the presentation state supplies
         // replacements.
         ImGearMetadataTree objectsTree = GetDomainsTreeFromMetadataHead(metadata);

         if (objectsTree != null)
         {
            this.UpdateFromPresentationStateObjectsMetadataTree(objectsTree);
         }
      }

      internal void UpdateFromPresentationStateObjectsMetadataTree(ImGearMetadataTree meta)
      {
         if (meta.Format != ImGearMetadataFormats.ImGeareMFDicom3)
            return;

         this.ExtractModality(meta);

         // Extract display settings
         ImGearMetadataTree seq = null;
         // The VOI is taken from the first item of the Softcopy VOI LUT Sequence.
         ImGearMetadataTree internalTree = (ImGearMetadataTree)meta.Children.LookUp(SoftcopyVOILUTSequenceTag);
         if (internalTree != null)
         {
            seq = (ImGearMetadataTree)internalTree.Children.LookUp(SequenceItemTag);
            if (seq != null)
            {
               this.ExtractVOI(seq);
            }
         }

         // Falls back to the top-level window or VOI LUT tags only when VOI is still null. A VOI
         // kept from an earlier image read therefore blocks this fallback.
         if (this.VOI == null)
         {
            this.ExtractVOI(meta); // If not found look in main tag
         }

         // An IDENTITY shape string removes the presentation LUT. Any other shape string leaves
         // PresentationLUT as it was, and the sequence is not read. The Presentation LUT Sequence
         // is read only when the shape tag is absent or does not hold a string.
         ImGearMetadataLeaf tag1 = (ImGearMetadataLeaf)meta.Children.LookUp((int)ImGearDICOMTagsIDs.PresentationLutShape);
         if (tag1 != null && tag1.Data is string)
         {
            if ((string)tag1.Data == sm_PresentationLutShapeConstants.IDENTITY)
            {
               this.PresentationLUT = null;
               return;
            }
         }
         else
         {
            internalTree = (ImGearMetadataTree)meta.Children.LookUp(PresentationLutSequenceTag);
            if (internalTree != null)
            {
               seq = (ImGearMetadataTree)internalTree.Children.LookUp(SequenceItemTag);
               if (seq != null)
               {
                  this.ExtractPresentationLut(seq);
               }
            }
         }
      }

      /// <summary>
      /// Rewrites the presentation-state tags from the current settings. Each group is removed
      /// first and rebuilt with a single item, so no old sequence remains beside the new one. New
      /// sequences are appended with Add.
      /// </summary>
      internal void UpdatePresentationStateObjectsMetadataTreeFromThis(ImGearMetadataTree meta)
      {
         if (meta.Format != ImGearMetadataFormats.ImGeareMFDicom3)
            return;

         ImGearMetadataTree internalTree = null;
         ImGearMetadataTree seq = null;

         // Modality
         meta.Children.Remove((int)ImGearDICOMTagsIDs.ModalityLUTSequence);
         // With a Modality LUT, the rescale tags are deleted so that only the LUT sequence
         // describes the modality step; with a rescale only, slope and intercept are written. A
         // null Modality leaves any existing rescale tags in place.
         if (this.Modality != null)
         {
            if (this.Modality.LUT != null)
            {
               DICOMMetadataHelper.DeleteTag(meta, ImGearDICOMTagsIDs.RescaleSlope);
               DICOMMetadataHelper.DeleteTag(meta, ImGearDICOMTagsIDs.RescaleIntercept);

               internalTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, (int)ImGearDICOMTagsIDs.ModalityLUTSequence);
               seq = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SequenceItemTag);
               UpdateLutInMetadata(seq, this.Modality.LUT);
               internalTree.Children.Add(seq);
               meta.Children.Add(internalTree);
            }
            else
            {
               DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.RescaleSlope, this.Modality.Rescale.Slope);
               DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.RescaleIntercept, this.Modality.Rescale.Intercept);
            }
         }

         // VOI
         meta.Children.Remove(SoftcopyVOILUTSequenceTag);
         if (this.VOI != null)
         {
            internalTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SoftcopyVOILUTSequenceTag);
            seq = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SequenceItemTag);
            if (this.VOI.LUT != null)
            {
               UpdateLutInMetadata(seq, this.VOI.LUT);
            }
            // Window center and width are written into the item even when a VOI LUT is present as
            // well.
            DICOMMetadataHelper.SetTagValue(seq, ImGearDICOMTagsIDs.WindowCenter, this.VOI.Window.Center64);
            DICOMMetadataHelper.SetTagValue(seq, ImGearDICOMTagsIDs.WindowWidth, this.VOI.Window.Width64);
            internalTree.Children.Add(seq);
            meta.Children.Add(internalTree);
         }

         // Presentation LUT
         meta.Children.Remove((int)ImGearDICOMTagsIDs.PresentationLutShape);
         // Both presentation forms are removed so that exactly one is written: the LUT sequence
         // when a presentation LUT exists, otherwise an IDENTITY shape.
         meta.Children.Remove(PresentationLutSequenceTag);
         if (this.PresentationLUT != null)
         {
            internalTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, PresentationLutSequenceTag);
            seq = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SequenceItemTag);
            UpdateLutInMetadata(seq, this.PresentationLUT);
            internalTree.Children.Add(seq);
            meta.Children.Add(internalTree);
            return;
         }

         DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.PresentationLutShape, sm_PresentationLutShapeConstants.IDENTITY);
      }

      /// <summary>
      /// Updates the modality tags of an image tree in place. In an existing Modality LUT Sequence
      /// only the first item is rewritten, and if that sequence has no item nothing is written. A
      /// missing sequence is created and inserted with AddOrdered.
      /// </summary>
      private void UpdateModalityMetadataFromDisplaySettings(ImGearMetadataTree meta)
      {
         ImGearMetadataTree internalTree = null;
         ImGearMetadataTree seq = null;
         if (this.Modality != null)
         {
            if (this.Modality.LUT != null)
            {
               //array
               DICOMMetadataHelper.DeleteTag(meta, ImGearDICOMTagsIDs.RescaleSlope);
               DICOMMetadataHelper.DeleteTag(meta, ImGearDICOMTagsIDs.RescaleIntercept);

               internalTree = meta.Children.LookUp((int)ImGearDICOMTagsIDs.ModalityLUTSequence) as ImGearMetadataTree;
               if (internalTree != null)
               {
                  seq = internalTree.Children.LookUp(SequenceItemTag) as ImGearMetadataTree;
                  if (seq != null)
                  {
                     UpdateLutInMetadata(seq, this.Modality.LUT);
                  }
               }
               else
               {
                  internalTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, (int)ImGearDICOMTagsIDs.ModalityLUTSequence);
                  seq = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SequenceItemTag);

                  UpdateLutInMetadata(seq, this.Modality.LUT);

                  internalTree.Children.Add(seq);
                  meta.Children.AddOrdered(internalTree);
               }
            }
            else
            {
               DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.RescaleSlope, this.Modality.Rescale.Slope);

               DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.RescaleIntercept, this.Modality.Rescale.Intercept);
            }
         }
      }


      /// <summary>
      /// Reads the modality rescale and LUT. The rescale is accepted only when the slope and
      /// intercept leaves both exist, both hold a boxed Double, and the slope is non-zero;
      /// otherwise Modality stays as it was. A modality LUT, if found, is attached to the existing
      /// Modality or to a new one.
      /// </summary>
      private void ExtractModality(ImGearMetadataTree meta)
      {
         ImGearMetadataLeaf tag;

         ImGearLinearTransform transform = ImGearLinearTransform.CreateIdentity();

         bool loadRescales = true;
         tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.RescaleSlope);
         if (tag != null)
         {
            if (tag.Data is Double)
            {
               transform.Slope = (double)tag.Data;
            }
            else
            {
               loadRescales = false;
            }
         }
         else
         {
            loadRescales = false;
         }

         tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.RescaleIntercept);
         if (tag != null)
         {
            if (tag.Data is Double)
            {
               transform.Intercept = (Double)tag.Data;
            }
            else
            {
               loadRescales = false;
            }
         }
         else
         {
            loadRescales = false;
         }

         // A zero slope would map every pixel to the intercept, so it is treated as if no rescale
         // were present.
         if (transform.Slope == 0)
         {
            loadRescales = false;
         }

         if (loadRescales)
         {
            this.Modality = new ImGearModalityTransform();
            this.Modality.Rescale = transform;
         }

         // Extract modality LUT 
         ImGearFullLUT lut = ExtractLutFromMetadata(meta, ImGearDICOMTagsIDs.ModalityLUTSequence);
         if (lut != null)
         {
            if (this.Modality == null)
            {
               this.Modality = new ImGearModalityTransform();
            }

            this.Modality.LUT = lut;
            // RawEntries is a ushort, so a 65536-entry table records 65535, while smaller tables
            // record their exact length.
            this.Modality.RawEntries = lut.Table.Length > 65535 ? ( ushort )65535 : ( ushort )lut.Table.Length;
         }
      }


      /// <summary>
      /// Reads the VOI window and LUT. Only the first value of a multi-valued center or width is
      /// used. A window is set only when a center and a positive width are both found; otherwise
      /// VOI keeps any earlier value. A VOI LUT, if present, is attached to that VOI or to a new
      /// one.
      /// </summary>
      private void ExtractVOI(ImGearMetadataTree meta)
      {
         ImGearVOIWindow window = ImGearVOIWindow.CreateDefault();

         bool loadWindow = false;
         bool loadWindowWidth = false;

         // Center
         ImGearMetadataLeaf tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.WindowCenter);
         if (tag != null)
         {
            double[] doubArrTag = tag.Data as double[];
            if (doubArrTag != null)
            {
               if (doubArrTag.Length > 0)
               {
                  // Math.Floor(x + 0.5) rounds halves upward: 39.5 gives 40 and -39.5 gives -39.
                  window.Center64 = ( Int64 )Math.Floor( doubArrTag[0] + 0.5 );
                  loadWindow = true;
               }
            }
            else
            {
               if (tag.Data is Double)
               {
                  window.Center64 = ( Int64 )Math.Floor( ( Double )( tag.Data ) + 0.5 );
                  loadWindow = true;
               }
            }
         }

         // Width 
         tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.WindowWidth);
         if (tag != null)
         {
            double[] doubArrTag = tag.Data as double[];
            if (doubArrTag != null)
            {
               if (doubArrTag.Length > 0)
               {
                  // The width adds 0.5 and then truncates toward zero, so 0.4 gives 0 and is
                  // rejected, while 255.5 gives 256.
                  long val = ( Int64 )( doubArrTag[0] + 0.5 );
                  if (val > 0)
                  {
                     window.Width64 = val;
                     loadWindowWidth = true;
                  }
               }
            }
            else if (tag.Data is Double && ( ( Int64 )( ( Double )( tag.Data ) + 0.5 ) ) > 0)
            {
               window.Width64 = ( Int64 )( ( Double )( tag.Data ) + 0.5 );
               loadWindowWidth = true;
            }
         }

         if (loadWindow && loadWindowWidth)
         {
            this.VOI = new ImGearVOITransform();
            this.VOI.Window = window;
         }

         // Extract VOI LUT 
         ImGearFullLUT lut = ExtractLutFromMetadata(meta, ImGearDICOMTagsIDs.VOILUTSequence);
         if (lut != null)
         {
            if (this.VOI == null)
            {
               this.VOI = new ImGearVOITransform();
            }

            this.VOI.LUT = lut;
            this.VOI.RawEntries = ( lut.Table.Length > 65535 ) ? ( ushort )65535 : ( ushort )lut.Table.Length;
         }
      }

      /// <summary>
      /// Updates the VOI tags in an image tree. When a VOI LUT Sequence exists, every item in it
      /// receives the LUT; otherwise a single-item sequence is created and inserted with
      /// AddOrdered. Window center and width are written whenever VOI is set, even when only a LUT
      /// was loaded.
      /// </summary>
      private void UpdateVOITags(ImGearMetadataTree meta)
      {
         if (this.VOI != null)
         {
            if (this.VOI.LUT != null)
            {
               ImGearMetadataTree seq;
               ImGearMetadataTree internalTree = meta.Children.LookUp((int)ImGearDICOMTagsIDs.VOILUTSequence) as ImGearMetadataTree;
               if (internalTree != null)
               {
                  foreach (ImGearMetadataNode node in internalTree.Children)
                  {
                     if (node.Tag == SequenceItemTag)
                     {
                        seq = node as ImGearMetadataTree;
                        if (seq != null)
                        {
                           UpdateLutInMetadata(seq, this.VOI.LUT);
                        }
                     }
                  }
               }
               else
               {
                  internalTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, (int)ImGearDICOMTagsIDs.VOILUTSequence);
                  seq = new ImGearMetadataTree(ImGearMetadataFormats.ImGeareMFDicom3, SequenceItemTag);
                  UpdateLutInMetadata(seq, this.VOI.LUT);
                  internalTree.Children.Add(seq);
                  meta.Children.AddOrdered(internalTree);
               }
            }

            DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.WindowCenter, this.VOI.Window.Center64);

            DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.WindowWidth, this.VOI.Window.Width64);
         }
      }


      /// <summary>
      /// Inverted becomes true only when PhotometricInterpretation is a string that starts with the
      /// MONOCHROME1 name. A missing tag, a non-string value, or another value such as MONOCHROME2
      /// gives false.
      /// </summary>
      private void ExtractInverted(ImGearMetadataTree meta)
      {
         this.Inverted = false;
         ImGearMetadataLeaf tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.PhotometricInterpretation);
         if (tag != null)
         {
            if (tag.Data is string)
            {
               if (((String)tag.Data).IndexOf(ImGearDICOMPhotoInterpretations.MONOCHROME1.ToString()) == 0)
               {
                  this.Inverted = true;
               }
            }
         }
      }


      /// <summary>
      /// Always writes MONOCHROME1 or MONOCHROME2 according to Inverted, replacing whatever value
      /// the tag held before.
      /// </summary>
      private void UpdatePhotometricInterpretationTag(ImGearMetadataTree meta)
      {
         string name;

         if (this.Inverted)
         {
            name = ImGearDICOMPhotoInterpretations.MONOCHROME1.ToString();
         }
         else
         {
            name = ImGearDICOMPhotoInterpretations.MONOCHROME2.ToString();
         }

         DICOMMetadataHelper.SetTagValue(meta, ImGearDICOMTagsIDs.PhotometricInterpretation, name);
      }


      /// <summary>
      /// Writes a LUT into a sequence item as a LUT Descriptor plus LUT Data. The descriptor states
      /// 2^InputDepth entries starting at 0, so input depth 12 gives {4096, 0, OutputDepth}, and
      /// depth 16 gives 65536, which is encoded as 0. Data is read from lut[0] upward, and each
      /// value is cast to ushort.
      /// </summary>
      private static void UpdateLutInMetadata(ImGearMetadataTree tree, ImGearLUT lut)
      {
         // The struct is not created with new, so all three fields must be assigned before
         // GetNumericMetadataValue may be called.
         PALETTECOLORDESCRIPTOR palDescriptor;
         palDescriptor.FirstMappedValue = 0;
         palDescriptor.EntriesCount = 1 << lut.InputDepth;
         palDescriptor.OutputDepth = lut.OutputDepth;
         ushort[] lutDescriptor = palDescriptor.GetNumericMetadataValue();

         DICOMMetadataHelper.SetTagArrayValue(tree, ImGearDICOMTagsIDs.LUTDescriptor, lutDescriptor);

         ushort[] shortData = new ushort[palDescriptor.EntriesCount];
         for (int i = 0; i < shortData.Length; i++)
         {
            shortData[i] = ( ushort )lut[i];
         }

         DICOMMetadataHelper.SetTagArrayValue(tree, ImGearDICOMTagsIDs.LUTData, shortData);
      }


      /// <summary>
      /// Builds a full LUT from the first item of the given sequence tag. Its input depth and
      /// signedness come from BitsStored and PixelRepresentation in the same tree, so the table
      /// covers the pixel range rather than the descriptor's count. Returns null when the sequence,
      /// the item, a descriptor with at least three values or non-empty data is missing, or when
      /// BitsStored is outside 1..16.
      /// </summary>
      private static ImGearFullLUT ExtractLutFromMetadata(ImGearMetadataTree meta, ImGearDICOMTagsIDs tagName)
      {
         // Without BitsStored or PixelRepresentation, the input is taken as 8 bits and unsigned.
         int inputDepth = 8;
         bool inputsigned = false;
         ImGearMetadataLeaf tag;

         // Get InputDepth
         tag = meta.Children.LookUpLeaf(BitsStoredTag);
         if (tag != null)
         {
            if (tag.Data is Array)
            {
               Array arrayData = ( Array )tag.Data;
               if (arrayData.Length > 0)
               {
                  // An array-valued BitsStored uses its first element.
                  inputDepth = Convert.ToInt32(arrayData.GetValue(0));
               }
            }
            else
            {
               inputDepth = (UInt16)tag.Data;
            }
         }

         // Get InputIsSigned
         tag = meta.Children.LookUpLeaf(PixelRepresentationTag);
         if (tag != null)
         {
            // A PixelRepresentation of 1 marks the input as signed; any other value leaves it
            // unsigned.
            if (1 == (UInt16)tag.Data)
            {
               inputsigned = true;
            }
         }

         // Check if exists
         ImGearMetadataTree lutTree = meta.Children.LookUpTreeByTag( ( int )tagName );
         if (lutTree != null)
         {
            lutTree = lutTree.Children.LookUpTreeByTag(SequenceItemTag);
            if (lutTree != null)
            {
               ImGearMetadataLeaf lutLeafDescriptor = null;
               ArrayList lutArrayDataLeavesAL = new ArrayList();
               int lutArrayDataCount = 0;
               ushort[] lutDescriptor;

               // Find lut descriptor tag an array data tags
               foreach (ImGearMetadataNode node in lutTree.Children)
               {
                  if (node is ImGearMetadataLeaf)
                  {
                     ImGearMetadataLeaf leaf = node as ImGearMetadataLeaf;
                     if ((int)ImGearDICOMTagsIDs.LUTDescriptor == leaf.Tag)
                     {
                        lutLeafDescriptor = leaf;
                     }
                     else if ((int)ImGearDICOMTagsIDs.LUTData == leaf.Tag)
                     {
                        if (leaf.Data is Array) // A precaution
                        {
                           // Only the first LUT Data leaf holding an array is kept, so later data
                           // leaves are ignored and the copy below reads a single array.
                           if (lutArrayDataLeavesAL.Count == 0) // Take 1st array data only
                           {
                              int i = lutArrayDataLeavesAL.Add(leaf);
                              lutArrayDataCount += (leaf.Data as Array).Length;
                           }
                        }
                     }
                  }
               }

               if (lutLeafDescriptor != null)
               {
                  lutDescriptor = lutLeafDescriptor.Data as ushort[];
               }
               else
               {
                  lutDescriptor = null;
               }

               int lutEntriesStart, lutEntriesCount, lutOutputDepth;

               // if all exist
               if (lutDescriptor != null && lutDescriptor.Length >= 3 && lutArrayDataCount > 0)
               {
                  if (inputDepth < 1 || inputDepth > 0x10)
                  {
                     return null;
                  }
                  // The descriptor holds, in order, the entry count, the first mapped input value
                  // and the bits per entry.
                  lutEntriesCount = lutDescriptor[0];
                  lutEntriesStart = lutDescriptor[1];
                  lutOutputDepth = lutDescriptor[2];

                  ushort[] lutArrayData = new ushort[lutArrayDataCount];
                  int targetIndex = 0;
                  foreach (ImGearMetadataLeaf leaf in lutArrayDataLeavesAL)
                  {
                     int subLutCount = (leaf.Data as Array).Length;
                     Array.Copy(leaf.Data as Array, 0, lutArrayData, targetIndex, subLutCount);
                     targetIndex += subLutCount;
                  }

                  // Perform a patch for specific cases
                  if ((lutOutputDepth == 16 && Convert.ToInt32(lutArrayData[0]) < 32768 && Convert.ToInt32(lutArrayData[lutArrayData.Length - 1]) < 32768) ||
                     (lutOutputDepth == 8 && Convert.ToInt32(lutArrayData[lutArrayData.Length - 1]) > 1024))
                  {
                     // Calculate depth according to array data
                     int maxEntry = Math.Max(Convert.ToInt32(lutArrayData[0]),Convert.ToInt32(lutArrayData[lutArrayData.Length - 1]));
                     // The declared depth is replaced when the data disagrees with it: the new
                     // depth is the smallest n with 2^n at least the larger of the first and last
                     // entries. For example, a declared 16 with entries 0..4095 gives 12, a
                     // declared 8 with a last entry of 2000 gives 11, and a maximum of 0 gives 0.
                     ushort outputDepthPatch = 0;
                     if (maxEntry > 0)
                     {
                        while ((1 << outputDepthPatch) < maxEntry)
                           outputDepthPatch++;
                     }
                     lutOutputDepth = outputDepthPatch;
                  }

                  // Create LUT
                  ImGearFullLUT ret = new ImGearFullLUT(inputDepth, inputsigned, lutOutputDepth, false);
                  int lutTableSize = ret.Table.Length;

                  // Prepare values from descriptor + validity checking 
                  int internalLutEntriesStart;
                  // A descriptor count of 0 sets the cap to 2 << 16, which is 131072, so the data
                  // length bounds the copy below.
                  if (lutEntriesCount == 0)
                  {
                     internalLutEntriesStart = 2 << 16;
                  }
                  else
                  {
                     internalLutEntriesStart = lutEntriesCount;
                  }

                  // The copy count is the smaller of the descriptor count and the available data;
                  // for example, a count of 4096 with 4000 data values copies 4000.
                  int ValidEntriesToCopyCount = internalLutEntriesStart;
                  if (ValidEntriesToCopyCount > lutArrayData.Length)
                  {
                     ValidEntriesToCopyCount = lutArrayData.Length;
                  }

                  int useEntriesStart, dataStart;

                  if (inputsigned)
                  {
                     // For signed input, the first mapped value is stored as a ushort and read
                     // back as two's complement. For example, 63488 becomes -(65535 - 63488 + 1) =
                     // -2048, while 100 stays 100.
                     useEntriesStart = lutEntriesStart > 32767 ? -( 65535 - lutEntriesStart + 1 ) : lutEntriesStart;
                     // Signed tables start at -2^(depth-1), so depth 12 starts at -2048.
                     dataStart = -( 1 << inputDepth ) / 2;
                  }
                  else
                  {
                     useEntriesStart = lutEntriesStart;
                     dataStart = 0;
                  }

                  // Three passes fill the table from dataStart up to dataStart plus the table
                  // length. Inputs below the first mapped value get the first data value, mapped
                  // inputs copy the data, and the rest repeat the last copied value. For example,
                  // with 8-bit unsigned input, first mapped value 10 and 100 values, inputs 0..9
                  // take data[0], 10..109 take data[0..99], and 110..255 take data[99].
                  int lutEntriesEnd = dataStart + lutTableSize;
                  int dataEnd = Math.Min(useEntriesStart + ValidEntriesToCopyCount, lutEntriesEnd);
                  int fillEnd = Math.Min(useEntriesStart, lutEntriesEnd);

                  int i;
                  for (i = dataStart; i < fillEnd; i++)
                  {
                     ret[i] = ( int )lutArrayData[0];
                  }

                  for (; i < dataEnd; i++)
                  {
                     ret[i] = ( int )lutArrayData[i - useEntriesStart];
                  }

                  for (; i < lutEntriesEnd; i++)
                  {
                     ret[i] = ( int )lutArrayData[ValidEntriesToCopyCount - 1];
                  }

                  return ret;
               }
            }
         }

         return null;
      }


      /// <summary>
      /// Loads the presentation LUT from a sequence item. The descriptor's count fixes the input
      /// depth (4096 entries give 12 bits; 0 gives 65536 entries and 16 bits), and its third value
      /// fixes the output depth. An output depth under 9, or a data length that differs from the
      /// table length, is reported as ErrorBadFileFormat. A missing or non-ushort[] descriptor
      /// leaves PresentationLUT unchanged, and missing data leaves the new table without loaded
      /// values.
      /// </summary>
      private void ExtractPresentationLut(ImGearMetadataTree meta)
      {
         ImGearMetadataLeaf tag;

         // Get data
         tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.LUTDescriptor);
         if (tag != null && tag.Data is ushort[])
         {
            ushort[] arrayData = (ushort[])tag.Data;
            PALETTECOLORDESCRIPTOR palDescriptor = new PALETTECOLORDESCRIPTOR(arrayData);

            if (palDescriptor.OutputDepth < 9) // min depth
            {
               ImGearException.ThrowError( ImGearErrorCodes.ErrorBadFileFormat, ResourceStrings.Get( 198216 ));
            }

            this.PresentationLUT = new ImGearFullLUT(palDescriptor.InputDepth, false, palDescriptor.OutputDepth, false);


            tag = meta.Children.LookUpLeaf((int)ImGearDICOMTagsIDs.LUTData);
            if (tag != null)
            {
               if (tag.Data is ushort[])
               {
                  arrayData = (ushort[])tag.Data;

                  if (arrayData.Length != this.PresentationLUT.Table.Length)
                  {
                     ImGearException.ThrowError( ImGearErrorCodes.ErrorBadFileFormat, ResourceStrings.Get( 198216 ));
                  }

                  for (int i = 0; i < arrayData.Length; i++)
                  {
                     this.PresentationLUT[i] = ( int )arrayData[i];
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns the child looked up under 7 in the head's top tree, or null when the head has no
      /// child.
      /// </summary>
      private ImGearMetadataTree GetDomainsTreeFromMetadataHead(ImGearMetadataHead metadata)
      {
         if (metadata.Child != null)
         {
            return (ImGearMetadataTree)((ImGearMetadataTree)metadata.Child).Children.LookUp(7);
         }

         return null;
      }

      /// <summary>
      /// Calculates auto VOI window for provided page.
      /// </summary>
      /// <param name="page">Page to calculate auto VOI window for</param>
      //------------------------------------------------------------------
      public void SetAutoVOITransform(ImGearRasterPage page)
      {
         // Sets a VOI window spanning the first channel's minimum and maximum after the modality
         // step. Any VOI LUT is dropped so the window takes effect, and Modality is read but not
         // changed.
         ImGearDIB dib = page.DIB;
         if (dib == null)
         {
            // A page without a DIB is reported as ErrorInvalidParameter.
            ImGearException.ThrowError(ImGearErrorCodes.ErrorInvalidParameter);
         }

         ImGearChannelStatistics[] channelStatistics = ImGearRasterProcessing.CalculateStatistics(page);

         if (this.VOI == null)
         {
            this.VOI = new ImGearVOITransform();
         }
         this.VOI.LUT = null;

         // Above 16 bits per channel, the 64-bit statistics and the 64-bit window factory are
         // used.
         if (dib.BitsPerChannel > 16)
         {
            long minValue = channelStatistics[0].Min64;
            long maxValue = channelStatistics[0].Max64;

            if (this.Modality != null)
            {
               if (this.Modality.LUT == null)
               {
                  // Applies the rescale, adds 0.5 and truncates toward zero. For example, slope 1
                  // and intercept -1024 turn a minimum of 0 into -1023 and a maximum of 4095 into
                  // 3071.
                  minValue = ( long )( this.Modality.Rescale.Slope * minValue + this.Modality.Rescale.Intercept + 0.5 );
                  maxValue = ( long )( this.Modality.Rescale.Slope * maxValue + this.Modality.Rescale.Intercept + 0.5 );
               }
               else
               {
                  ImGearFullLUT modLut = this.Modality.LUT as ImGearFullLUT;
                  // With a modality LUT, the value is masked with RawEntries - 1 before indexing.
                  // For example, RawEntries 4096 gives mask 4095, so 5000 reads entry 904.
                  long tableSize = ( this.Modality.RawEntries - 1 );
                  minValue = ToInt32(modLut.Table.GetValue((int)(minValue & tableSize & 0xFFFFFFFFL)));
                  maxValue = ToInt32(modLut.Table.GetValue((int)(maxValue & tableSize & 0xFFFFFFFFL)));
               }
            }

            this.VOI.Window = ImGearVOIWindow.CreateFromMinMax64(minValue, maxValue);
         }
         else
         {
            int minValue = channelStatistics[0].Min;
            int maxValue = channelStatistics[0].Max;

            if (this.Modality != null)
            {
               if (this.Modality.LUT == null)
               {
                  minValue = ( int )( this.Modality.Rescale.Slope * minValue + this.Modality.Rescale.Intercept + 0.5 );
                  maxValue = ( int )( this.Modality.Rescale.Slope * maxValue + this.Modality.Rescale.Intercept + 0.5 );
               }
               else
               {
                  ImGearFullLUT modLut = this.Modality.LUT as ImGearFullLUT;
                  // Same masking as the 64-bit branch, applied to int statistics.
                  int tableSize = ( this.Modality.RawEntries - 1 );
                  minValue = ToInt32(modLut.Table.GetValue(minValue & tableSize));
                  maxValue = ToInt32(modLut.Table.GetValue(maxValue & tableSize));
               }
            }
            this.VOI.Window = ImGearVOIWindow.CreateFromMinMax(minValue, maxValue);
         }
      }

      #region Caption Strings
      /// <summary>
      /// Shape strings, loaded from resources when the single static instance is created. They are
      /// compared with, and written as, the PresentationLutShape value.
      /// </summary>
      private class PresentationLutShapeConstants
      {
         public string IDENTITY = ResourceStrings.Get( 247391 );
         public string INVERSE = ResourceStrings.Get( 247408 );
         public string LIN_OD = ResourceStrings.Get( 247423 );
      }
      #endregion

      /// <summary>
      /// Three-value DICOM LUT descriptor: entry count, first mapped value and bits per entry, with
      /// a count of 65536 encoded as 0.
      /// </summary>
      private struct PALETTECOLORDESCRIPTOR
      {
         public int EntriesCount;
         public int FirstMappedValue;
         public int OutputDepth;

         public PALETTECOLORDESCRIPTOR(ushort[] descriptor)
         {
            // Fewer than three values are reported as ErrorInvalidParameter, together with the
            // actual and the required count.
            if (descriptor.Length < 3)
            {
               ImGearException.ThrowError(ImGearErrorCodes.ErrorInvalidParameter, ResourceStrings.Get(247436), descriptor.Length, 3);
            }
            this.EntriesCount = (descriptor[0] != 0) ? descriptor[0] : 65536;
            this.FirstMappedValue = descriptor[1];
            this.OutputDepth = descriptor[2];
         }

         /// <summary>
         /// Smallest depth whose power of two covers EntriesCount. For example, 4096 gives 12, 3000
         /// also gives 12, and 1 gives 0.
         /// </summary>
         public int InputDepth
         {
            get
            {
               int depth = 0;
               while ((1 << depth) < this.EntriesCount)
               {
                  depth++;
               }
               return depth;
            }
         }

         public ushort[] GetNumericMetadataValue()
         {
            // Reverses the constructor's mapping, writing a count of 65536 or more as 0 so that it
            // fits the ushort field.
            return new ushort[] { (ushort)(this.EntriesCount < 65536 ? this.EntriesCount : 0), (ushort)this.FirstMappedValue, (ushort)this.OutputDepth };
         }
      }

   }
}
