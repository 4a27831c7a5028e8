/*
 * Holds one classifier confidence integer, -1 when none is given, and reports it as both the
 * classifier and the total confidence. ToString and FromString write and read it as plain decimal
 * text, and the attribute passes the name FromString.
 */
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects
{
    [XmlStringizableAttribute("FromString")]
    public class CodeConfidence : IConfidence
    {
        #region variables

        protected int _classifierConfidence = -1;

        #endregion

        #region constructors

        public CodeConfidence()
        {
            _classifierConfidence = -1;
        }

        public CodeConfidence(int classiConf)
        {
            _classifierConfidence = classiConf;
        }

        #endregion

        #region properties

        public int ClassifierConfidence
        {
            get { return _classifierConfidence; }
        }

        #endregion

        #region public methods

        public override string ToString()
        {
            return string.Format("{0}", _classifierConfidence);
        }

        /// <summary>
        /// Skips leading whitespace before reading the integer; the parsed value replaces the
        /// current one.
        /// </summary>
        public void FromString(string xmlString)
        {
            StringParser parser = new StringParser();
            parser.Open(xmlString);
            parser.SkipWhiteSpace();
            _classifierConfidence = parser.ReadInt();
        }

        public int GetTotalConfidence()
        {
            return _classifierConfidence;
        }

        /// <summary>
        /// Returns a new object holding the smaller of this value and the other's value minus one.
        /// Example: 80 against 90 gives 80, 95 against 90 gives 89, and 89 against 90 also gives
        /// 89.
        /// </summary>
        public CodeConfidence GetLowerConfidence(CodeConfidence otherConfidence)
        {
            int ownClassifierConf = this.ClassifierConfidence;
            return new CodeConfidence((ownClassifierConf < otherConfidence.ClassifierConfidence - 1) ? ownClassifierConf : otherConfidence.ClassifierConfidence - 1);
        }

        #endregion
    }
}
