/*
 * Runs PDF preflight through a native library and copies the result into a managed PreflightReport
 * tree. VerifyAndFix and VerifyCompliance take a native report pointer, copy it with CreateReport,
 * free it, and let FinalizeReport lift child statuses up each branch and set the root code.
 * VerifyAndFix also first hands records that have a registered ConversionRule to that rule, with
 * the page parsed from the enclosing page record. Convert has the native side write a converted
 * PdfDocument, wraps it with pages and merges its XMP metadata. PdfPreflightConversionOptions
 * pairs the native options handle with the color profile the rules read.
 */
using App.Pdf;
using OpenFlags = App.Core.PageMode;
using Core;
using DigitalSignatures;
using hb;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ImageGear.Formats.PDF
{
    // Represents a preflight operator.
    public sealed class ImGearPDFPreflight : ImGearPDFObject
    {
        /// <summary>
        /// Report pointers obtained through these entry points are freed with
        /// CPDFPreflightReport_Delete once their contents have been copied.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_Create")]
        private static extern IntPtr CPDFPreflightCreate(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_Delete")]
        private static extern void CPDFPreflightDelete(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_VerifyAndFix")]
        private static extern IntPtr CPDFPreflightVerifyAndFix(IntPtr jarg1, IntPtr jarg2);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_Convert")]
        private static extern IntPtr CPDFPreflightConvert(IntPtr jarg1, IntPtr jarg2, IntPtr jarg3);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_VerifyCompliance")]
        private static extern IntPtr CPDFPreflightVerifyCompliance(IntPtr jarg1, ImGearPDFPreflightProfile jarg2, int jarg3, int jarg4);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_Delete")]
        private static extern void CPDFPreflightReportDelete(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightConversionReport_GetSucceeded")]
        private static extern bool CPDFPreflightConversionReportGetSucceeded(IntPtr jarg1);

        /// <summary>
        /// The length calls take no handle, so a single fixed buffer size serves every description
        /// read into a StringBuilder.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightConversionReport_GetDescriptionLength")]
        private static extern int CPDFPreflightConversionReportGetDescriptionLength();

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightConversionReport_GetDescription")]
        private static extern int CPDFPreflightConversionReportGetDescription(IntPtr jarg1, [MarshalAs(UnmanagedType.LPStr)] StringBuilder jarg2);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetDescriptionLength")]
        private static extern int CPDFPreflightReportGetDescriptionLength();

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetDescription")]
        private static extern int CPDFPreflightReportGetDescription(IntPtr jarg1, [MarshalAs(UnmanagedType.LPStr)] StringBuilder jarg2);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetCode")]
        private static extern CharacterCode CPDFPreflightReportGetCode(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetStatus")]
        private static extern Mode CPDFPreflightReportGetStatus(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetRecordCount")]
        private static extern int CPDFPreflightReportGetRecordCount(IntPtr jarg1);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflightReport_GetRecord")]
        private static extern IntPtr CPDFPreflightReportGetRecord(IntPtr jarg1, int jarg2);

        // Represents a document for which the conversion process will be performed.
        private ImGearPDFDocument sourceDocument;

        // Represents current analyzed page.
        private int currentPageIndex;

        /// <summary>
        /// Maps report codes to the rules that act on them. It is filled lazily by
        /// InitializeConversionRules and read both when rules are applied and when statuses are
        /// propagated.
        /// </summary>
        private Dictionary<CharacterCode, ConversionRule> conversionRules = new Dictionary<CharacterCode, ConversionRule>();


        // Initializes an instance of the ImGearPDFPreflight class type.
        public ImGearPDFPreflight(ImGearPDFDocument document)
        {
            try
            {
                sourceDocument = document;
                // sourceDocument is kept because the managed rules and the metadata validator work
                // on the managed document, not on the native handle.
                NativeHandle = CPDFPreflightCreate(document.GetNativeDocument().NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception err)
            {
                ThrowNativeError(err);
            }
        }

        // Releases resources used by a PDF preflight operator.
        internal override void ReleaseNative()
        {
            CPDFPreflightDelete(NativeHandle);
        }

        // Performs specific checks based on the ImGearPDFPreflightProfile parameter 
        //  and returns a tree of PDFPreflightReport instances as a result.
        internal PreflightReport VerifyAndFix(PdfPreflightConversionOptions options)
        {
            PreflightReport report = null;

            try
            {
                // The native call produces the report tree, and the managed rules then act on the
                // same document.
                IntPtr reportPtr = CPDFPreflightVerifyAndFix(NativeHandle, options.NativeHandle);
                CheckNativeError(false);

                report = CreateReport(reportPtr);
                // Reset to -1 so that records met before any page record make a rule cover all
                // pages, as a negative index does in ColorSpaceConversionRule.Apply.
                currentPageIndex = -1;
                ApplyConversionRules(report, sourceDocument, options);

                // CreateReport has already copied every field, so the native report can go before
                // the managed tree is finalized.
                CPDFPreflightReportDelete(reportPtr);
                CheckNativeError(false);

                // Finalizing after the rules lets records they set to Code0 with Default status
                // take part in status propagation.
                FinalizeReport(report);
                AddProfileDescription(report, options.Profile);

                sourceDocument.RefreshMetadata();
            }
            catch (Exception err)
            {
                ThrowNativeError(err);
            }

            return report;
        }

        // Convert document to a PDF/A compliant document.
        public ImGearPDFPreflightConversionResult Convert(ImGearPDFPreflightConversionOptions options)
        {
            ImGearPDFDocument newDocument = null;
            PdfDocument stream = null;
            ImGearPDFPreflightConversionResult result = null;

            try
            {
                // Send conversion to library, grab stream
                stream = PdfDocument.Create();
                // The native side writes the converted document into the new PdfDocument's handle
                // and returns a conversion report.
                IntPtr report = CPDFPreflightConvert(NativeHandle, stream.NativeHandle, options.NativeHandle);
                CheckNativeError(false);

                try
                {
                    // The finally frees the native report even if reading its fields throws.
                    result = CreateConversionResult(report);
                }
                finally
                {
                    CPDFPreflightReportDelete(report);
                    CheckNativeError(false);
                }

                // Create new document for converted data
                newDocument = new ImGearPDFDocument(stream, OpenFlags.None);
                // The stream now belongs to newDocument, so it is cleared to keep the finally
                // block from disposing it.
                stream = null;
                ImGearPDFDocumentPageArray pages = ((ImGearPDFDocumentPageArray)newDocument.Pages);
                // The managed page array starts empty, and one placeholder goes in per native page
                // before the count is set to match. For example, 5 native pages give 5 entries.
                for (int pageIndex = 0; pageIndex < newDocument.GetNativeDocument().PageCount; pageIndex++)
                {
                    pages.AddPage(null);
                }
                newDocument.SetPageCount(newDocument.GetNativeDocument().PageCount);

                // add documentation about conversion to document
                AddConversionMetadata(newDocument, newDocument.GetNativeDocument());

                result.Document = newDocument;
                // Cleared once the result owns the document; after any earlier failure, the
                // finally disposes the half-built document instead.
                newDocument = null;
            }
            catch (Exception err)
            {
                ThrowNativeError(err);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }

                if (newDocument != null)
                {
                    newDocument.Dispose();
                }
            }
            return result;
        }


        /// <summary>
        /// Reads the converted document's XMP packet as a string and parses it from UTF-8 bytes. If
        /// a node results, it is added under the document's metadata tree and the document metadata
        /// is remapped from it; when parsing gives null, nothing changes.
        /// </summary>
        private void AddConversionMetadata(ImGearPDFDocument newDocument, PdfDocument stream)
        {
            ImGearMetadataNode pdfaMetdata = null;
            string output = stream.XapMetadata();
            byte[] bytes = Encoding.UTF8.GetBytes(output);
            using (Stream streamM = new System.IO.MemoryStream(bytes))
            {
                pdfaMetdata = global::App.ByteConversion.XmpCodec.ReadMetadata(streamM);
            }

            if (pdfaMetdata != null)
            {
                pdfaMetdata.Format = ImGearMetadataFormats.Xmp;
                pdfaMetdata.Tag = 14;
                ((ImGearMetadataTree)newDocument.Metadata.Child).Children.Add(pdfaMetdata);

                PdfMetadataMapper newMetadataTree = new PdfMetadataMapper(newDocument);
                newMetadataTree.ApplyMetadataMap();
            }
        }

        /// <summary>
        /// Works like VerifyAndFix but applies no conversion rules. Metadata is checked before
        /// FinalizeReport, so records the validator changes take part in status propagation.
        /// </summary>
        internal PreflightReport VerifyCompliance(ImGearPDFPreflightProfile profile, int dpi, int flags)
        {
            PreflightReport report = null;
            try
            {
                IntPtr reportPtr = CPDFPreflightVerifyCompliance(NativeHandle, profile, dpi, flags);
                CheckNativeError(false);

                report = CreateReport(reportPtr);
                ValidateMetadata(report, profile, dpi, flags);
                FinalizeReport(report);

                CPDFPreflightReportDelete(reportPtr);
                CheckNativeError(false);
            }
            catch (Exception err)
            {
                ThrowNativeError(err);
            }
            return report;
        }

        private void ValidateMetadata(PreflightReport report, ImGearPDFPreflightProfile profile, int dpi, int flags)
        {
            PdfMetadataValidator suppressor = new PdfMetadataValidator(sourceDocument, report, profile);
            suppressor.Validate();
        }

        /// <summary>
        /// Runs once per instance. The three codes get separate ColorSpaceConversionRule objects,
        /// so each keeps its own all-pages flag.
        /// </summary>
        private void InitializeConversionRules()
        {
            if (conversionRules.Count != 0)
                return;

            conversionRules.Add(CharacterCode.Code11, new ColorSpaceConversionRule());
            conversionRules.Add(CharacterCode.Code12, new ColorSpaceConversionRule());
            conversionRules.Add(CharacterCode.Code49, new ColorSpaceConversionRule());
        }

        /// <summary>
        /// Walks the report depth first. A Code2 record sets currentPageIndex from its description
        /// before its children are visited, and that index holds for later records until another
        /// Code2 record is met. Code0 records are skipped, records with children are descended
        /// into, and leaves go to ApplyConversionRule.
        /// </summary>
        private void ApplyConversionRules(PreflightReport child, ImGearPDFDocument document, PdfPreflightConversionOptions opts)
        {
            InitializeConversionRules();

            if (child.Code == CharacterCode.Code2)
            {
                string pageNoStr = hb.ResourceStrings.go();
                // The page number sits between the go string and the next W string. A number of 3
                // makes currentPageIndex 2, and if parsing fails the previous index is kept.
                int offset = child.Description.IndexOf(pageNoStr) + pageNoStr.Length;
                string pageNoEndStr = hb.ResourceStrings.W();
                int pageIndex = child.Description.IndexOf(pageNoEndStr, offset);
                int number = 0;
                if (Int32.TryParse(child.Description.Substring(offset, pageIndex - offset), out number))
                    currentPageIndex = number - 1;
            }

            foreach (PreflightReport reportChild in child.ReadOnlyChildren)
            {
                if (reportChild.Code != CharacterCode.Code0)
                {
                    if (reportChild.ReadOnlyChildren != null && reportChild.ReadOnlyChildren.Count > 0)
                        ApplyConversionRules(reportChild, document, opts);
                    else
                        ApplyConversionRule(reportChild, document, opts);
                }
            }
        }

        /// <summary>
        /// After propagation, a root status other than Default or Fast sets code Code1, Default
        /// sets Code0, and Fast keeps the native code.
        /// </summary>
        private void FinalizeReport(PreflightReport node)
        {
            // Called here too so that the codes with rules are known when VerifyCompliance
            // finalizes, since that path never applies rules.
            InitializeConversionRules();

            PropagateStatus(node);
            if (node.Status != Mode.Default &&
                node.Status != Mode.Fast)
            {
                node.Code = CharacterCode.Code1;
            }
            else
                if (node.Status == Mode.Default)
            {
                node.Code = CharacterCode.Code0;
            }
        }

        /// <summary>
        /// Post-order: each child's subtree is settled before the child's own status is compared. A
        /// child at Maximum whose code has a rule is lowered to Balanced, and the node then takes
        /// the highest child status by numeric enum order. Leaves keep their own status.
        /// </summary>
        private void PropagateStatus(PreflightReport node)
        {
            if (node.ReadOnlyChildren == null || node.ReadOnlyChildren.Count == 0)
                return;

            // Cycle until there are no more children
            Mode maxStatus = Mode.Default;
            foreach (PreflightReport child in node.ReadOnlyChildren)
            {
                if (child.ReadOnlyChildren != null)
                    PropagateStatus(child);

                if (child.Status == Mode.Maximum &&
                    conversionRules.ContainsKey(child.Code))
                {
                    child.Status = Mode.Balanced;
                }

                // maxStatus starts at Default, so a node whose children all report Default is set
                // to Default even if its own status was higher.
                if (child.Status > maxStatus)
                    maxStatus = child.Status;
            }
            UpdateNodeStatus(node, maxStatus);
        }

        /// <summary>
        /// A prefix is added only when the status actually changes: gP for Default, gp for
        /// Thorough, and gQ for Fast unless the code is Code1. Other statuses change without a
        /// prefix.
        /// </summary>
        private void UpdateNodeStatus(PreflightReport node, Mode maxStatus)
        {
            if (node.Status == maxStatus)
                return;

            if (maxStatus == Mode.Default)
                node.Description = hb.ResourceStrings.gP() + node.Description;
            if (maxStatus == Mode.Thorough)
                node.Description = hb.ResourceStrings.gp() + node.Description;
            if (maxStatus == Mode.Fast && node.Code != CharacterCode.Code1)
                node.Description = hb.ResourceStrings.gQ() + node.Description;

            node.Status = maxStatus;
        }

        /// <summary>
        /// A zero pointer gives null; otherwise the success flag and the description are copied
        /// from the native conversion report.
        /// </summary>
        private ImGearPDFPreflightConversionResult CreateConversionResult(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return null;

            bool success = CPDFPreflightConversionReportGetSucceeded(ptr);
            CheckNativeError(false);
            StringBuilder description = new StringBuilder(CPDFPreflightConversionReportGetDescriptionLength());
            CheckNativeError(false);
            CPDFPreflightConversionReportGetDescription(ptr, description);
            CheckNativeError(false);

            return new ImGearPDFPreflightConversionResult(success, description.ToString());
        }

        /// <summary>
        /// Only codes present in conversionRules are handled. When the rule leaves the record at
        /// Code0, as ColorSpaceConversionRule does, the status is forced to Default and the gP
        /// prefix is added.
        /// </summary>
        private void ApplyConversionRule(PreflightReport report, ImGearPDFDocument document, PdfPreflightConversionOptions opts)
        {
            if (conversionRules.ContainsKey(report.Code))
            {
                conversionRules[report.Code].Apply(report, document, opts, currentPageIndex);
                if (report.Code == CharacterCode.Code0)
                {
                    report.Status = Mode.Default;
                    report.Description = hb.ResourceStrings.gP() + report.Description;
                }
            }
        }

        /// <summary>
        /// Only a root at Fast status has its description replaced. The profile text is the K
        /// string, or the gq string for PDFA_1A_2005, and it is placed between gR and gr.
        /// </summary>
        private static void AddProfileDescription(PreflightReport node, ImGearPDFPreflightProfile profile)
        {
            if (node.Status == Mode.Fast)
            {
                string profileString = hb.ResourceStrings.K();
                if (profile == ImGearPDFPreflightProfile.PDFA_1A_2005)
                    profileString = hb.ResourceStrings.gq();
                node.Description = hb.ResourceStrings.gR() + profileString + hb.ResourceStrings.gr();
            }
        }

        /// <summary>
        /// Copies a native report and, recursively, its records into PreflightReport objects,
        /// keeping child order; a zero pointer gives null.
        /// </summary>
        private PreflightReport CreateReport(IntPtr reportPtr)
        {
            if (reportPtr == IntPtr.Zero)
                return null;

            CharacterCode code = CPDFPreflightReportGetCode(reportPtr);
            CheckNativeError(false);
            Mode status = CPDFPreflightReportGetStatus(reportPtr);
            CheckNativeError(false);
            StringBuilder description = new StringBuilder(CPDFPreflightReportGetDescriptionLength());
            CheckNativeError(false);
            CPDFPreflightReportGetDescription(reportPtr, description);
            CheckNativeError(false);
            int numChildNodes = CPDFPreflightReportGetRecordCount(reportPtr);
            CheckNativeError(false);

            PreflightReport report = new PreflightReport(code, status, description.ToString(), numChildNodes);
            for (int i = 0; i < numChildNodes; i++)
            {
                PreflightReport child = CreateReport(CPDFPreflightReportGetRecord(reportPtr, i));
                CheckNativeError(false);
                report.ChildItems.Add(child);
            }

            return report;
        }
    }
}

namespace Core
{
    /// <summary>
    /// Tree node for preflight results. Code, Status and Description can be set only inside the
    /// assembly, which is how rules and status propagation rewrite records after they are copied
    /// from native reports.
    /// </summary>
    internal sealed class PreflightReport
    {
        // Represents an action code
        public CharacterCode Code
        {
            get { return code; }
            internal set { code = value; }
        }

        // Represents a status.
        public Mode Status
        {
            get { return status; }
            internal set { status = value; }
        }

        // Represents a description.
        public string Description
        {
            get { return description; }
            internal set { description = value; }
        }

        // Represents a child records.
        public IList<PreflightReport> ReadOnlyChildren
        {
            // Each read wraps the same list afresh, so callers see later additions but cannot add
            // through it.
            get { return ChildItems.AsReadOnly(); }
        }

        internal List<PreflightReport> ChildItems
        {
            get { return childRecords; }
        }

        /// <summary>
        /// Leaves the child list unset and the description at its default value.
        /// </summary>
        internal PreflightReport()
        {
        }

        internal PreflightReport(CharacterCode code, Mode status, string description, int capacity)
        {
            this.code = code;
            this.status = status;
            this.description = description;
            // capacity only presizes the list: CreateReport passes the native record count, and
            // ColorSpaceConversionRule passes 0.
            childRecords = new List<PreflightReport>(capacity);
        }

        // Represents an action code
        private CharacterCode code;

        // Represents a status.
        private Mode status;

        // Represents a description.
        private string description = hb.ResourceStrings.K();

        // Represents a list of child records.
        private List<PreflightReport> childRecords;
    }

    /// <summary>
    /// Base for fixes applied to preflight records. The base Apply does nothing, so a rule
    /// overrides it to change the document and the record.
    /// </summary>
    internal abstract class ConversionRule
    {
        /// <summary>
        /// Shared by every rule as the description of the records it adds.
        /// </summary>
        static public string DefaultDescription = hb.ResourceStrings.bq();

        public virtual void Apply(PreflightReport node, ImGearPDFDocument document, PdfPreflightConversionOptions opts, int pageIndex)
        {
        }
    }
}

namespace App.Pdf
{
    /// <summary>
    /// Holds the native conversion options handle together with the preflight profile and the color
    /// profile that ColorSpaceConversionRule reads.
    /// </summary>
    internal sealed class PdfPreflightConversionOptions : ImGearPDFObject
    {
        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_CreateConversionOptions")]
        private static extern IntPtr CPDFPreflightCreateConversionOptions(ImGearPDFPreflightProfile jarg1, int jarg2, int jarg3);

        [DllImport("igpdfnu", EntryPoint = "CPDFPreflight_DeleteConversionOptions")]
        private static extern void CPDFPreflightDeleteConversionOptions(IntPtr jarg1);

        /// <summary>
        /// Shared by all instances once a file load succeeds. A failed load leaves it null, so the
        /// next instance tries again.
        /// </summary>
        private static ImGearColorProfile defaultProfile = null;
        private ImGearColorProfile colorProfile;

        private ImGearPDFPreflightProfile profile;


        public PdfPreflightConversionOptions(ImGearPDFPreflightProfile profile, int dpi, int flags)
        {
            try
            {
                NativeHandle = CPDFPreflightCreateConversionOptions(profile, dpi, flags);
                CheckNativeError(false);

                // The color profile manager's RGB profile is used when present, otherwise the
                // file-based default. If both are null, the color conversion rule returns without
                // changing anything.
                ColorProfile = ImGearColorProfileManager.RgbProfile == null ? LoadDefaultProfile() : ImGearColorProfileManager.RgbProfile;
                Profile = profile;
            }
            catch (Exception err)
            {
                ThrowNativeError(err);
            }
        }


        public ImGearColorProfile ColorProfile
        {
            get { return colorProfile; }
            set { colorProfile = value; }
        }


        internal ImGearPDFPreflightProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }


        /// <summary>
        /// Looks for the file named by the ev string beside the executing assembly. A missing file,
        /// or any exception while reading it, gives null without throwing.
        /// </summary>
        private ImGearColorProfile LoadDefaultProfile()
        {
            if (defaultProfile != null)
                return defaultProfile;

            string profilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), hb.ResourceStrings.ev());
            if (!File.Exists(profilePath)) 
                return null;
            try
            {
                using (FileStream stream = File.OpenRead(profilePath))
                {
                    defaultProfile = new ImGearColorProfile(stream);
                }
            }
            catch (ImGearException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (Exception)
            {
            }

            return defaultProfile;
        }

        // Releases resources used by the PDF preflight
        //  options operator.
        internal override void ReleaseNative()
        {
            CPDFPreflightDeleteConversionOptions(NativeHandle);
        }
    }
}
