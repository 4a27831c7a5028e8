using System;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats {
#region Format Parameters
  // Parameter class for format loading and saving. 
  // This class is not designed to be used directly. 
  sealed public class ImGearControlParameter {
    // Get/Set value of the parameter
    public Object Value {
      get {
        // Does parameter value is valid and can be returned.
        if (invalidWhenGet) {
          // Raises a warning rather than throwing, so the caller still gets the value read below.
          Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, String.Format("Value of parameter '{0}' can't be returned. Value is invalid.", name));
        }
        // If handler is assigned this value is returned, otherwise stored value is returned
        return ReadValue();
      }
      set {
        // Value can't be null
        if (value == null) {
          // Null is refused because the type check below calls GetType on the new value and the
          // stored value.
          throw new ArgumentNullException("GearControlParameter::Value", "Setting parameter value to invalid null object is not permitted");
        }

        // Type of setting object must be the same as type of stored value.
        if (!value.GetType().Equals(storedValue.GetType())) {
          Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_TYPE);
        }

        // Setting a value does not clear the invalid flag; the warning is raised and the write
        // still goes ahead, so every later get keeps warning as well.
        if (invalidWhenGet) {
          Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, String.Format("Value of parameter '{0}' can't be returned. Value is invalid.", name));
        }

        // Checks were processed - set new value of the parameter.
        WriteValue(value);
      }
    } // Value

    // Returns copy of the default value (__not the [Default] attribute__).
    public Object GetDefaultValue() { return defaultValue; }

    // Name of the parameter
    public String Name {
      get { return name; }
    }


    /////////////////// Constructors
    internal ImGearControlParameter(String name, Object storedValue) : this(name, storedValue, false) {
    }

    internal ImGearControlParameter(String name, Object storedValue, Boolean invalidWhenGet) {
      // Value can't be null
      if (storedValue == null) {
        throw new ArgumentNullException("GearControlParameter::GearControlParameter", "Constructing parameter from invalid null object is not permitted");
      }

      this.name         = name;
      this.storedValue  = storedValue;
      // The default and the stored value start as the same reference; for a mutable object,
      // changing it through Value also changes what SetToDefault restores.
      this.defaultValue = storedValue;
      this.invalidWhenGet = invalidWhenGet;
    } // constructor


    internal delegate Object ValueGetter();

    internal delegate void ValueSetter(Object value);

    private ValueGetter getValueHandler;

    private ValueSetter setValueHandler;

    private readonly bool invalidWhenGet;

    private readonly String name;

    private readonly Object defaultValue;

    private Object storedValue;

    // Sets value of the parameter to the default value
    public void SetToDefault() {
      // Goes through WriteValue so an attached setter handler sees the reset and the type check in
      // Value is skipped.
      WriteValue(defaultValue);
    }


    // Method in which is stored value returned
	// If delegate is assigned stored value is ignored
    internal Object ReadValue() {
      // does handler exist?
      if (getValueHandler != null) {
        // The getter result is cached into storedValue, so a later Value type check on set
        // compares against whatever the handler last returned.
        storedValue = getValueHandler();
      }
      return storedValue;
    }


    // Method in which is stored new value
    internal void WriteValue(Object value) {
      // does handler exist?
      if (setValueHandler != null) {
        // The setter handler runs before the field is updated; if it throws, storedValue keeps the
        // old value.
        setValueHandler(value);
      }
      storedValue = value;
    }


    // Getter method needed for parameters which can't be read from
    // this class
    internal void AddValueGetter(ValueGetter handler) {
      // Handlers are combined with +=, so several getters form a multicast delegate and only the
      // last one's return value is used.
      getValueHandler += handler;
    }


    internal void RemoveValueGetter(ValueGetter handler) {
      getValueHandler -= handler;
    }


    internal void AddValueSetter(ValueSetter handler) {
      setValueHandler += handler;
    }


    internal void RemoveValueSetter(ValueSetter handler) {
      setValueHandler -= handler;
    }
  } // GearControlParameter




  // Collection of parameters
  sealed public class ImGearFormatParameters : System.Collections.IEnumerable {
    // Number of parameters in the collection
    public Int32 Count {
      get { return paramsList.Count; }
    }


    // Finds parameter with the given name in collection
    // Fails if parameter is not found.
    public ImGearControlParameter GetByName(String name) {
      foreach (ImGearControlParameter par in paramsList) {
        if (par.Name == name) {
          return par;
        }
      }
      // Lookup is a linear scan by exact, case-sensitive name; with duplicate names the first
      // added parameter wins.
      Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Unknown parameter name: " + name);

      // Reached only if ThrowError returns instead of throwing.
      return null;
    }
    // Returns parameter on the given position in the collection
    // Fails if the index is out of range.
    public ImGearControlParameter this[int index] {
      get {
        // Bounds are checked here so a bad index raises the library error instead of
        // ArgumentOutOfRangeException from ArrayList.
        if (index >= 0 && index < paramsList.Count) {
          return (ImGearControlParameter)paramsList[index];
        }
        Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Invalid parameter number");

        // Reached only if ThrowError returns instead of throwing.
        return null;
      }
    } // this[]

    // Sets value of all parameters to the default values
    public void SetToDefault() {
      // Each parameter goes through its own setter handler, so a handler that throws stops the
      // reset part way and leaves later parameters unchanged.
      foreach (ImGearControlParameter par in paramsList) {
        par.SetToDefault();
      }
    }


    // Interface for enumerating parameters
    public System.Collections.IEnumerator GetEnumerator() {
      return paramsList.GetEnumerator();
    }
    // Stores the parameters in memory
    private System.Collections.ArrayList paramsList = new System.Collections.ArrayList();


    internal ImGearFormatParameters() {
    }


    // Inserts reference on parameter into collection
    // Add, as the BMP codec calls it
    internal void A(ImGearControlParameter param) {
      Add(param);
    }

    // and B, as the vector formats call it
    internal void B(ImGearControlParameter param) {
      Add(param);
    }

    internal void Add(ImGearControlParameter param) {
      // No duplicate check; GetByName will only ever find the first of two parameters with the
      // same name.
      paramsList.Add(param);
    }
  } // ImGearFormatParameters
#endregion
} // ImageGear.Formats

namespace AnnotationModels {
  /// <summary>
  /// Base for format handlers. The public load and page-count methods remember the stream position
  /// and seek back to it afterwards, so detection and reading can be chained on one stream; the
  /// save methods do so only on failure.
  /// </summary>
  internal abstract class FormatBase : Accessors.IFormatHandler, ImageGear.Formats.IImGearFormat {

    protected ImageGear.Formats.ImGearFormats formatId;
    protected String                  formatName;
    protected String                  fullFormatName;
    protected String                  defaultExtension;
    protected String                  mimeType;



    public abstract bool IsFormat(Palettes.BinaryStream stream);
    public abstract int GetPageCount(Palettes.BinaryStream stream, App.Core.LoadParameters loadOptions);
    public abstract ImageGear.Core.ImGearPage LoadPage(Palettes.BinaryStream stream, Int32 pageNumber, App.Core.PageMode allocator,
                                                App.Core.LoadParameters loadOptions);
    public abstract ImageGear.Core.ImGearRasterPage LoadRasterPage(Palettes.BinaryStream stream, Int32 pageNumber,
                                                          App.Core.PageMode allocator, App.Core.LoadParameters loadOptions);
    public abstract ImageGear.Core.ImGearDocument LoadDocument(Palettes.BinaryStream stream, Int32 firstPage,
                                                  Int32 lastPage, App.Core.PageMode allocator,
                                                  App.Core.LoadParameters loadOptions);
    public abstract void SaveDocument(ImageGear.Core.ImGearDocument document, Palettes.BinaryStream stream, Int32 lastPage,
                                      ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes mode,
                                      ImageGear.Formats.ImGearSaveOptions saveOptions, App.Core.LoadParameters loadOptions);
    public abstract void SavePage(ImageGear.Core.ImGearPage page, Palettes.BinaryStream stream, Int32 destinationPageNumber,
                                  ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes mode,
                                  ImageGear.Formats.ImGearSaveOptions saveOptions, App.Core.LoadParameters loadOptions);
    public abstract App.Core.LoadParameters CreateLoadState();
    public abstract bool CanSave(ImageGear.Core.ImGearPage page, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions options);

    // Function obtains info about the image before it is read from the stream.
    // loadOptions parameter of the function can be used to low-level tweaking of the process
    // of image info retrieval.
    // Function returns False if the end of the stream was reached.
    public bool TryLoad(Palettes.BinaryStream stream, ImageGear.Formats.ImGearLoadOptions loadOptions, ref App.Core.MetadataHeadHolder info) {
      // Starts at zero so the finally block has a defined value; if reading Position itself
      // throws, the seek goes to the stream start.
      Int64 writerPosition = 0;
      try {
        // remember initial position of the writer in stream
        writerPosition = stream.Position();

        // A fresh load state is created for every call, so nothing read here carries over into
        // later loads.
        return this.LoadDetailed(stream, ref info, this.CreateLoadState(), loadOptions);
      }
      catch (System.IO.EndOfStreamException) {
        return false;
      }
      finally {
        // The finally block runs after the catch returns false, so the stream position is restored
        // even when the end of the stream was reached.
        stream.Seek(writerPosition, Palettes.Compression.Begin);
      }
    }

    public virtual void WriteMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata) {
      ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI());
    }


    public virtual ImGearMetadataHead ReadMetadata(Palettes.BinaryStream stream, ImGearLoadOptions loadOptions) {
      return new ImGearMetadataHead();
    }


    public virtual ImGearMetadataHead ReadPageMetadata(Palettes.BinaryStream stream, Int32 pageNumber, ImGearLoadOptions loadOptions) {
      // Only negative numbers are rejected here; an index past the last page is left to overriding
      // formats.
      if( pageNumber < 0 ) {
        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PAGE_NOT_PRESENT, Resources.ResourceStrings.Si());
      }

      return new ImGearMetadataHead();
    }


    public virtual void CopyMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata) {
      ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI());
    }


    public virtual void CopyPageMetadata(Palettes.BinaryStream stream, Palettes.BinaryStream reader, ImageGear.Core.ImGearMetadataHead metadata, Int32 pageNo) {
      ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.SI());
    }


    public Int32 GetPageCount(Palettes.BinaryStream stream) {
      long readerPosition = 0;

      try {
        // remember initial position of the reader in stream
        readerPosition = stream.Position();
        App.Core.LoadParameters loadOptions = this.CreateLoadState();

        return this.GetPageCount(stream, loadOptions);
      }
      finally {
        // Restored in finally so counting pages never moves the stream, whether it succeeds or
        // throws.
        stream.Seek(readerPosition, Palettes.Compression.Begin);
      }
    }

    public ImGearPage LoadPage(Palettes.BinaryStream stream, Int32 pageNumber, App.Core.PageMode allocator, App.Core.MetadataHeadHolder info,
                              ImGearLoadOptions loadOptions) {
      long readerPosition = 0;

      try {
        // remember initial position of the reader in stream
        readerPosition = stream.Position();
        App.Core.LoadParameters fileLoadOptions = this.CreateLoadState();

        // The info and load options reach the format only through LoadPageDetailed; formats that
        // do not override it ignore them.
        return this.LoadPageDetailed(stream, pageNumber, allocator, fileLoadOptions, info, loadOptions);
      }
      finally {
        stream.Seek(readerPosition, Palettes.Compression.Begin);
      }
    }

    public ImGearRasterPage LoadRasterPage(Palettes.BinaryStream stream, Int32 pageNumber, App.Core.PageMode allocator) {
      long readerPosition = 0;

      try {
        // remember initial position of the reader in stream
        readerPosition = stream.Position();
        App.Core.LoadParameters loadOptions = this.CreateLoadState();

        // read requested page
        return this.LoadRasterPage(stream, pageNumber, allocator, loadOptions);
      }
      finally {
        stream.Seek(readerPosition, Palettes.Compression.Begin);
      }
    }

    public ImGearDocument LoadDocument(Palettes.BinaryStream stream, Int32 firstPage,
                                      Int32 lastPage, App.Core.PageMode allocator, App.Core.MetadataHeadHolder info) {
      long readerPosition = 0;

      try {
        // remember initial position of the reader in stream
        readerPosition = stream.Position();
        App.Core.LoadParameters loadOptions = this.CreateLoadState();

        // Formats that do not override LoadDocumentDetailed drop the info argument.
        return this.LoadDocumentDetailed(stream, firstPage, lastPage, allocator, loadOptions, info);
      }
      finally {
        stream.Seek(readerPosition, Palettes.Compression.Begin);
      }
    }

    public void SaveDocument(ImGearDocument document, Palettes.BinaryStream stream, Int32 lastPage,
                              ImGearCompressions compression, ImGearSavingModes mode,
                              ImGearSaveOptions saveOptions) {
      long writerPosition = 0;

      try {
        // Truncation happens before the position is captured, so a failed overwrite seeks back to
        // the position after truncation; the old content is already gone and is not restored.
        if (mode == ImageGear.Formats.ImGearSavingModes.OVERWRITE) {
          // truncate the stream
          stream.Length(0);
        }
        // remember initial position of the reader in stream
        writerPosition = stream.Position();
        App.Core.LoadParameters loadOptions = this.CreateLoadState();

        this.SaveDocument(document, stream, lastPage, compression, mode, saveOptions, loadOptions);
      }
      catch (System.Exception) {
        stream.Seek(writerPosition, Palettes.Compression.Begin);
        throw;
      }
    }

    public void SavePage(ImGearPage page, Palettes.BinaryStream stream, Int32 destinationPageNumber,
                        ImGearCompressions compression, ImGearSavingModes mode,
                        ImGearSaveOptions saveOptions) {
      long writerPosition = 0;

      try {
        if (mode == ImageGear.Formats.ImGearSavingModes.OVERWRITE) {
          // truncate the stream
          stream.Length(0);
        }
        // remember initial position of the reader in stream
        writerPosition = stream.Position();
        App.Core.LoadParameters loadOptions = this.CreateLoadState();

        this.SavePage(page, stream, destinationPageNumber, compression, mode, saveOptions, loadOptions);
      }
      catch (System.Exception) {
        stream.Seek(writerPosition, Palettes.Compression.Begin);
        throw;
      }
    }

    // Function checks whether the stream holds an image in this format.
    public virtual bool DetectFormat(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder info) {
      // The default ignores info; formats that fill info during detection override this.
      return this.IsFormat(stream);
    }

    // Function obtains info about the image before it is read from the stream.
    // loadOptions parameter of the function can be used to low-level tweaking of the process
    // of image info retrieval.
    public virtual bool LoadDetailed(Palettes.BinaryStream stream, ref App.Core.MetadataHeadHolder info, App.Core.LoadParameters readParams, ImageGear.Formats.ImGearLoadOptions loadOptions) {
      // By default detection is all that happens, so TryLoad returns the detection result and info
      // stays unchanged.
      return this.DetectFormat(stream, ref info);
    }


    // Method obtains single page from the stream.
    // Method can be used by custom format implementations when instead of public
    // methods read parameters should be given as argument.
    public virtual ImGearPage LoadPageDetailed(Palettes.BinaryStream stream, Int32 pageNumber, App.Core.PageMode allocator,
                                      App.Core.LoadParameters readParams, App.Core.MetadataHeadHolder info, ImGearLoadOptions loadOptions) {
      return this.LoadPage(stream, pageNumber, allocator, readParams);
    }

    // Method obtains a range of pages from the stream.
    // Method can be used by custom format implementations when instead of public
    // methods read parameters should be given as argument.
    public virtual ImGearDocument LoadDocumentDetailed(Palettes.BinaryStream stream, Int32 firstPage,
                                              Int32 lastPage, App.Core.PageMode allocator,
                                              App.Core.LoadParameters readParams, App.Core.MetadataHeadHolder info) {
      return this.LoadDocument(stream, firstPage, lastPage, allocator, readParams);
    }


    internal class LoadFlags {
      public bool Secondary = false;

      public bool Primary = false;
    }
    // Returns read parameters for the given flags.
    public virtual App.Core.LoadParameters GetLoadState(LoadFlags flags) {
      // Null means the format has no prepared read parameters for these flags; callers must handle
      // it.
      return null;
    }

    // Enables/disables detection of the format.
    //
    // If detection is enabled, this format can be used in auto-detection
    // when type of the given image is determined.
    public Boolean DetectionEnabled {
      get { return this.detectionOn; }
      set { this.detectionOn = value; }
    }


    /// <summary>
    /// On by default, so every format takes part in auto-detection unless switched off.
    /// </summary>
    protected bool detectionOn = true;


    // Identifier of the format
    public ImageGear.Formats.ImGearFormats FormatId {
      get {
        return this.formatId;
      }
    }

    // Short Name of the format
    public String Name {
      get {
        return this.formatName;
      }
    }

    // Name of the format
    public String FullName {
      get {
        return this.fullFormatName;
      }
    }

    // Common extension of files in this format
    public String DefaultExtension {
      get {
        return this.defaultExtension;
      }
    }


    // MIME Type of the format
    public String MIMEType {
      get {
        return this.mimeType;
      }
    }





    /// <summary>
    /// Read parameters and save parameters are separate collections, so a value set on one never
    /// affects the other.
    /// </summary>
    protected ImGearFormatParameters parameters = new ImGearFormatParameters();


    // Contains collection of readParams which are used by the format read routines. Parameters
    // specified by user (changed by user) are stored in these objects.
    public ImGearFormatParameters Parameters {
      get { return this.parameters; }
    }


    protected ImGearFormatParameters saveParameters = new ImGearFormatParameters();



    /// <summary>
    /// Despite the name this returns the save parameters, not the ones from Parameters.
    /// </summary>
    public ImageGear.Formats.ImGearFormatParameters FormatParameters {
      get {
        return this.saveParameters;
      }
    }
  } // IImGearFormat
} // AnnotationModels

namespace App.Core {
  // base class containing attributes and methods shared by page classes.

  internal abstract class ImageDataBase {

    /// <summary>
    /// Null means the image has no palette; the array is shared with callers, not copied.
    /// </summary>
    protected ImageGear.Core.ImGearRGBQuad[] palette = null;


    // A metadata tree containing general information about the resulting raster image.
    protected ImageGear.Core.ImGearMetadataTree metadata;
    // A general metadata tree containing more information about the individual subpieces of the raster image.
    protected ImageGear.Core.ImGearMetadataTree extraMetadata;



    //----------------------------------------------------------
    // METADATA ACCESS


    public abstract ImageGear.Formats.ImGearCompressions Compression { get; }



    /// <summary>
    /// Returns the stored reference; changes made by the caller affect this object.
    /// </summary>
    public ImageGear.Core.ImGearMetadataTree GetMetadata() { return this.metadata; }


    public void SetMetadata(ImageGear.Core.ImGearMetadataTree tree) { this.metadata = tree; }


    public ImageGear.Core.ImGearMetadataTree GetExtraMetadata() { return this.extraMetadata; }


    public void SetExtraMetadata(ImageGear.Core.ImGearMetadataTree tree) { this.extraMetadata = tree; }






    //----------------------------------------------------------
    // COLOR HANDLING


    public ImageGear.Core.ImGearRGBQuad[] GetPalette() { return this.palette; }


    /// <summary>
    /// Stores the reference as given; later changes to the caller's array show up here, and null
    /// clears the palette.
    /// </summary>
    public void SetPalette(ImageGear.Core.ImGearRGBQuad[] colors) { this.palette = colors; }

  } // ImageDataBase
} // App.Core



namespace Accessors {
  internal abstract class SharedImageData : App.Core.ImageDataBase {
  } // SharedImageData
} // Accessors






namespace App.Core {
  // Holds metadata for entire document and the offsets of its pages.

  internal abstract class PageIndex {

    protected ImageGear.Core.ImGearMetadataTree pageMetadata;

    /// <summary>
    /// One offset per page, indexed by page number from zero; the array length is the page count.
    /// </summary>
    protected int[] pageOffsets;


    public int GetPageCount() {
      // Throws NullReferenceException until pageOffsets has been set.
      return this.pageOffsets.GetLength(0);
    }


    /// <summary>
    /// Returns the stored offset of the given page
    /// </summary>
    /// <param name="pageIndex">Page number</param>
    public int GetPageOffset(int pageIndex) {
      // Checks the upper bound first, so a negative index on a page index with zero pages reports
      // PAGE_NOT_PRESENT rather than a negative index.
      if (pageIndex >= this.GetPageCount()) {
        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PAGE_NOT_PRESENT,
                          "Page: {0} Page count: {1}",
                          pageIndex, this.GetPageCount());
      }

      if (pageIndex < 0) {
        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
                          "Negative index of page: {0}",
                          pageIndex);
      }
      // With a valid index, for offsets {0, 512, 2048}, page 2 returns 2048.
      return this.pageOffsets[pageIndex];
    }

    public ImageGear.Core.ImGearMetadataTree GetPageMetadata() {
      return this.pageMetadata;
    }


    public void SetPageMetadata(ImageGear.Core.ImGearMetadataTree tree) {
      this.pageMetadata = tree;
    }
  } // PageIndex  
} // App.Core
