namespace ImageGear.Web
{
    using System.IO;
    using global::A;

    /// <summary>
    /// The stream copies the providers and the markup layers call as extensions; both are
    /// <see cref="StreamUtilities.CopyToStream"/> (the whole input, both streams rewound).
    /// </summary>
    internal static class StreamExtensions
    {
        /// <summary>Copies the whole stream into <paramref name="output"/> and returns it rewound.</summary>
        internal static T CopyToNewStream<T>(this Stream input, T output) where T : Stream
        {
            return StreamUtilities.CopyToStream(input, output);
        }

        /// <summary>A rewound memory copy of the whole stream, which stays usable after the input is closed.</summary>
        internal static MemoryStream ToProcessedMemoryStream(this Stream input)
        {
            return StreamUtilities.CopyToStream(input, new MemoryStream());
        }
    }
}
