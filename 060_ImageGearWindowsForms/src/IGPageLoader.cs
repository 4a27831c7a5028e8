namespace ImageGear.Windows.Forms
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Windows.Forms;
	using ImageGear.Core;
	using ImageGear.Formats;

	/// <summary>
	/// Loads a page, letting a suitable loading adjuster interact with the user
	/// before and after loading.
	/// </summary>
	internal sealed class IGPageLoader : IDisposable
	{
		#region IGPageLoader implementation
		/// <summary>
		/// Checked in insertion order; the first adjuster that accepts a stream wins, and each
		/// loader gets its own instance of that adjuster's type.
		/// </summary>
		private static ArrayList adjusters_;

		static IGPageLoader()
		{
			adjusters_ = new ArrayList();
			IGRawImageAdjuster adjuster = new IGRawImageAdjuster();
			adjusters_.Add(adjuster);

		}

		public IGPageLoader(Stream pageStore, int pageNumber, ImGearLoadOptions options)
		{
			pageStore_ = pageStore;
			pageNumber_ = pageNumber;
			loadingOptions_ = options;

			adjuster_ = FindAdjuster(pageStore, options);

			if (adjuster_ != null)
				adjuster_.Configure(pageStore);

		}
		
		~IGPageLoader()
		{
			Dispose(false);
		}

		public ImGearPage Run(IWin32Window owner)
		{
			// Without an adjuster the page loads with no dialogs.
			if (adjuster_ == null)
				// If no page adjusters were created then run simple page loder.
				return ImGearFileFormats.LoadPageFromStream(
					pageStore_, pageNumber_, loadingOptions_);
		
			// Any result other than OK from either dialog makes Run return null; after the second
			// dialog the loaded page is dropped.
			DialogResult result = adjuster_.PreLoadRun(owner);
			if (result == DialogResult.OK)
			{
				ImGearPage page = ImGearFileFormats.LoadPageFromStream(
					pageStore_, pageNumber_, loadingOptions_);
			
				result = adjuster_.PostLoadRun(owner, page);
				if (result == DialogResult.OK)
					return page;
			}

			return null;
		}
		#endregion

		#region IDisposable members
		void IDisposable.Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Clearing adjuster_ makes Cleanup run once, whether reached through Dispose or the
		/// finalizer.
		/// </summary>
		private void Dispose(bool supressFinalize)
		{
			if (adjuster_ != null)
			{
				adjuster_.Cleanup();
				adjuster_ = null;

				if (supressFinalize)
					GC.SuppressFinalize(this);
			}
		}
		#endregion
		
		#region Auxilliary inplmentaion
		private static IIGLoadingAdjuster FindAdjuster(Stream pageStore, ImGearLoadOptions options)
		{
			foreach (IIGLoadingAdjuster adjuster in adjusters_)
				if (adjuster.IsSuitable(pageStore, options))
					return (IIGLoadingAdjuster)Activator.CreateInstance(adjuster.GetType());

			return null;
		}
		#endregion

		#region Instance fields
		private Stream pageStore_;
		private int pageNumber_;
		private ImGearLoadOptions loadingOptions_;

		private IIGLoadingAdjuster adjuster_;
		#endregion
	}
}
