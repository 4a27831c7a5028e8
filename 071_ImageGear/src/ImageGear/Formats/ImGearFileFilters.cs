using System;

using System.Collections;
using System.Runtime.CompilerServices;

using ImageGear.Core;
using Palettes;
using Accessors;
using Resources;

namespace ImageGear.Formats
{
   /// <summary>
   /// The <c>ImGearFileFilters</c> class contains the descriptors of the file formats.
   /// <example>
   /// 
   /// <para>
   /// It implements <c>ICollection</c> and <c>IEnumerable</c> interfaces,
   /// and has all the common collection class obligatory members:
   /// Count property, CopyTo method, SyncRoot property, IsSynchronized
   /// property and GetEnumerator method.
   /// </para>
   /// 
   /// <para>
   /// This class works similarly to a collection (and supports IEnumerator and 
   /// foreach statement), but provides additional methods to add, get and remove 
   /// formats&#x2019; descriptors from collection. Main methods used to work with this 
   /// class are Add(), Insert(), InsertAfter(), Remove(), RemoveAt(), Get(), IndexOf(), 
   /// Contains() and Set().
   /// </para>
   /// 
   /// <para>
   /// The formats&#x2019; descriptors are identified by their identifier, which is
   /// the ImGearFormats enumerated constant.
   /// </para>
   /// 
   /// </example>
   /// </summary>
   /// 
   /// <seealso cref="ImGearFileFormats"/>
   /// <seealso cref="IImGearFormat"/>

   public sealed class ImGearFileFilters
      : ICollection,
      IEnumerable
   {
      #region constructor

      /// <summary>
      /// Constructs new instance and fills it with the registered
      /// file formats&#x2019; descriptors.
      /// </summary>

      public ImGearFileFilters()
         : this(true)
      {
      }

      #endregion

      #region property and methods

      internal ArrayList GetFormats()
      {
         return formats;
      }

      readonly ArrayList formats = new ArrayList();
      ArrayList metadataHandlers = new ArrayList();

      /// <summary>
      /// Passing false gives an empty registry; true copies the handlers from the secondary
      /// filters.
      /// </summary>
      internal ImGearFileFilters(bool fillWithFormatDescriptors)
      {
         if (!fillWithFormatDescriptors)
            return;

         if (ImGearFileFormats.SecondaryFilters != null)
         {
            for (int i = 0; i < ImGearFileFormats.SecondaryFilters.Count; ++i)
            {
               IImGearFormat format = ImGearFileFormats.SecondaryFilters.GetFormatAt(i);
               Add(format);
            }
         }
      }

      public int Add(IImGearFormat newFormat)
      {
         int result = -1;
         // Every registry change is made under the instance lock and needs the licence feature
         // first.
         lock (this)
         {
            ImGearLicense.RequireFeature(ErrorCode.B, ResourceStrings.S());

            // Duplicates are detected by handler type here, not by FormatId; an existing entry's
            // index is returned instead of adding again.
            for (int i = 0; result == -1 && i < formats.Count; ++i)
            {
               if (((IFormatHandler)formats[i]).GetType().Equals(newFormat.GetType()))
               {
                  result = i;
               }
            }

            if (result == -1)
            {
               result = formats.Add(newFormat);
            }
         }

         return result;
      }

      public void Insert(int index, IImGearFormat newFormat)
      {
         lock (this)
         {
            ImGearLicense.RequireFeature(ErrorCode.B, ResourceStrings.S());

            // Insert and InsertAfter reject a handler whose FormatId is already registered.
            foreach (IFormatHandler format in formats)
            {
               if (format.FormatId == newFormat.FormatId)
               {
                  ImGearException.ThrowError(ImGearErrorCodes.FORMAT_ALREADY_ADDED);
               }
            }
            formats.Insert(index, newFormat);
         }
      }

      public void InsertAfter(ImGearFormats formatId, IImGearFormat newFormat)
      {
         lock (this)
         {
            ImGearLicense.RequireFeature(ErrorCode.B, ResourceStrings.S());

            foreach (IFormatHandler format in formats)
            {
               if (format.FormatId == newFormat.FormatId)
               {
                  ImGearException.ThrowError(ImGearErrorCodes.FORMAT_ALREADY_ADDED);
               }
            }

            // If formatId is not found the index ends at Count, so the new handler is appended.
            int index = 0;
            for (; index < formats.Count; index++)
            {
               if (((IFormatHandler)formats[index]).FormatId == formatId)
               {
                  index++;
                  break;
               }
            }

            formats.Insert(index, newFormat);
         }
      }

      /// <summary>
      /// Throws CANT_FIND_FORMAT rather than returning null when no handler matches.
      /// </summary>
      public IImGearFormat Get(ImGearFormats formatId)
      {
         IFormatHandler result = null;

         lock (this)
         {
            foreach (IFormatHandler format in formats)
            {
               if (format.FormatId == formatId)
               {
                  result = format;
                  break;
               }
            }
         }

         if (result == null)
         {
            ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT);
         }

         return result;
      }

      /// <summary>
      /// Only the first matching entry is removed; an unknown id does nothing. Answers whether an entry was removed.
      /// </summary>
      public bool Remove(ImGearFormats formatId)
      {
         lock (this)
         {
            for (int i = 0; i < formats.Count; ++i)
            {
               if (((IFormatHandler)(formats[i])).FormatId == formatId)
               {
                  formats.RemoveAt(i);
                  return true;
               }
            }
         }
         return false;
      }

      public void RemoveAt(int index)
      {
         lock (this)
         {
            formats.RemoveAt(index);
         }
      }

      internal IImGearFormat GetFormatAt(int index)
      {
         return formats[index] as IImGearFormat;
      }

      public bool Contains(ImGearFormats formatId)
      {
         bool result = false;

         lock (this)
         {
            foreach (IFormatHandler format in formats)
            {
               if (format.FormatId == formatId)
               {
                  result = true;
                  break;
               }
            }
         }

         return result;
      }

      public int IndexOf(ImGearFormats formatId)
      {
         int result = -1;

         lock (this)
         {
            for (int i = 0; i < formats.Count; ++i)
            {
               if (((IFormatHandler)(formats[i])).FormatId == formatId)
               {
                  result = i;
                  break;
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Replacing an existing id requires the licence and returns the old handler; a new id goes
      /// through Add and returns null.
      /// </summary>
      public IImGearFormat Set(IImGearFormat format)
      {
         if (format == null)
         {
            ImGearException.ThrowError
               (ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
                ResourceStrings.ak());
         }

         IImGearFormat result = null;

         lock (this)
         {
            // Calls IndexOf and Add from inside the lock; this works because C# locks are
            // re-entrant on the same thread.
            int index = IndexOf(format.FormatId);
            if (index >= 0)
            {
               ImGearLicense.RequireFeature(ErrorCode.B, ResourceStrings.S());

               result = formats[index] as IImGearFormat;
               formats[index] = format;
            }
            else
            {
               Add(format);
            }
         }

         return result;
      }

      internal IMetadataStore FindMetadataHandler(ImGearMetadataFormats formatId)
      {
         foreach (object format in metadataHandlers)
         {
            IMetadataStore meta = format as IMetadataStore;
            if (meta.Format == formatId)
            {
               return meta;
            }
         }

         return null;
      }

      internal void AddMetadataHandler(IMetadataStore meta)
      {
         metadataHandlers.Add(meta);
      }

      /// <summary>FindMetadataHandler under the name the metadata head calls.</summary>
      internal IMetadataStore LookUp(ImGearMetadataFormats formatId)
      {
         return FindMetadataHandler(formatId);
      }

      /// <summary>AddMetadataHandler under the name the metadata filters are registered by.</summary>
      internal void Register(IMetadataStore meta)
      {
         AddMetadataHandler(meta);
      }

      #endregion

      #region ICollection and IEnumerable

      public bool IsSynchronized
      {
         get
         {
            return formats.IsSynchronized;
         }
      }

      public int Count
      {
         get
         {
            return formats.Count;
         }
      }

      public void CopyTo(System.Array array, int index)
      {
         if (array is IFormatHandler[])
         {
            formats.CopyTo(array, index);
         }
         else
         {
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE);
         }
      }

      public object SyncRoot
      {
         get
         {
            return formats.SyncRoot;
         }
      }

      public IEnumerator GetEnumerator()
      {
         return formats.GetEnumerator();
      }
      #endregion
   }
}
