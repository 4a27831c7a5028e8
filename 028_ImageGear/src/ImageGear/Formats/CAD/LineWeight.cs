/*
 * Each non-negative value equals the digits in its name, so lineWeight211 is 0xD3, which is 211;
 * the three negative members are ByLayer, ByBlock and Default.
 */
namespace ImageGear.Formats.CAD;

public enum LineWeight
{
	lineWeight000 = 0,
	lineWeight005 = 5,
	lineWeight009 = 9,
	lineWeight013 = 13,
	lineWeight015 = 15,
	lineWeight018 = 18,
	lineWeight020 = 20,
	lineWeight025 = 25,
	lineWeight030 = 30,
	lineWeight035 = 35,
	lineWeight040 = 40,
	lineWeight050 = 50,
	lineWeight053 = 53,
	lineWeight060 = 60,
	lineWeight070 = 70,
	lineWeight080 = 80,
	lineWeight090 = 90,
	lineWeight100 = 0x64,
	lineWeight106 = 0x6A,
	lineWeight120 = 0x78,
	lineWeight140 = 0x8C,
	lineWeight158 = 0x9E,
	lineWeight200 = 0xC8,
	lineWeight211 = 0xD3,
	lineWeightByLayer = -1,
	lineWeightByBlock = -2,
	lineWeightDefault = -3,
}
