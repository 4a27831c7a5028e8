namespace ImageGear.Web
{
    /// <summary>
    /// The assembly's resource strings (the messages of the SQL data provider, the formats of the ellipse and
    /// line request strings). The resources are not in the repository: <see cref="GetString"/> returns a stable
    /// token made of the resource name, and each name constant is its own name.
    /// </summary>
    internal static class SR
    {
        internal const string SQLIDP_Constructor_FilePathEmpty = "SQLIDP_Constructor_FilePathEmpty";
        internal const string SQLIDP_Constructor_FilePathMissing = "SQLIDP_Constructor_FilePathMissing";
        internal const string SQLIDP_Constructor_FilePathNotExist = "SQLIDP_Constructor_FilePathNotExist";
        internal const string SQLIDP_Constructor_InvalidArtCommandTextOption = "SQLIDP_Constructor_InvalidArtCommandTextOption";
        internal const string SQLIDP_Constructor_InvalidArtCommandTextOptionErr = "SQLIDP_Constructor_InvalidArtCommandTextOptionErr";
        internal const string SQLIDP_Constructor_InvalidArtDataIdentifierFieldLengthErr = "SQLIDP_Constructor_InvalidArtDataIdentifierFieldLengthErr";
        internal const string SQLIDP_Constructor_InvalidArtDatabaseIdentifierType = "SQLIDP_Constructor_InvalidArtDatabaseIdentifierType";
        internal const string SQLIDP_Constructor_InvalidArtWriteCommandTextOption = "SQLIDP_Constructor_InvalidArtWriteCommandTextOption";
        internal const string SQLIDP_Constructor_InvalidArtWriteCommandTextOptionErr = "SQLIDP_Constructor_InvalidArtWriteCommandTextOptionErr";
        internal const string SQLIDP_Constructor_InvalidDatabaseIdentifierType = "SQLIDP_Constructor_InvalidDatabaseIdentifierType";
        internal const string SQLIDP_Constructor_InvalidReadOperationTypeErr = "SQLIDP_Constructor_InvalidReadOperationTypeErr";
        internal const string SQLIDP_Constructor_InvalidStoredProcTypeErr = "SQLIDP_Constructor_InvalidStoredProcTypeErr";
        internal const string SQLIDP_Constructor_NoArtDataCommandFieldErr = "SQLIDP_Constructor_NoArtDataCommandFieldErr";
        internal const string SQLIDP_Constructor_NoArtDataCommandTextOption = "SQLIDP_Constructor_NoArtDataCommandTextOption";
        internal const string SQLIDP_Constructor_NoArtDataConnectionStringErr = "SQLIDP_Constructor_NoArtDataConnectionStringErr";
        internal const string SQLIDP_Constructor_NoArtDataConnectionStringMsg = "SQLIDP_Constructor_NoArtDataConnectionStringMsg";
        internal const string SQLIDP_Constructor_NoArtDataIdentifierFieldErr = "SQLIDP_Constructor_NoArtDataIdentifierFieldErr";
        internal const string SQLIDP_Constructor_NoArtDataImageFormatFieldErr = "SQLIDP_Constructor_NoArtDataImageFormatFieldErr";
        internal const string SQLIDP_Constructor_NoArtDataWriteCommandFieldErr = "SQLIDP_Constructor_NoArtDataWriteCommandFieldErr";
        internal const string SQLIDP_Constructor_NoArtDataWriteCommandTextOption = "SQLIDP_Constructor_NoArtDataWriteCommandTextOption";
        internal const string SQLIDP_Constructor_NoDataConnectionStringErr = "SQLIDP_Constructor_NoDataConnectionStringErr";
        internal const string SQLIDP_Constructor_NoDataIdentifierFieldErr = "SQLIDP_Constructor_NoDataIdentifierFieldErr";
        internal const string SQLIDP_Constructor_NoImageFieldParameterErr = "SQLIDP_Constructor_NoImageFieldParameterErr";
        internal const string SQLIDP_Constructor_NoProcReadOperationErr = "SQLIDP_Constructor_NoProcReadOperationErr";
        internal const string SQLIDP_Constructor_NoReadOperationTypeErr = "SQLIDP_Constructor_NoReadOperationTypeErr";
        internal const string SQLIDP_Constructor_NoStoredProcTypeErr = "SQLIDP_Constructor_NoStoredProcTypeErr";
        internal const string SQLIDP_Constructor_NoUpdateTimeFieldErr = "SQLIDP_Constructor_NoUpdateTimeFieldErr";
        internal const string SQLIDP_Constructor_NoUpdateTimeParameterErr = "SQLIDP_Constructor_NoUpdateTimeParameterErr";
        internal const string SQLIDP_Constructor_UpdateTimeFieldRequiredErr = "SQLIDP_Constructor_UpdateTimeFieldRequiredErr";
        internal const string SQLIDP_Constructor_VrootFailure = "SQLIDP_Constructor_VrootFailure";
        internal const string SQLIDP_GetImage_EmptyFileNameErr = "SQLIDP_GetImage_EmptyFileNameErr";
        internal const string SQLIDP_GetImage_FileNameFormat = "SQLIDP_GetImage_FileNameFormat";
        internal const string SQLIDP_GetImage_FileReadErr = "SQLIDP_GetImage_FileReadErr";
        internal const string SQLIDP_GetImage_ImageNotFoundErr = "SQLIDP_GetImage_ImageNotFoundErr";
        internal const string SQLIDP_GetImage_InvalidParameterDetail = "SQLIDP_GetImage_InvalidParameterDetail";
        internal const string SQLIDP_GetImage_InvalidParameterErr = "SQLIDP_GetImage_InvalidParameterErr";
        internal const string SQLIDP_GetImage_NoDocumentIdentifierErr = "SQLIDP_GetImage_NoDocumentIdentifierErr";
        internal const string SQLIDP_GetImage_NoRecordErr = "SQLIDP_GetImage_NoRecordErr";
        internal const string SQLIDP_GetImage_ReadErr = "SQLIDP_GetImage_ReadErr";
        internal const string SQLIDP_constructor_sqldependencyFailed = "SQLIDP_constructor_sqldependencyFailed";

        internal static string GetString(string name)
        {
            return "SR." + name;
        }
    }

    /// <summary>The resource strings of the markup data connections (see <see cref="SR"/>).</summary>
    internal static class Res
    {
        internal static string GetString(string name)
        {
            return "Res." + name;
        }
    }
}
