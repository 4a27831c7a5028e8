namespace ImageGear.Vector;

/// <summary>
/// AUTO is 0 and is the default.
/// </summary>
public enum ImGearVectGraphics
{
	AUTO,
	OPENGL,
	WINAPI,
	DIRECT3D,
	// the Windows graphics (GDI) under the name the web renderer (011) sets
	GDI = WINAPI,
}
