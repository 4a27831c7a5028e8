using Xunit;

namespace Tests.EvroLiaPipeline;

/// <summary>
/// The document types and the strategy register themselves in XmlStore's static registries, which
/// are not guarded against use from several threads (the program runs one document at a time). The
/// tests of this area therefore run alone, not beside the other classes.
/// </summary>
[CollectionDefinition("EvroLia pipeline", DisableParallelization = true)]
public class PipelineCollection
{
}
