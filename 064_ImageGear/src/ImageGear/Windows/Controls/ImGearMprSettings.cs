using System.ComponentModel;
using System.Windows.Media;

namespace ImageGear.Windows.Controls
{
	/// <summary>
	/// This class determines how a MPR View draws lines representing coordinates 
	/// and provides line colors settings.
	/// </summary>
    public class ImGearMprSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The sagittal brush is kept for the other views; a sagittal page never draws a sagittal
        /// line.
        /// </summary>
        private SolidColorBrush _axialLineBrush;
        private SolidColorBrush _coronalLineBrush;
        private SolidColorBrush _sagittalLineBrush;
        private SolidColorBrush _obliqueLineBrush;

        #region Consturctors

        /// <summary>
		/// Initializes a new instance of the ImGearMprSettings class. 
		/// </summary>
        public ImGearMprSettings()
        {
            // Opaque defaults of green for axial, red for coronal, cyan for sagittal and yellow
            // for oblique, matching the remarks below.
            AxialLineBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)255, (byte)0));
            CoronalLineBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)255, (byte)0, (byte)0));
            SagittalLineBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)255, (byte)255));
            ObliqueLineBrush = new SolidColorBrush(Color.FromArgb((byte)255, (byte)255, (byte)255, (byte)0));
        }

        #endregion

        /// <summary>
		/// Occurs when the value of a property is changed.
		/// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        /// <summary>
		/// Gets or sets the line color. 
		/// </summary>
        /// <value>The color of line corresponding to an axial plane.</value>
        /// <remarks>
		/// The default value is a green color.
		/// </remarks>
        public SolidColorBrush AxialLineBrush
        {
            get
            {
                return _axialLineBrush;
            }
            set
            {
                // The test is on brush identity, so changing the colour of the same brush object
                // raises no event and lines on the page keep their old colour until a new brush is
                // assigned.
                if (_axialLineBrush != value)
                {
                    _axialLineBrush = value;
                    OnPropertyChanged("AxialLineBrush");
                }
            }
        }

        /// <summary>
		/// Gets or sets the line color. 
		/// </summary>
        /// <value>The color of line corresponding to a coronal plane.</value>
        /// <remarks>
		/// The default value is a red color.
		/// </remarks>
        public SolidColorBrush CoronalLineBrush
        {
            get
            {
                return _coronalLineBrush;
            }
            set
            {
                if (_coronalLineBrush != value)
                {
                    _coronalLineBrush = value;
                    OnPropertyChanged("CoronalLineBrush");
                }
            }
        }

        /// <summary>
		/// Gets or sets the line color. 
		/// </summary>
        /// <value>The color of line corresponding to a sagittal plane.</value>
        /// <remarks>
		/// The default value is a cyan color.
		/// </remarks>
        public SolidColorBrush SagittalLineBrush
        {
            get
            {
                return _sagittalLineBrush;
            }
            set
            {
                if (_sagittalLineBrush != value)
                {
                    _sagittalLineBrush = value;
                    OnPropertyChanged("SagittalLineBrush");
                }
            }
        }

        /// <summary>
		/// Gets or sets the line color. 
		/// </summary>
        /// <value>The color of line corresponding to a oblique plane.</value>
        /// <remarks>
		/// The default value is a yellow color.
		/// </remarks>
        public SolidColorBrush ObliqueLineBrush
        {
            get
            {
                return _obliqueLineBrush;
            }
            set
            {
                if (_obliqueLineBrush != value)
                {
                    _obliqueLineBrush = value;
                    OnPropertyChanged("ObliqueLineBrush");
                }
            }
        }

        #endregion

        #region Protected Methods

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="name">The name of the property.</param>
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null and is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
