using System;
using System.Collections.Generic;
using ImageGear.Formats.Vector;
using ImageGear.Formats.Common;
using ImageGear.Core;

namespace ImageGear.Formats.DICOM
{
/// <summary>
/// This class represents VOI LUT transformation.
/// </summary>
/// <remarks>
/// <para>
/// DICOM File Service extracts Window and LUT tags when loading.
/// </para>
/// <para>
/// C# syntax:
/// <code>public class ImGearVOITransform : ICloneable</code>
/// <para/>Visual Basic syntax:
/// <code>Public Class ImGearVOITransform
///    Implements ICloneable
/// </code>
/// </para>
/// </remarks>
/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
/// <seealso cref="ImGearVOIWindow"/><seealso cref="ImGearLinearTransform"/>
public class ImGearVOITransform : ICloneable
{
	internal ushort Id;

	// Number of entries of the LUT (its table length, at most 65535).
	internal ushort RawEntries;


	/// <summary>
	/// This field holds VOI window.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Not all exported series/studies contain VOI windows.
	/// </para>
	/// <para>
	/// C# syntax:
	/// <code>public ImGearVOIWindow Window</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Window As ImGearVOIWindow</code>
	/// </para>
	/// </remarks>
	/// <seealso cref="ImGearVOIWindow"/><seealso cref="ImGearLinearTransform"/>
	/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
	public ImGearVOIWindow Window;


	/// <summary>
	/// This field holds VOI Lookup Table
	/// </summary>
	/// <remarks>
	/// <para>
	/// Not all exported series/studies contain Lookup Tables.
	/// </para>
	/// <para>
	/// C# syntax:
	/// <code>public ImGearLUT LUT</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public LUT As ImGearLUT</code>
	/// </para>
	/// </remarks>
	/// <seealso cref="ImGearVOIWindow"/><seealso cref="ImGearLinearTransform"/>
	/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
	public ImGearLUT LUT;


	public ImGearVOITransform(){}


	/// <summary>
	/// Window is a struct and is copied by value. LUT is cloned so the copy never shares a table
	/// with the original, and a null LUT stays null.
	/// </summary>
	public ImGearVOITransform Clone()
	{
		ImGearVOITransform copy = new ImGearVOITransform();

		copy.Window = this.Window;
		if( this.LUT != null )
			copy.LUT = this.LUT.Clone();
		copy.Id = this.Id;
		copy.RawEntries = this.RawEntries;

		return copy;
	}


	/// <summary>
	/// The explicit ICloneable member forwards to the typed Clone so both paths give the same deep
	/// copy.
	/// </summary>
	object ICloneable.Clone()
	{
		return this.Clone();
	}


}	// ImGearVOITransform


/// <summary>
/// This class represents Modality LUT transformation.
/// </summary>
/// <remarks>
/// <para>
/// DICOM File Service extracts Window and LUT tags when loading.
/// </para>
/// <para>
/// C# syntax:
/// <code>public class ImGearModalityTransform : ICloneable</code>
/// <para/>Visual Basic syntax:
/// <code>Public Class ImGearModalityTransform
///    Implements ICloneable
/// </code>
/// </para>
/// </remarks>
/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
/// <seealso cref="ImGearLinearTransform"/><seealso cref="ImGearLinearTransform"/>
public class ImGearModalityTransform : ICloneable
{
	internal ushort Id;

	// Number of entries of the LUT (its table length, at most 65535).
	internal ushort RawEntries;


	/// <summary>
	/// This field holds Modality LUT transformation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Not all series/studies contain Modality transformations.
	/// </para>
	/// <para>
	/// C# syntax:
	/// <code>public ImGearLinearTransform Rescale</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public Rescale As ImGearLinearTransform
	/// </code>
	/// </para>
	/// </remarks>
	/// <seealso cref="ImGearVOIWindow"/><seealso cref="ImGearLinearTransform"/>
	/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
	public ImGearLinearTransform Rescale;


	/// <summary>
	/// This field holds Modality Lookup Table
	/// </summary>
	/// <remarks>
	/// <para>
	/// Not all exported series/studies contain Lookup Tables.
	/// </para>
	/// <para>
	/// C# syntax:
	/// <code>public ImGearLUT LUT</code>
	/// <para/>Visual Basic syntax:
	/// <code>Public LUT As ImGearLUT</code>
	/// </para>
	/// </remarks>
	/// <seealso cref="ImGearVOIWindow"/><seealso cref="ImGearLinearTransform"/>
	/// <seealso cref="DICOMImage.Filter(List&lt;ImGearVOITransform&gt;,List&lt;ImGearModalityTransform&gt;)"/>
	public ImGearLUT LUT;


	/// <summary>
	/// Starts with an identity rescale, so a transform with no rescale data passes values through
	/// unchanged.
	/// </summary>
	public ImGearModalityTransform()
	{
		this.Rescale = ImGearLinearTransform.CreateIdentity();
	}


	/// <summary>
	/// Rescale is a struct copied by value, and LUT is cloned when present, so edits to the copy
	/// never reach this instance.
	/// </summary>
	public ImGearModalityTransform Clone()
	{
		ImGearModalityTransform copy = new ImGearModalityTransform();

		copy.Rescale = this.Rescale;
		if( this.LUT != null )
			copy.LUT = this.LUT.Clone();
		copy.Id = this.Id;
		copy.RawEntries = this.RawEntries;

		return copy;
	}


	object ICloneable.Clone()
	{
		return this.Clone();
	}


}	// ImGearModalityTransform


}	// ImageGear.Formats.DICOM
