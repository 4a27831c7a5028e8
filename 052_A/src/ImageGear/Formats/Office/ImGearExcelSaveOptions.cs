/*
 * Save options for Excel output: on top of the base ImGearSaveOptions, they add a settable
 * ImGearExcelFormats value that keeps its default until assigned.
 */
using ImageGear.Core;
namespace ImageGear.Formats.Office
{
    public class ImGearExcelSaveOptions : ImGearSaveOptions
    {
        public ImGearExcelSaveOptions()
            :base()
        {
        }

        public ImGearExcelFormats ExcelFileFormat
        {
            get { return m_ExcelFileFormat; }
            set { m_ExcelFileFormat = value; }
        }

        #region Implementation

        private ImGearExcelFormats m_ExcelFileFormat;

        #endregion
    }
}
