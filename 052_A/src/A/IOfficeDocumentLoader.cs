/*
 * Single-method contract that turns in-memory bytes into an ImGearDocument.
 */
using ImageGear.Core;

namespace A
{
  internal interface IOfficeDocumentLoader
  {
    ImGearDocument IB(byte[] data, long length, int start, int count, long option);
  }
}
