namespace ImageGear.Formats.Advanced{struct HeaderEntry{public byte Type;public byte SubType;public ushort Index;public ushort Count;public uint Offset;public uint Length;public short Value;}}
