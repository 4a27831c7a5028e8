// The short names the format parts use for the core's readable classes.
global using EZ = App.Core.ChannelSpec;
global using KBB = A.BilevelRunLengthDIB;
global using LBB = A.InterleavedDIB;
global using ZZ = App.ByteConversion.ViewAlignment;
