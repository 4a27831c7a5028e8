using System;
using Drarivan.Loader.Net;
using Xunit;

namespace Tests.Devices;

/// <summary>
/// 067's status table (BarcodeErrors.EncodeStreamFailed): every status, listed or not, ends in an exception. Its
/// messages come from the packed message table (WorkerLoaderStrings), whose resource is not in the repository, so
/// the table reader's type initializer fails before the ImGearException is made.
/// </summary>
public class DrarivanStatusTableTests
{
    [Theory]
    [InlineData(9000)] [InlineData(9001)] [InlineData(9002)] [InlineData(9003)] [InlineData(9004)] [InlineData(9005)]
    [InlineData(9006)] [InlineData(9007)] [InlineData(9008)] [InlineData(9009)] [InlineData(9010)] [InlineData(9011)]
    [InlineData(9012)] [InlineData(9013)] [InlineData(9014)] [InlineData(9015)] [InlineData(9100)] [InlineData(9101)]
    [InlineData(9102)] [InlineData(9104)] [InlineData(9105)] [InlineData(9106)] [InlineData(9200)] [InlineData(9016)]
    public void EncodeStreamFailed_ThrowsForEveryStatus(int status)
    {
        var e = Assert.Throws<TypeInitializationException>(() => BarcodeErrors.EncodeStreamFailed(status));
        Assert.Equal(typeof(WorkerLoaderStrings).FullName, e.TypeName);
    }
}
