using System;
using System.IO;
using System.Text;
using System.Xml;
using WebConfigEditor.Models;
using Xunit;

namespace Tests.WebConfigEditor;

public class WebConfigurationTests : IDisposable
{
    const string SectionDeclaration =
        "<configSections><section name=\"ImageGear.Web.DataProviders.ImageProvider\" type=\"ImageGear.Web.DataProviders.ImageDataProviderConfiguration,ImageGear.Web.Services\" /></configSections>";

    const string FileProvider =
        "<add name=\"Files\" type=\"ImageGear.Web.DataProviders.FileImageDataProvider,ImageGear.Web.Services\" storageRootPath=\"C:\\Images\" maximumImageSize=\"100\" sourceCacheTimeLimit=\"10\" isCachingEnabled=\"false\" artStorageRootPath=\"\" artFileNameFormat=\"\" />";

    const string Licensing =
        "<appSettings><add key=\"Solution:Name\" value=\"Test Solution\" /><add key=\"Solution:Key\" value=\"\" /><add key=\"License:Runtime\" value=\"\" /><add key=\"own.setting\" value=\"kept\" /></appSettings>";

    const string Logging =
        "<system.diagnostics><sharedListeners><add name=\"imageGearListener\" type=\"System.Diagnostics.TextWriterTraceListener\" /></sharedListeners>"
        + "<switches><add name=\"imageGearSwitch\" value=\"Warning\" /></switches>"
        + "<sources><source name=\"imageGearSource\" switchName=\"imageGearSwitch\"><listeners><add name=\"imageGearListener\" type=\"System.Diagnostics.TextWriterTraceListener\" initializeData=\"old.log\" /></listeners></source></sources></system.diagnostics>";

    readonly string _dir = Path.Combine(Path.GetTempPath(), "webconfig-" + Guid.NewGuid().ToString("N"));

    public WebConfigurationTests() => Directory.CreateDirectory(_dir);

    public void Dispose() => Directory.Delete(_dir, true);

    static string Config(string providers, string extra = "") =>
        "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration>" + SectionDeclaration + Licensing
        + "<ImageGear.Web.DataProviders.ImageProvider defaultProvider=\"Files\" parseToken=\"{0}\"><providers>" + providers
        + "</providers></ImageGear.Web.DataProviders.ImageProvider>" + Logging + extra + "</configuration>";

    string Write(string xml)
    {
        string path = Path.Combine(_dir, "web.config");
        File.WriteAllText(path, xml);
        return path;
    }

    // Opened the way the open dialog hands it over (a FileStream), saved the way the save button does.
    static WebConfiguration Open(string path)
    {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            return new WebConfiguration(stream);
    }

    static void Save(WebConfiguration configuration)
    {
        using (var stream = new FileStream(configuration.FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            configuration.Save(stream);
    }

    static WebConfiguration FromText(string xml) =>
        new WebConfiguration(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

    [Fact]
    public void OpenChangeProviderLicensingAndLoggingThenSave()
    {
        string path = Write(Config(FileProvider));

        WebConfiguration configuration = Open(path);
        Assert.Equal(path, configuration.FileName);
        var provider = Assert.IsType<FileDataProvider>(configuration.DataProviders["Files"]);
        provider.StorageRootPath = @"D:\Storage";
        provider.IsCachingEnabled = true;
        configuration.Licensing.LicenseType = LicenseType.EvaluationOrDevelopment;
        configuration.ErrorLogging.ErrorLevel = ErrorLevel.Verbose;
        configuration.ErrorLogging.LogFile = "new.log";
        Assert.True(configuration.IsDirty);
        Save(configuration);

        WebConfiguration reopened = Open(path);
        var saved = Assert.IsType<FileDataProvider>(reopened.DataProviders["Files"]);
        Assert.Equal(@"D:\Storage", saved.StorageRootPath);
        Assert.True(saved.IsCachingEnabled);
        Assert.Equal(LicenseType.EvaluationOrDevelopment, reopened.Licensing.LicenseType);
        Assert.Equal("Evaluation or Development System", reopened.Licensing.SolutionName);
        Assert.Equal(ErrorLevel.Verbose, reopened.ErrorLogging.ErrorLevel);
        Assert.Equal("new.log", reopened.ErrorLogging.LogFile);
    }

    [Fact]
    public void BareConfigurationGetsDefaultSectionsAndIsDirty()
    {
        WebConfiguration configuration = FromText("<configuration />");

        Assert.True(configuration.IsDirty);
        var provider = Assert.IsType<FileDataProvider>(Assert.Single(configuration.DataProviders));
        Assert.Equal(provider.Name, configuration.DataProviders.DefaultProvider);
        Assert.Equal(LicenseType.EvaluationOrDevelopment, configuration.Licensing.LicenseType);
        Assert.Equal(ErrorLevel.Off, configuration.ErrorLogging.ErrorLevel);
    }

    [Fact]
    public void SavedConfigurationReopensCleanUntilChanged()
    {
        string path = Write(Config(FileProvider));
        Save(Open(path));

        WebConfiguration reopened = Open(path);
        Assert.False(reopened.IsDirty);
        reopened.ErrorLogging.ErrorLevel = ErrorLevel.Warning;
        Assert.False(reopened.IsDirty);
        reopened.ErrorLogging.ErrorLevel = ErrorLevel.Error;
        Assert.True(reopened.IsDirty);
    }

    [Fact]
    public void DefaultMergeKeepsExistingEntriesAndAddsNoDuplicates()
    {
        WebConfiguration configuration = FromText(Config(FileProvider));

        var document = new XmlDocument();
        document.LoadXml(configuration.Xml);
        XmlNodeList names = document.SelectNodes("configuration/appSettings/add[@key='Solution:Name']");
        Assert.Equal(1, names.Count);
        Assert.Equal("Test Solution", names[0].Attributes["value"].Value);
        Assert.NotNull(document.SelectSingleNode("configuration/appSettings/add[@key='own.setting']"));
        Assert.Equal(1, document.SelectNodes("configuration/system.diagnostics/switches/add").Count);
        Assert.Equal("Warning", document.SelectSingleNode("configuration/system.diagnostics/switches/add").Attributes["value"].Value);
        Assert.Equal(1, configuration.DataProviders.Count);
    }

    [Fact]
    public void ProvidersAreTypedByClassAndSqlProvidersGetCommands()
    {
        const string sql = "<add name=\"Database\" type=\"ImageGear.Web.DataProviders.SqlImageDataProvider,ImageGear.Web.Services\" connectionStringName=\"Images\" />";
        const string custom = "<add name=\"Own\" type=\"My.Provider,My.Assembly\" />";

        WebConfiguration configuration = FromText(Config(FileProvider + sql + custom));

        Assert.IsType<FileDataProvider>(configuration.DataProviders["Files"]);
        var database = Assert.IsType<SqlDataProvider>(configuration.DataProviders["Database"]);
        var own = Assert.IsType<CustomDataProvider>(configuration.DataProviders["Own"]);
        Assert.Equal("My.Provider", own.Class);
        Assert.Equal("My.Assembly", own.Assembly);
        var node = (XmlNode)database.Node;
        Assert.NotNull(node.Attributes["insertCommand"]);
        Assert.Null(((XmlNode)own.Node).Attributes["insertCommand"]);
    }

    [Fact]
    public void RemovingTheDefaultProviderMovesTheDefault()
    {
        const string second = "<add name=\"Other\" type=\"My.Provider,My.Assembly\" />";
        WebConfiguration configuration = FromText(Config(FileProvider + second));
        DataProviderCollection providers = configuration.DataProviders;

        providers.Remove(providers["Files"]);
        Assert.Equal("Other", providers.DefaultProvider);
        providers.Remove(providers["Other"]);
        Assert.Equal(string.Empty, providers.DefaultProvider);
        Assert.Null(new XmlDocumentOf(configuration).Select("configuration/ImageGear.Web.DataProviders.ImageProvider/providers/add"));
    }

    [Fact]
    public void ClonedProviderGetsTheFirstFreeNumberedName()
    {
        const string second = "<add name=\"Files2\" type=\"My.Provider,My.Assembly\" />";
        WebConfiguration configuration = FromText(Config(FileProvider + second));

        var clone = (DataProvider)configuration.DataProviders["Files"].Clone();
        clone.SetUniqueName(configuration.DataProviders);
        configuration.DataProviders.Add(clone);

        Assert.Equal("Files3", clone.Name);
        Assert.Equal(3, configuration.DataProviders.Count);
    }

    [Fact]
    public void LicenceTypeSwitchClearsAndRestoresTheLoadedValues()
    {
        WebConfiguration configuration = FromText(Config(FileProvider));
        LicensingSettings licensing = configuration.Licensing;
        Assert.Equal(LicenseType.Distribution, licensing.LicenseType);

        licensing.LicenseType = LicenseType.EvaluationOrDevelopment;
        Assert.Equal("Evaluation or Development System", licensing.SolutionName);

        licensing.LicenseType = LicenseType.Distribution;
        Assert.Equal("Test Solution", licensing.SolutionName);
        Assert.Equal(LicenseType.Distribution, licensing.LicenseType);
    }

    [Fact]
    public void UnknownErrorLevelReadsAsOff()
    {
        WebConfiguration configuration = FromText(Config(FileProvider).Replace("value=\"Warning\"", "value=\"All\""));

        Assert.Equal(ErrorLevel.Off, configuration.ErrorLogging.ErrorLevel);
    }

    [Fact]
    public void DisablingAFormatDisablesItsDependentAndEnablingTheDependentEnablesBoth()
    {
        WebConfiguration configuration = FromText(Config(FileProvider));
        DisabledFormatCollection formats = configuration.Services.DisabledFormats;

        formats["12C"].IsEnabled = false;
        Assert.False(formats["134"].IsEnabled);
        Assert.True(formats["09C"].IsEnabled);

        formats["134"].IsEnabled = true;
        Assert.True(formats["12C"].IsEnabled);
        Assert.True(formats["134"].IsEnabled);
    }

    [Fact]
    public void ExportWritesOnlyTheEditorsSectionsUnderOneRoot()
    {
        WebConfiguration configuration = FromText(Config(FileProvider, "<own.section />"));
        var output = new MemoryStream();

        configuration.Export(output);

        var exported = new XmlDocument();
        exported.Load(new MemoryStream(output.ToArray()));
        Assert.Equal("configuration", exported.DocumentElement.Name);
        Assert.NotNull(exported.SelectSingleNode("configuration/appSettings/add[@key='Solution:Name']"));
        Assert.NotNull(exported.SelectSingleNode("configuration/system.diagnostics/switches/add[@name='imageGearSwitch']"));
        Assert.NotNull(exported.SelectSingleNode("configuration/ImageGear.Web.DataProviders.ImageProvider/providers/add[@name='Files']"));
        Assert.Null(exported.SelectSingleNode("configuration/appSettings/add[@key='own.setting']"));
        Assert.Null(exported.SelectSingleNode("configuration/own.section"));
    }

    [Fact]
    public void AnUnnamedDefaultBindingDoesNotStopOpening()
    {
        const string binding = "<system.serviceModel><bindings><webHttpBinding><binding maxReceivedMessageSize=\"1000\" /></webHttpBinding></bindings></system.serviceModel>";

        WebConfiguration configuration = FromText(Config(FileProvider, binding));

        Assert.IsType<FileDataProvider>(configuration.DataProviders["Files"]);
        Assert.NotNull(configuration.Services);
    }

    [Fact]
    public void MaxUploadByteSizeSetsTheBufferedBindingAndTheRequestLimitsOfATypicalConfiguration()
    {
        const string binding = "<system.serviceModel><bindings><webHttpBinding><binding name=\"Buffered\" maxReceivedMessageSize=\"4194304\" maxBufferSize=\"4194304\">"
            + "<readerQuotas maxArrayLength=\"4194304\" maxStringContentLength=\"4194304\" /></binding></webHttpBinding></bindings></system.serviceModel>";
        WebConfiguration configuration = FromText(Config(FileProvider, binding));

        configuration.Services.MaxUploadByteSize = 1048576;

        var document = new XmlDocumentOf(configuration);
        Assert.Equal(1048576, configuration.Services.MaxUploadByteSize);
        Assert.Equal("1048576", document.Select("configuration/system.serviceModel/bindings/webHttpBinding/binding/readerQuotas/@maxArrayLength").Value);
        Assert.Equal("1048576", document.Select("configuration/system.webServer/security/requestFiltering/requestLimits/@maxAllowedContentLength").Value);
    }

    sealed class XmlDocumentOf
    {
        readonly XmlDocument _document = new XmlDocument();
        public XmlDocumentOf(WebConfiguration configuration) => _document.LoadXml(configuration.Xml);
        public XmlNode Select(string path) => _document.SelectSingleNode(path);
    }
}
