using System;
using System.Runtime.InteropServices;

namespace ImageGear.TWAIN
{
   /// <summary>
   /// TW_ARRAY
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack=2)]
   internal struct TW_ARRAY
   {
       /// <summary>
       /// ItemType
       /// </summary>
       public UInt16 ItemType;
       /// <summary>
       /// NumItems
       /// </summary>
       public UInt32 NumItems;
       /// <summary>
       /// ItemList
       /// </summary>
       public Byte ItemList;
   }

   /// <summary>
   /// TW_CAPABILITY
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
      CharSet = CharSet.Ansi, Pack = 2)]
   internal struct TW_CAPABILITY
   {
       /// <summary>
       /// Capability type
       /// </summary>
       public UInt16 Cap;
       /// <summary>
       /// Captability container type
       /// </summary>
       public UInt16 ConType;
       /// <summary>
       /// TW_ONEVALUE structure (or TW_ENUMERATION or TW_ARRAY)
       /// </summary>
       public IntPtr hContainer;
   }

   /// <summary>
   /// TW_CUSTOMDSDATA
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
      CharSet = CharSet.Ansi, Pack = 2)]
   internal struct TW_CUSTOMDSDATA
   {
      /// <summary>
      /// Length of data
      /// </summary>
      public Int32 InfoLength;
      /// <summary>
      /// Content of data
      /// </summary>
      public IntPtr InfoData;
   }

    /// <summary>
   /// TW_ELEMENT8
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
      CharSet = CharSet.Ansi, Pack = 2)]
   internal struct TW_ELEMENT8
   {
      /// <summary>
      /// Index
      /// </summary>
      public Byte Index;
       /// <summary>
       /// Channel1
       /// </summary>
    public Byte Channel1;
       /// <summary>
       /// Channel2
       /// </summary>
    public Byte Channel2;
       /// <summary>
       /// Channel3
       /// </summary>
    public Byte Channel3;
   }

    /// <summary>
   /// TW_ENUMERATION
   /// </summary>
    [StructLayout(LayoutKind.Sequential,Pack = 2)]
    internal struct TW_ENUMERATION
    {
        /// <summary>
        /// ItemType
        /// </summary>
        public UInt16 ItemType;
        /// <summary>
        /// NumItems
        /// </summary>
        public UInt32 NumItems;
        /// <summary>
        /// CurrentIndex
        /// </summary>
        public UInt32 CurrentIndex;
        /// <summary>
        /// DefaultIndex
        /// </summary>
        public UInt32 DefaultIndex;
        /// <summary>
        /// ItemList
        /// </summary>
        public Byte ItemList;
    }

    /// <summary>
    /// TW_EVENT
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TW_EVENT
   {
       /// <summary>
       /// pointer to structure that contains the event data
       /// </summary>
      public IntPtr pEvent;
      /// <summary>
      /// message
      /// </summary>
      public UInt16 TWMessage;
   }

    /// <summary>
    /// TW_FILESYSTEM
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi,Pack = 2)]
    internal struct TW_FILESYSTEM
    {
        /// <summary>
        /// Full path of file/folder where image(s) are retrieved from
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 256)]
        public string InputName;
        /// <summary>
        /// Full path of file/folder where image(s) are copied into
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 256)]
        public string OutputName;

        /// <summary>
        /// Data Source-supplied context information that allows caching
        /// </summary>
        public IntPtr Context;
        /// <summary>
        /// TRUE to return the contents of subdirectories
        /// </summary>
        public Int32 Recursive;
        /// <summary>
        /// TWFT_DIR or TWFT_FILE
        /// </summary>
        public Int32 FileType;
        /// <summary>
        /// Portable Data Source-audited file size
        /// </summary>
        public UInt32 Size;
        /// <summary>
        /// A string with the format YYYYMMDDHHMMSS. Indicates the date and time that the file was created.	
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
        public string CreateTimeDate;
        /// <summary>
        /// A string with the exact same format as CreateTimeDate. Indicates the date and time that the file was last modified.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
        public string ModifiedTimeDate;

        /// <summary>
        /// the number of bytes (for a device) or the number of images (for a folder) that the Scanner or Source can store in the sample folder returned.
        /// </summary>
        public UInt32 FreeSpace;

        /// <summary>
        /// A signed integer value that specifies how many additional files of the size reported in Size can be stored in the sample folder.
        /// </summary>
        public Int32 newImageSize;

        /// <summary>
        /// The total number of supported files (not folders) that are contained in the file/folder specified by the InputName field. 
        /// </summary>
        public UInt32 NumberOfFiles;

        /// <summary>
        /// The total number of snippets that are contained in the file/folder specified by the InputName field.
        /// </summary>
        public UInt32 NumberOfSnippets;

        /// <summary>
        /// The Feeder specific field which will be used by Feeder to store device id etc
        /// </summary>
		public UInt32 DeviceGroupMask;
        /// <summary>
        /// Reserved for future use. 
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray,SizeConst = 508)]
        public byte[] Reserved;

    }

    /// <summary>
   /// TW_FRAME
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_FRAME
   {
      /// <summary>
      /// Left
      /// </summary>
      public TW_FIX32 Left;
      /// <summary>
      /// Top
      /// </summary>
      public TW_FIX32 Top;
      /// <summary>
      /// Right
      /// </summary>
      public TW_FIX32 Right;
      /// <summary>
      /// Bottom
      /// </summary>
      public TW_FIX32 Bottom;
   }

    /// <summary>
    /// TW_IDENTITY
    /// </summary>
    [StructLayout(LayoutKind.Sequential, 
    CharSet = CharSet.Ansi, Pack=2)]
    internal struct TW_IDENTITY
    {
        /// <summary>
        /// Id
        /// </summary>
        public UInt32 Id;
        /// <summary>
        /// Version
        /// </summary>
        public TW_VERSION Version;
        /// <summary>
        /// ProtocolMajor
        /// </summary>
        public UInt16 ProtocolMajor;
        /// <summary>
        /// ProtocolMinor
        /// </summary>
        public UInt16 ProtocolMinor;
        /// <summary>
        /// SupportedGroups
        /// </summary>
        public UInt32 SupportedGroups;
        /// <summary>
        /// Manufacturer
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
        public string Manufacturer;
        /// <summary>
        /// ProductFamily
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
        public string ProductFamily;
        /// <summary>
        /// ProductName
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
        public string ProductName;
    }

    /// <summary>
   /// TW_IMAGELAYOUT
   /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=2)]
    internal struct TW_IMAGELAYOUT
    {
        /// <summary>
        /// Frame
        /// </summary>
        public TW_FRAME Frame;
        /// <summary>
        /// DocumentNumber
        /// </summary>
        public UInt32 DocumentNumber;
        /// <summary>
        /// PageNumber
        /// </summary>
        public UInt32 PageNumber;
        /// <summary>
        /// FrameNumber
        /// </summary>
        public UInt32 FrameNumber;
   }

   /// <summary>
   /// TW_MEMORY
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_MEMORY
   {
      /// <summary>
      /// Flags
      /// </summary>
      public UInt32 Flags;
       /// <summary>
       /// Length
       /// </summary>
      public UInt32 Length;
       /// <summary>
       /// pointer to buffer cast to HANDLE
       /// </summary>
      public IntPtr TheMem;
   }

   /// <summary>
   /// TW_ONEVALUE
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_ONEVALUE
   {
      /// <summary>
      /// Type
      /// </summary>
      public UInt16 ItemType;
      /// <summary>
      /// Value
      /// </summary>
      public UInt32 Item;
   }

   /// <summary>
   /// TW_PALETTE8
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_PALETTE8
   {
      /// <summary>
      /// NumColors
      /// </summary>
      public UInt16 NumColors;
      /// <summary>
      /// PaletteType
      /// </summary>
      public UInt16 PaletteType;
      /// <summary>
      /// Colors
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray,SizeConst = 256)]
      public TW_ELEMENT8[] Colors;
   }

   /// <summary>
   /// TW_PENDINGXFERS
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_PENDINGXFERS
   {
      /// <summary>
      /// Count
      /// </summary>
      public UInt16 Count;
      /// <summary>
      /// EndOfJob
      /// </summary>
      public UInt32 EOJ;
      /// <summary>
      /// Reserved
      /// </summary>
      public UInt32 Reserved;
   }

    /// <summary>
    /// TW_SETUPFILEXFER
    /// </summary>
    [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Ansi,Pack = 2)]
    internal struct TW_SETUPFILEXFER
    {
        /// <summary>
        /// Path
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 256)]
        public string FileName;
        /// <summary>
        /// Format
        /// </summary>
        public UInt16 Format;
        /// <summary>
        /// VRefNum
        /// </summary>
        public Int16 VRefNum;
    }

    /// <summary>
    /// TW_SETUPMEMXFER
    /// </summary>
    [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Ansi,Pack = 2)]
    internal struct TW_SETUPMEMXFER
    {
        /// <summary>
        /// MinBufSize
        /// </summary>
        public UInt32 MinBufSize;
        /// <summary>
        /// MaxBufSize
        /// </summary>
        public UInt32 MaxBufSize;
        /// <summary>
        /// Preferred
        /// </summary>
        public UInt32 Preferred;
    }

    /// <summary>
   /// TW_STATUS
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_STATUS
   {
      /// <summary>
      /// ConditionCode
      /// </summary>
      public UInt16 ConditionCode;
      /// <summary>
      /// Reserved
      /// </summary>
      public UInt16 Reserved;
   }

   /// <summary>
   /// TW_USERINTERFACE
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_USERINTERFACE
   {
      /// <summary>
      /// ShowUI
      /// </summary>
      public UInt16 ShowUI;
      /// <summary>
      /// ModalUI
      /// </summary>
      public UInt16 ModalUI;
      /// <summary>
      /// hParent
      /// </summary>
      public IntPtr hParent;
   }

   /// <summary>
   /// TW_VERSION
   /// </summary>
   [StructLayout(LayoutKind.Sequential, 
   CharSet = CharSet.Ansi, Pack=2)]
   internal struct TW_VERSION
   {
      /// <summary>
      /// MajorNum
      /// </summary>
      public UInt16 MajorNum;
      /// <summary>
      /// MinorNum
      /// </summary>
      public UInt16 MinorNum;
      /// <summary>
      /// Language
      /// </summary>
      public UInt16 Language;
      /// <summary>
      /// Country
      /// </summary>
      public UInt16 Country;
      /// <summary>
      /// Info
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 34)]
      public string Info;
   }

}
