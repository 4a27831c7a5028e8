using System;

namespace ImageGear.Core
{
	/// <include file='ImGearOnline.xml' path='doc/members/member[@name="T_ImageGear_Core_ImGearVectorPage"]/*' />
	public abstract class ImGearVectorPage : ImGearPage, ICloneable
	{
		/// <summary>
		/// A static renderer shared by every vector page. It is set through PageFactory(value).
		/// </summary>
		private static Palettes.IVectorRenderer pageFactory;


		/// <summary>The renderer the WPF display (061) installs for vector pages (its display engine), held untyped here.</summary>
		internal static object WpfRenderer { get; set; }

		/// <summary>The WPF element a vector page is drawn as, when it has one; the WPF display engine (061) reads and resets it.</summary>
		internal object RenderContent { get; set; }

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearVectorPage_Clone"]/*' />
		public abstract override ImGearPage Clone();

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearVectorPage_Rasterize"]/*' />
		public abstract ImGearRasterPage Rasterize();

		/// <include file='ImGearOnline.xml' path='doc/members/member[@name="M_ImageGear_Core_ImGearVectorPage_Rasterize_Overloaded_1"]/*' />
		public abstract ImGearRasterPage Rasterize(int bitDepth, int resolutionX, int resolutionY);

		object ICloneable.Clone()
		{
			return Clone();
		}


		/// <summary>
		/// The default has no cached raster. Callers must handle null.
		/// </summary>
		internal virtual ImGearRasterPage CachedRaster()
		{
			return null;
		}

		/// <summary>
		/// Draws the page on a display device. Each vector page kind draws itself; the base draws
		/// nothing.
		/// </summary>
		internal virtual void DrawVector(ImageGear.Display.VectorParams parameters)
		{
		}

		/// <summary>The page rendered as a raster page, as printing draws it.</summary>
		internal virtual ImGearRasterPage GetRenderedPage()
		{
			return Rasterize();
		}

		/// <summary>
		/// By default resizing is not supported and throws NOT_IMPLEMENTED_YET. Subclasses that
		/// support resizing override this.
		/// </summary>
		internal virtual void SetSize(int width, int height)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.rP());
		}

		internal virtual void SetRegion(int left, int top, int width, int height)
		{
		}


		internal virtual object GetUserData()
		{
			return null;
		}

		internal virtual void Bind(object source, object target)
		{
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal virtual int ClearDocument()
		{
			// Returns the DIB's bit depth, or 0 when there is no DIB.
			return DIB?.BitDepth ?? 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual object CanResize()
		{
			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual void Payload(object value)
		{
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal virtual ImGearVectorPage ParentPage()
		{
			return null;
		}


		internal abstract void SetBounds(Palettes.IRectangleSource bounds);

		internal abstract void ApplyOptions(Palettes.IRectangleProperties options);

		internal abstract void SetResolution(Palettes.IFloatProperties resolution);


		internal abstract ImGearRasterPage RasterizeAt(int bitDepth, double resolutionX, double resolutionY);

		/// <summary>Resolution kind of the image data; a page with nothing of its own reports the default.</summary>
		internal virtual global::A.EEB LC { get { return global::A.EEB.DEFAULT; } }


		/// <summary>
		/// True only when every bit of capability is present. A capability made of several flags
		/// needs all of them.
		/// </summary>
		internal bool HasCapability(Palettes.Permissions capability)
		{
			return (Capabilities() & capability) == capability;
		}

		/// <summary>
		/// By default no format is accepted for saving.
		/// </summary>
		internal virtual bool CanSaveAs(ImageGear.Formats.ImGearSavingFormats format)
		{
			return false;
		}


		internal virtual void CanTransform()
		{
			
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal static Palettes.IVectorRenderer PageFactory()
		{
			return pageFactory;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal static void PageFactory(Palettes.IVectorRenderer value)
		{
			pageFactory = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal abstract Palettes.Permissions Capabilities();
	}
}
