/*
 * Holds one file name, which the constructor sets and the read-write property exposes, with no
 * validation or normalization.
 */
namespace WebConfigEditor.Models
{
    public class RecentConfiguration
    {
        #region Members
        private string _fileName;
        #endregion

        #region Constructors
        public RecentConfiguration(string fileName)
        {
            this.FileName = fileName;
        }
        #endregion

        #region Properties
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        #endregion
    }
}
