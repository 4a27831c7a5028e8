/*
 * Pairs a name with a PDF object, and on Dispose disposes that object when it is not null.
 */
using System;
using ImageGear.Formats.PDF;

namespace A
{
    internal class HUC : IDisposable
    {
        internal ImGearPDFBasObj A;

        internal string B;

        internal HUC(string name, ImGearPDFBasObj value)
        {
            this.B = name;
            this.A = value;
        }

        public void Dispose()
        {
            if (this.A != null)
            {
                this.A.Dispose();
            }
        }
    }
}
