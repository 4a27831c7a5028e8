using ImageGear.Core;
using ImageGear.ART.Forms;
using ImageGear.Windows.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.ART;

namespace ImageGear.ART.Forms.Interaction
{
	/// <summary>
	/// Abstract Base class for interaction area
	/// </summary>
	///
	internal abstract class InteractionAreaBase
	{
		#region --- Constructor Area ---
		/// <summary>
		/// Setting AnnotationView first subscribes to Scroll and creates the view Graphics, so Av
		/// must not be null.
		/// </summary>
		public InteractionAreaBase(ImGearPageView Av,
			ImGearARTPage Ap)
		{

			this.AnnotationView = Av;
			this.m_annotationPage = Ap;

			// The handler receives this instance, so derived handlers must not rely on fields set
			// later in the constructor.
			m_Forms = new MouseEventsHandler(this);
  
			// Interaction starts on the device area until the property is set otherwise.
			m_InteractArea = ImGearARTInteractionArea.Device;

			m_device = new DeviceBinding(m_Forms,
				1);

		}
		#endregion

		#region  ---Properties Area ---
		/// <summary>
		/// Gets and Sets the view
		/// </summary>
		/// <returns>The Associated View</returns>
		public ImGearPageView AnnotationView
		{
			get
			{
				return this.m_annotationView;
			}
			set
			{
				// Each assignment adds another Scroll handler and creates new Graphics without
				// removing or disposing the old ones, so setting the same view twice calls
				// Scroll_Reaction twice per scroll.
				this.m_annotationView = value;
				// react to every scroll of the view
				m_annotationView.Scroll +=
					new ScrollEventHandler(this.Scroll_Reaction);
				m_graphics = ((Control)value).CreateGraphics();
			}
		}

		/// <summary>
		/// Gets and Set the ImGearARTPage (document)
		///</summary>
		public virtual ImGearARTPage AnnotationPage
		{
			get
			{
				return this.m_annotationPage;
			}
			set
			{
				// Disengage runs while m_annotationPage still holds the old page, so overrides
				// unhook the old page before the new one is stored.
				AnnotationManager_Disengage();
				m_annotationPage = value;
			}
		}

		/// <summary>
		/// Gets the View's Graphics
		/// </summary>        
		public Graphics ViewGraphics
		{
			get
			{
				return this.m_graphics;
			}
		}

		/// <summary>
		/// Gets and Sets the InteractionArea property.
		/// </summary>
		public virtual ImGearARTInteractionArea InteractionArea
		{
			get
			{
				return m_InteractArea;
			}
			set
			{
				m_InteractArea = value;
			}

		}
		#endregion

		#region--- internal methods ---

		/// <summary>
		/// Close open popups and popon editors
		/// </summary>
		/// <remarks>
		/// This function is executed everytime a click occurs. This mean only actual mark associated to one of those entities could
		/// be active.				 
		/// </remarks>
		/// <returns>is something there what closed ?</returns>		
		protected bool CloseOpenedControls()
		{
			// All popup notes are closed in one pass, so at most the mark that was just clicked
			// can reopen a popup.
			bool ret_val = false;
			// control if over the existing marks there is a one similar.
			if (AnnotationPage != null)
				foreach (ImGearARTMark mark in AnnotationPage)
				{
					// if the marker is on popup yellow note type
					ImGearARTPopupText ArtPopup = mark as ImGearARTPopupText;
					if (ArtPopup != null)
					{
						// The return reports whether any popup was open before the pass; closing
						// an already closed popup is not counted.
						if (ArtPopup.IsOpen)
							ret_val = true;
						ArtPopup.IsOpen = false;
					}
				} // foreach

			return ret_val;
		}

		/// <summary>
		/// HitTesting
		/// </summary>
		/// <param name="clientX">X-Axis</param>
		/// <param name="clientY">Y-Axis</param>
		/// <returns>The found mark index or -1 when no mark were found</returns>
		public int MarkHitTest(int clientX, int clientY)
		{
			// Besides the click point, eight neighbours up to 2 pixels away horizontally and
			// vertically are tried, so thin marks can still be hit.
			ImGearPoint[] screenPoints = new ImGearPoint[9];
			screenPoints[0].X = clientX;
			screenPoints[0].Y = clientY;
			screenPoints[1].X = clientX - 1;
			screenPoints[1].Y = clientY;
			screenPoints[2].X = clientX + 1;
			screenPoints[2].Y = clientY;
			screenPoints[3].X = clientX - 2;
			screenPoints[3].Y = clientY;
			screenPoints[4].X = clientX + 2;
			screenPoints[4].Y = clientY;
			screenPoints[5].X = clientX;
			screenPoints[5].Y = clientY - 1;
			screenPoints[6].X = clientX;
			screenPoints[6].Y = clientY + 1;
			screenPoints[7].X = clientX;
			screenPoints[7].Y = clientY - 2;
			screenPoints[8].X = clientX;
			screenPoints[8].Y = clientY + 2;

			int markToEdit = -1;
			// The exact point is tried first, then the nearer offsets before the farther ones; the
			// first hit wins.
			for (int i = 0;
				i < screenPoints.Length; i++)
			{
				// m_annotationPage must be set; with a null page this throws, unlike
				// CloseOpenedControls, which checks for null.
				markToEdit = m_annotationPage.HitTest(screenPoints[i],
					m_annotationView,
					m_annotationView.Display,
					m_graphics,
					0,
					0);
				if (markToEdit >= 0)
					break;
			}
			return markToEdit;
		}
		#endregion

		#region private implementations

		/// <summary>
		/// Reacts to a scroll of the view.
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">eventual parameters</param>
		internal abstract void Scroll_Reaction(object sender,
			System.EventArgs e);
		#endregion

		#region --- protected members ---

		/// <summary>
		/// ImGearPageView derived object , used for displaying and interecting with artmarks
		/// </summary>
		protected ImGearPageView m_annotationView;

		/// <summary>
		/// Graphics to paint the EditingSquares
		/// </summary>
		protected Graphics m_graphics;

		/// <summary>
		/// The page holding the marks
		/// </summary>
		protected ImGearARTPage m_annotationPage;

		/// <summary>
		/// Annotator device interface binding object
		/// </summary>      
		protected DeviceBinding m_device;

		/// <summary>
		/// To handle the development of the user mark for the colleciton
		/// </summary>
		protected ImGearARTMark m_actualDevelopedMark;

		/// <summary>
		///	Event handling object
		/// </summary>
		public ImGearARTForms.DelegateHotSpotAction m_devHanlder;

		/// <summary>
		/// Action Delegate for ButtonHandling in Artmarks
		/// </summary>
		public ImGearARTForms.DelegateButtonAction m_buttonHandler;

		/// <summary>
		/// Mouse events handler
		/// </summary>
		protected MouseEventsHandler m_Forms;

		/// <summary>
		/// ImGearARTInteractionArea object set
		/// </summary>
		protected ImGearARTInteractionArea m_InteractArea;

		/// <summary>
		/// Flag to give informaiton if the mark is accepting buttons actions
		///
		/// </summary>
		public bool isbuttonable;

		/// <summary>
		/// For marks accepting buttons. 
		/// 
		/// The toolbar on top of the mark
		/// </summary>
		public ImGearARTToolBar m_artButtonbar;

		#endregion

		#region ---abstract methods ---

		/// <summary>
		/// Key handling routine
		/// </summary>
		/// <param name="KeyCode">Keycode (WINDOWSFORMS_KEY)</param>
		/// <param name="KeyData">KeyState (WINDOWSFORMS_KEY)</param>
		public abstract void Forms_KeyDown(int KeyCode,
			int KeyData);

		/// <summary>
		/// Event from viewer when mouse is down
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="evt">event arguments</param>
		public abstract void Forms_MouseDown(object sender,
			MouseEventArgs evt);

		/// <summary>
		/// Event from viewer when mouse is up
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="evt">event arguments</param>
		public abstract void Forms_MouseUp(object sender,
			MouseEventArgs evt);

		/// <summary>
		/// Event from viewer when mouse is moved
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="evt">event arguments</param>
		public abstract void Forms_MouseMove(object sender,
			MouseEventArgs evt);

		/// <summary>
		/// Event from viewer when shutdown is in part on going
		/// </summary>
		/// <remarks>
		/// Clean the plugged in wires from this object
		/// </remarks>
		public abstract void AnnotationManager_Disengage();
		#endregion

	}
}
