namespace ImageGear.Web
{
    /// <summary>
    /// The licence mode components are taken from the pool with. The service starts from <see cref="Eval"/> and
    /// settles on enterprise or development from its ImageEncoding setting.
    /// </summary>
    internal enum ImGearInitAndLicenseFlags
    {
        Eval = 0,
        EnterpriseOnly = 1,
        DevelopmentOnly = 2,
    }
}
