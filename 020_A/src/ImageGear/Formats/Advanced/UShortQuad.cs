namespace ImageGear.Formats.Advanced{struct UShortQuad{public ushort First;public ushort Second;public ushort Third;public ushort Fourth;}}
