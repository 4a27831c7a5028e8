using System;
using System.Windows;
using System.Windows.Media;

namespace ImageGear.ART.Windows.Controls
{
	/// <summary>
	/// DEPRECATED
	/// This class holds the annotator settings.
	/// DEPRECATED
	/// </summary>
	[Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
	public sealed class AnnotatorSettings
	{
		#region Fields
        private long doubleClickThreshold;
        private byte selectorOpacity;
        private Color selectorColor;
        private byte creatorOpacity;
        private Color creatorColor;
        private bool isResetToolEnabled;
		private	bool isTextClipboardEnabled;
		private bool isContextMenuEnabled;
		private InteractionArea interactionArea;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public AnnotatorSettings()
        {
            // Threshold for treating two clicks as a double click.
            this.doubleClickThreshold = 250;
            // 127 is roughly half of the 0 to 255 alpha range.
            this.selectorOpacity = 127;
            this.selectorColor = Colors.Gray;
            this.creatorOpacity = 127;
            this.creatorColor = Colors.Gray;
            this.isResetToolEnabled = true;
			this.isTextClipboardEnabled = true;
			this.isContextMenuEnabled = true;
			// By default interaction is limited to the device area.
			this.interactionArea = InteractionArea.Device;

			// Called from the constructor because the auto properties it sets have no
			// initializers.
			this.InitFreehandSettings();
		} // AnnotatorSettings constructor
		#endregion Constructors

		#region Properties
        public bool IsPolyMarkAutoRollbackEnabled { get; set; }

        public bool IsPolylineAutoCloseEnabled { get; set; }


        /// <summary>
        /// Radius of the proximity within which a new poly point
        /// is treated as a duplicate of an existing one.
        /// </summary>
        public int PolyMarkPointRadiusThreshold { get; set; }

        public double PolyMarkAutoRollbackThreshold { get; set; }

        /// <summary>
		/// Default threshold used to check DoubleClick.
		/// </summary>
		public long DoubleClickThreshold
		{
			get => this.doubleClickThreshold;
			set => this.doubleClickThreshold = value;
		} // DoubleClickThreshold

		/// <summary>
		/// Selector's color property.
		/// </summary>
		public Color SelectorColor
		{
			get => this.selectorColor;
			set => this.selectorColor = value;
		} // SelectorColor
        
		/// <summary>
		/// Selector's opacity property.
		/// </summary>
		public byte SelectorOpacity
		{
			get => this.selectorOpacity;
			set => this.selectorOpacity = value;
		} // SelectorOpacity

		/// <summary>
		/// Creator's color property.
		/// </summary>
		public Color CreatorColor
		{
			get => this.creatorColor;
			set => this.creatorColor = value;
		} // CreatorColor
        
		/// <summary>
		/// Creator's opacity property.
		/// </summary>
		public byte CreatorOpacity
		{
			get => this.creatorOpacity;
			set => this.creatorOpacity = value;
		} // CreatorOpacity

		/// <summary>
		/// Is reset tool option.
		/// </summary>
		/// <remarks>
		/// <para>
		///  Specify whether the annotator is to redefine the current
		///  tool at the end of a create operation.
		/// </para>
		/// </remarks>
		public bool IsResetToolEnabled
		{
			get => this.isResetToolEnabled;
			set => this.isResetToolEnabled = value;
		} // IsResetToolEnabled

		/// <summary>
		/// Enables\disables Copy\Paste functionality for the embedded text editor.
		/// </summary>
		public bool IsTextClipboardEnabled 
		{
			get => this.isTextClipboardEnabled; 
			set => this.isTextClipboardEnabled = value; 
		} // IsTextClipboardEnabled

		/// <summary>
		/// Enables or disables Context Menu functionality for the PageView.
		/// </summary>
		public bool IsContextMenuEnabled 
		{
			get => this.isContextMenuEnabled; 
			set => this.isContextMenuEnabled = value; 
		} // IsContextMenuEnabled

		/// <summary>
		/// Gets/sets the type of the area ART should work on and exclude from the interaction.
		/// </summary>
		public InteractionArea InteractionArea
		{
			get => this.interactionArea; 
			set => this.interactionArea = value; 
		} // InteractionArea
		#endregion Properties

		#region Private methods

		// This method initiates freehand settings with default values.
		private void InitFreehandSettings()
		{
			// This equals 40 times pi.
			this.PolyMarkAutoRollbackThreshold = 125.66370614359172;
            // Distance within which a new poly point counts as a duplicate.
            this.PolyMarkPointRadiusThreshold = 50;
            // Do not force polyline to close after a double click.
            this.IsPolylineAutoCloseEnabled = false;
            // Do not delete the last points on adding a new point with double click.
            this.IsPolyMarkAutoRollbackEnabled = false;
		}

		#endregion Private methods
	}
}
