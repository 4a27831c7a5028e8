/*
 * Loads camera RAW images with user-chosen processing. IsSuitable accepts a stream only when
 * thumbnail loading is off and the detected format is camera RAW. Configure detects the format
 * filter and snapshots three of its control parameters. PreLoadRun asks the user for a loading
 * mode and writes matching parameter values, and PostLoadRun shows an adjustment dialog only in
 * the Adjust mode. Cleanup writes the snapshot back. Configure must run before PreLoadRun and
 * Cleanup, because both use the filter and snapshot it creates.
 */
using System.IO;
using System.Windows.Forms;

using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Responsible for configuring RAW image loading adjustment.
	/// </summary>
	sealed class IGRawImageAdjuster : IIGLoadingAdjuster
	{
		public IGRawImageAdjuster() {}

		public bool IsSuitable( Stream store, ImGearLoadOptions options )
		{
			// Any exception thrown while detecting the format is swallowed, so an unreadable
			// stream counts as not suitable.
			try
			{
				if( null != options && options.ThumbnailLoading ) return false;
				return ImGearFileFormats.IsCameraRawFormat( ImGearFileFormats.Detect( store ) );
			}
			catch {}
			return false;
		}

		public void Configure( Stream pageStore )
		{
			filter_ = ImGearFileFormats.Detect( pageStore );
			ctrlParams_ = new CtrlParams( filter_ );
		}

		private void ConfigureLoad( IGRawImageLoadingModes loadingMode )
		{
			// Regular keeps all three steps on and skips the post-load dialog. Adjust turns off
			// tone correction and color conversion but keeps low-level processing, and shows the
			// adjust dialog. Raw turns all three off and also skips the dialog.
			skipPostRun_ = ( IGRawImageLoadingModes.Adjust != loadingMode );
			
			ctrlParams_["ApplyToneCorrection"] = ctrlParams_["ApplyColorSpaceConversion"] = ( loadingMode == IGRawImageLoadingModes.Regular );
			ctrlParams_["ApplyLowLevelProcessing"] = !(IGRawImageLoadingModes.Raw == loadingMode);

			ctrlParams_.Apply();
		}

		public DialogResult PreLoadRun( IWin32Window owner )
		{
			using( IGRawImageLoadingModesBox box = new IGRawImageLoadingModesBox( IGRawImageLoadingModes.Regular ) )
			{
				// A cancelled mode choice leaves the filter parameters as they were.
				if( DialogResult.OK != box.ShowDialog( owner ) ) return DialogResult.Cancel;
				ConfigureLoad( box.Choice );
				return DialogResult.OK;
			}
		}

		public DialogResult PostLoadRun( IWin32Window owner, ImageGear.Core.ImGearPage page )
		{
			if( skipPostRun_ ) return DialogResult.OK;
			using( IGRawImageAdjustBox box = new IGRawImageAdjustBox( (ImageGear.Core.ImGearRasterPage)page ))
			{
				return box.ShowDialog( owner );
			}
		}

		public void Cleanup()
		{
			// Acts only after Configure has run, and it clears filter_, so a second call does
			// nothing.
			if (null != filter_)
			{
				ctrlParams_.Restore();
				ctrlParams_ = null;
				filter_ = null;
			}
		}

		private class CtrlParams
		{
			public CtrlParams( IImGearFormat filter )
			{
				filter_ = filter;
				foreach( Entry entry in entries_ ) entry.Save( filter_ );
			}

			public void Apply() { foreach( Entry entry in entries_ ) entry.Apply( filter_ ); }
			public void Restore() { foreach( Entry entry in entries_ ) entry.Restore( filter_ ); }

			public object this[string parameter]
			{
				get
				{
					return EntryByName(parameter).Value;
				}
				set
				{
					EntryByName(parameter).Value = value;
				}
			}

			Entry EntryByName( string name )
			{
				foreach( Entry entry in entries_ )
				{
					if( name == entry.Name ) return entry;
				}
				return null;
			}

			class Entry
			{
				public Entry( string name )
				{
					Name = name;
				}

				public void Save( IImGearFormat filter )
				{
					ImGearControlParameter p = filter.Parameters.GetByName( Name );
					Value = SavedValue = p.Value;
				}

				public void Apply( IImGearFormat filter )
				{
					filter.Parameters.GetByName( Name ).Value = Value;
				}

				public void Restore( IImGearFormat filter )
				{
					filter.Parameters.GetByName( Name ).Value = SavedValue;
				}

				public string Name;
				public object Value;
				public object SavedValue;
			}

			IImGearFormat filter_;
			Entry[] entries_ = new Entry[] { new Entry( "ApplyLowLevelProcessing" ),
				new Entry( "ApplyColorSpaceConversion" ),
				new Entry( "ApplyToneCorrection" ) };
		}

		IImGearFormat filter_;
		CtrlParams ctrlParams_;
		bool skipPostRun_;
	}
}
