/*
 * Abstract SignatureHandler subclass that adds nothing; its constructor only runs the base
 * constructor.
 */
using ImageGear.Formats.PDF.Signatures;

namespace A
{
	internal abstract class CustomSignatureHandler : SignatureHandler
	{
		public CustomSignatureHandler()
		{
		}
	}
}
