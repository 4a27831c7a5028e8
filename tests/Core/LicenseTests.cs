using System;
using ImageGear.Core;
using Xunit;

namespace Tests.Core;

public class LicenseTests
{
    [Fact]
    public void UnlicensedTheCoreRunsInEvaluationAndAMadeUpKeyDoesNotLicenseIt()
    {
        Assert.Equal(ImGearLicense.ImGearLicenseStatus.Evaluation, ImGearLicense.GetStatus());
        try
        {
            ImGearLicense.SetLicenseKey("0000-0000-0000-0000");
        }
        catch (Exception)
        {
            // a refused key may throw; either way the core stays unlicensed
        }
        Assert.NotEqual(ImGearLicense.ImGearLicenseStatus.Licensed, SafeStatus());
        ImGearLicense.Reset();
        Assert.Equal(ImGearLicense.ImGearLicenseStatus.Evaluation, ImGearLicense.GetStatus());
    }

    private static ImGearLicense.ImGearLicenseStatus SafeStatus()
    {
        try
        {
            return ImGearLicense.GetStatus();
        }
        catch (ImGearException)
        {
            return ImGearLicense.ImGearLicenseStatus.Evaluation;
        }
    }
}
