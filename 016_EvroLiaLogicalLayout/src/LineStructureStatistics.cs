/*
 * Holds eleven IntSizeHistogram instances, one for each line or character measure named by its
 * field, and writes them as one labelled text dump. The constructor creates every histogram, so
 * they start empty and non-null. Each property just returns or replaces its field, so callers
 * either fill a histogram in place or swap it for another instance. Print reads the fields in a
 * fixed order and relies on each histogram's ToString for the content.
 */
using System.IO;

namespace EvroLia.LogicalLayout
{
    public class LineStructureStatistics
    {
        /// <summary>
        /// Fields are protected, so subclasses can use them directly without going through the
        /// properties.
        /// </summary>
        protected IntSizeHistogram _charWidthAverageHistogram;
        protected IntSizeHistogram _charWidthVarianceHistogram;

        protected IntSizeHistogram _charDistanceAverageHistogram;
        protected IntSizeHistogram _charDistanceVarianceHistogram;

        protected IntSizeHistogram _charHeightAverageHistogram;
        protected IntSizeHistogram _charHeightVarianceHistogram;

        /// <summary>
        /// Two separate counts are kept: one over all characters and one named for non-separator
        /// characters.
        /// </summary>
        protected IntSizeHistogram _totalCharCountHistogram;
        protected IntSizeHistogram _nonSeparatorCharCountHistogram;

        /// <summary>
        /// Line-level measures, as opposed to the per-character histograms above.
        /// </summary>
        protected IntSizeHistogram _lineHeightHistogram;
        protected IntSizeHistogram _lineDistanceHistogram;

        protected IntSizeHistogram _leftBorderDistanceHistogram;
        /// <summary>
        /// Creates all eleven histograms, so Print can run on a fresh instance without null checks.
        /// </summary>
        public LineStructureStatistics()
        {
            _charWidthAverageHistogram = new IntSizeHistogram();
            _charWidthVarianceHistogram = new IntSizeHistogram();
            _charDistanceAverageHistogram = new IntSizeHistogram();
            _charDistanceVarianceHistogram = new IntSizeHistogram();
            _charHeightAverageHistogram = new IntSizeHistogram();
            _charHeightVarianceHistogram = new IntSizeHistogram();
            _totalCharCountHistogram = new IntSizeHistogram();
            _nonSeparatorCharCountHistogram = new IntSizeHistogram();
            _lineHeightHistogram = new IntSizeHistogram();
            _lineDistanceHistogram = new IntSizeHistogram();
            _leftBorderDistanceHistogram = new IntSizeHistogram();

        }

        /// <summary>
        /// The setter replaces the instance without copying, so later changes through the caller's
        /// reference show up here, and assigning null makes Print fail on this field.
        /// </summary>
        public IntSizeHistogram CharWidthAverageHistogram
        {
            get
            {
                return _charWidthAverageHistogram;
            }
            set
            {
                _charWidthAverageHistogram = value;
            }
        }
        /// <summary>
        /// Same plain get and set as the other properties; nothing is validated or copied.
        /// </summary>
        public IntSizeHistogram CharWidthVarianceHistogram
        {
            get
            {
                return _charWidthVarianceHistogram;
            }
            set
            {
                _charWidthVarianceHistogram = value;
            }
        }
        public IntSizeHistogram CharDistanceAverageHistogram
        {
            get
            {
                return _charDistanceAverageHistogram;
            }
            set
            {
                _charDistanceAverageHistogram = value;
            }
        }
        public IntSizeHistogram CharDistanceVarianceHistogram
        {
            get
            {
                return _charDistanceVarianceHistogram;
            }
            set
            {
                _charDistanceVarianceHistogram = value;
            }
        }
        public IntSizeHistogram CharHeightAverageHistogram
        {
            get
            {
                return _charHeightAverageHistogram;
            }
            set
            {
                _charHeightAverageHistogram = value;
            }
        }
        public IntSizeHistogram CharHeightVarianceHistogram
        {
            get
            {
                return _charHeightVarianceHistogram;
            }
            set
            {
                _charHeightVarianceHistogram = value;
            }
        }
        public IntSizeHistogram TotalCharCountHistogram
        {
            get
            {
                return _totalCharCountHistogram;
            }
            set
            {
                _totalCharCountHistogram = value;
            }
        }
        /// <summary>
        /// Paired with TotalCharCountHistogram; the class keeps no link between the two counts.
        /// </summary>
        public IntSizeHistogram NonSeparatorCharCountHistogram
        {
            get
            {
                return _nonSeparatorCharCountHistogram;
            }
            set
            {
                _nonSeparatorCharCountHistogram = value;
            }
        }
        public IntSizeHistogram LineHeightHistogram
        {
            get
            {
                return _lineHeightHistogram;
            }
            set
            {
                _lineHeightHistogram = value;
            }
        }
        public IntSizeHistogram LineDistanceHistogram
        {
            get
            {
                return _lineDistanceHistogram;
            }
            set
            {
                _lineDistanceHistogram = value;
            }
        }
        /// <summary>
        /// Last histogram printed by Print.
        /// </summary>
        public IntSizeHistogram LeftBorderDistanceHistogram
        {
            get
            {
                return _leftBorderDistanceHistogram;
            }
            set
            {
                _leftBorderDistanceHistogram = value;
            }
        }

        /// <summary>
        /// Builds the whole text first and writes it with a single WriteLine, so nothing is written
        /// if any histogram is null.
        /// </summary>
        public void Print(StreamWriter outputFile)
        {
            // Every section starts with a newline, a label and a colon, followed by the histogram
            // text.
            string outputString = "";
            outputString += "\nCharWidthAverage:\n";
            outputString += _charWidthAverageHistogram.ToString();

            outputString += "\nCharWidthVariance:\n";
            outputString += _charWidthVarianceHistogram.ToString();

            // The character distance average histogram is printed under the label
            // NonSpaceCharDistanceAverage.
            outputString += "\nNonSpaceCharDistanceAverage:\n";
            outputString += _charDistanceAverageHistogram.ToString();

            // The character distance variance histogram is printed under the label
            // NonSpaceCharVarianceAverage.
            outputString += "\nNonSpaceCharVarianceAverage:\n";
            outputString += _charDistanceVarianceHistogram.ToString();

            outputString += "\nCharHeightAverage:\n";
            outputString += _charHeightAverageHistogram.ToString();

            outputString += "\nCharHeightVariance:\n";
            outputString += _charHeightVarianceHistogram.ToString();

            outputString += "\nTotalCharCountHistogram:\n";
            outputString += _totalCharCountHistogram.ToString();

            outputString += "\nNonSeparatorCharCountHistogram:\n";
            outputString += _nonSeparatorCharCountHistogram.ToString();

            outputString += "\nLineHeightHistogram:\n";
            outputString += _lineHeightHistogram.ToString();

            outputString += "\nLineDistanceHistogram:\n";
            outputString += _lineDistanceHistogram.ToString();

            outputString += "\nLeftBorderDistanceHistogram:\n";
            outputString += _leftBorderDistanceHistogram.ToString();

            // The stream is neither flushed nor closed here; the caller owns the writer.
            outputFile.WriteLine(outputString);
        }
    }
}
