using System;
using System.IO;

namespace ImageGear.OCR
{
	/// <summary>
	/// 	<para>Performs character recognition on an <c>ImGearRasterPage</c> object.</para>
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Use the created <c>ImGearOCR</c> object to import an <c>ImGearRasterPage</c> object with the <see cref="ImGearOCR.ImportPage">ImportPage</see> method.
	/// 	</para>
	/// </remarks>
	public abstract class ImGearOCR : IDisposable
	{
		/// <summary>
		/// 	<para>Retrieves the OCR settings.</para>
		/// </summary>
		/// <value>
		/// 	<para>An <see cref="ImGearOCRSettings">ImGearOCRSettings</see> object.</para>
		/// </value>
		public abstract ImGearOCRSettings Settings { get; }

		/// <summary>
		/// 	<para>Retrieves the image preprocessing settings.</para>
		/// </summary>
		/// <value>
		/// 	<para>An <see cref="ImGearOCRPreprocessingSettings">ImGearOCRPreprocessingSettings</see> object.</para>
		/// </value>
		public abstract ImGearOCRPreprocessingSettings Preprocessing { get; }

		/// <summary>
		/// 	<para>Frees all unmanaged resources associated with the <c>ImGearOCR</c> object.</para>
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// 	<para>Ingests an <c>ImGearRasterPage</c> object.</para>
		/// </summary>
		/// <param name="rasterPage">
		/// 	<para>The <c>ImGearRasterPage</c> object to import.</para>
		/// </param>
		/// <returns>
		/// 	<para>An <c>ImGearOCRPage</c> object.</para>
		/// </returns>
		public abstract ImGearOCRPage ImportPage(ImageGear.Core.ImGearRasterPage rasterPage);

		/// <summary>
		/// 	<para>Writes the specified page as text to a file.</para>
		/// </summary>
		/// <param name="page">
		/// 	<para>An <c>ImGearOCRPage</c> object to write.</para>
		/// </param>
		/// <param name="filePath">
		/// 	<para>The file path where the text is written to.</para>
		/// </param>
		public abstract void WriteDirectText(ImGearOCRPage page, string filePath);

		/// <summary>
		/// 	<para>Writes the specified pages as text to a file.</para>
		/// </summary>
		/// <param name="pages">
		/// 	<para>The <c>ImGearOCRPage</c> objects to write.</para>
		/// </param>
		/// <param name="filePath">
		/// 	<para>The file path where the text is written to.</para>
		/// </param>
		public abstract void WriteDirectText(ImGearOCRPage[] pages, string filePath);

		/// <summary>
		/// 	<para>Writes the specified page as text to a data stream.</para>
		/// </summary>
		/// <param name="page">
		/// 	<para>An <c>ImGearOCRPage</c> object to write.</para>
		/// </param>
		/// <param name="stream">
		/// 	<para>The data stream where the text is written to.</para>
		/// </param>
		public abstract void WriteDirectText(ImGearOCRPage page, Stream stream);

		/// <summary>
		/// 	<para>Writes the specified pages as text to a data stream.</para>
		/// </summary>
		/// <param name="pages">
		/// 	<para>The <c>ImGearOCRPage</c> objects to write.</para>
		/// </param>
		/// <param name="stream">
		/// 	<para>The data stream where the text is written to.</para>
		/// </param>
		public abstract void WriteDirectText(ImGearOCRPage[] pages, Stream stream);

		/// <summary>
		/// 	<para>Resets the OCR engine to default settings.</para>
		/// </summary>
		public abstract void ResetToDefaultSettings();

		/// <summary>
		/// The file name a new dictionary is kept under in the temp folder; its extension gives the
		/// code page, here the default LATIN1.
		/// </summary>
		internal const string DefaultDictionaryFileName = "DefaultDictionary.dic1252";

		protected ImGearOCR(){}
		
		/// <summary>
		/// 	<para>Creates a new <c>ImGearOCR</c> object.</para>
		/// </summary>
		/// <param name="resourcePath">
		/// 	<para>The OCR resource files path. If <c>null</c> or empty, a folder beside the assembly is used.</para>
		/// </param>
		/// <returns>
		/// 	<para>A new <c>ImGearOCR</c> object.</para>
		/// </returns>
		public static ImGearOCR Create(string resourcePath)
		{
			// Either the standard or the Asian OCR licence is enough; without both, an error is
			// raised before any resources are touched.
			if ((!A.ITD.B(ImGearOCRLicenseFeature.Ocr)) && (!A.ITD.B(ImGearOCRLicenseFeature.AsianOcr)))
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.OCR_LICENSE_ERROR, A.BVD.B(9234));

			// The fallback folder is resolved next to this assembly's file location, not the
			// process working directory.
			if (string.IsNullOrEmpty(resourcePath))
			{
				string executingPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				resourcePath = Path.GetDirectoryName(executingPath);
				resourcePath = Path.Combine(resourcePath, A.BVD.B(21885));
			}
            return new A.KUD(new A.EUD(resourcePath));
		}

		/// <summary>
		/// 	<para>Creates a new <c>ImGearOCR</c> object.</para>
		/// </summary>
		/// <returns>
		/// 	<para>A new <c>ImGearOCR</c> object.</para>
		/// </returns>
		public static ImGearOCR Create() { return Create(string.Empty); }

        /// <summary>
        /// Reports only the licence state. It does not check whether resources are available.
        /// </summary>
        public bool IsFeatureLicensed(ImGearOCRLicenseFeature feature)
        {
            return A.ITD.B(feature);
        }
	}
}
