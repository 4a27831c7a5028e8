// The short names this part's formats use for classes the core holds under their readable names.
global using LBB = A.InterleavedDIB;
// 014's TIFF filter SCC and JPEG filter WZB are left out there as twins of the core's readable codecs
global using SCC = PngCodec.TiffFormat;
global using WZB = PngCodec.JpegFormat;
// the resize edge mode the interpolation options take (Imaging.ResizeMode)
global using KX = Imaging.ResizeMode;
