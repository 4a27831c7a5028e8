/*
 * Three internal enums: formatting indices, message categories whose nonzero values are distinct
 * powers of two so each sets its own bit, and a two-valued descriptor.
 */
using System;

namespace ImageGear.Web.Utility
{
    internal enum StringFormattingIndices
    {
        Obvious = 0,
        StreamWriting = 1,
        StreamCopy = 2,
        RenderingEngine = 3,
        RenderingError = 4,
    }

    internal enum MessageCategory
    {
        None = 0,
        Library = 1,
        InvalidFacility = 2,
        TextService = 4,
        StreamWriting = 8,
        RenderingComponent = 16,
        RenderingError = 32,
        RenderingEngine = 64,
        Exception = 128,
        Reserved = 256,
    }

    internal enum WIDescriptor
    {
        None = 0,
        Dynamic = 1,
    }
}
