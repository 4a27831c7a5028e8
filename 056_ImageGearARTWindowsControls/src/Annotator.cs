using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace ImageGear.ART.Windows.Controls
{
	/// <summary>
	/// This is the <see cref="Processor">processor</see> dependent way of annotating.
	/// </summary>
	[Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
	public class Annotator
	{
        /// <summary>
        /// Mouse button event handler
        /// A simple wrapper that sets requirement for the delegates 
        /// that are doing work for input mouse handlers.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
		public delegate void ArtMouseButtonEventHandler(object sender, ArtMouseButtonEventArgs e);
        /// <summary>
        /// Mouse event handler
        /// A simple wrapper that sets requirement for the delegates 
        /// that are doing work for input mouse handlers.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
		public delegate void ArtMouseEventHandler(object sender, ArtMouseEventArgs e);
        /// <summary>
        /// Modification event handler.
        /// A simple wrapper that sets requirement for the delegates 
        /// that are doing work before mark modification.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        public delegate void ModifyMarkEventHandler(object sender, ModifyMarkEventArgs e);
		/// <summary>
		/// A simple wrapper that sets requirement for the delegates 
        /// that are needed to proceed before mark creation.
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Arguments</param>
		public delegate void PreCreateMarkEventHandler(object sender, PreCreateMarkEventArgs e);
        /// <summary>
        /// A simple wrapper that sets requirement for the delegates 
        /// that are needed to proceed before mark deletion.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        public delegate void PreDeleteMarkEventHandler(object sender, PreDeleteMarkEventArgs e);

        private Processor processor = null;
        private Mode mode;

        private ImGearARTMarkType tool;
        private AnnotatorSettings settings = new AnnotatorSettings();

		/// <summary>
		/// Initializes a new instance of the <see cref='Annotator'/> class.
		/// </summary>
		/// <param name="pageView">a pageview</param>
		/// <param name="propertyEditor">a mark editor</param>
		internal Annotator(PageView pageView, IMarkEditor propertyEditor)
		{
			// Both constructors reject a null view because events are subscribed to it right away.
			if (pageView == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETERS, "PageView control should not be null.");
			}

			this.pageView = pageView;

			processor = new EditProcessor(this);
			// Subscribing also focuses the view so Shift key events reach it.
			SubscribeForEvents(null, pageView);

			Editor = propertyEditor;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref='Annotator'/> class.
		/// </summary>
		/// <param name="pageView">a pageview</param>
        [Obsolete("This class will be removed from the public API in a future release. The annotation user interface can now be accessed directly through the PageView control by referencing the ImageGear.Windows.Controls.Art.dll assembly.")]
		public Annotator(PageView pageView)
		{
			if (pageView == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETERS, "PageView control should not be null.");
			}

			this.pageView = pageView;
			// Only the public constructor clears the view's context menu.
			this.pageView.ContextMenu = null;


			processor = new EditProcessor(this);
			SubscribeForEvents(null, pageView);

			Editor = null;
		}

		#region events

		/// <summary>
		/// Provides event data from a MouseButton event.
		/// </summary>
		public event ArtMouseButtonEventHandler MouseLeftButtonDown;
        /// <summary>
        /// Provides event data from a MouseButton event.
        /// </summary>
		public event ArtMouseButtonEventHandler MouseLeftButtonUp;
        /// <summary>
        /// Provides event data from a MouseButton event.
        /// </summary>
		public event ArtMouseButtonEventHandler MouseRightButtonDown;
        /// <summary>
        /// Provides event data from a MouseButton event.
        /// </summary>
		public event ArtMouseButtonEventHandler MouseRightButtonUp;

		/// <summary>
		/// Provides event data from a Mouse event.
		/// </summary>
		public event ArtMouseEventHandler MouseMove;

		/// <summary>
		/// Contains information about the events that occur in the class derived from System.EventArgs.
		/// </summary>
		public event PreCreateMarkEventHandler PreCreateMark;
        /// <summary>
        /// Contains information about the events that occur in the class derived from System.EventArgs.
        /// </summary>
		public event PreDeleteMarkEventHandler PreDeleteMark;

        /// <summary>
        /// Contains information about the events that occur in the class derived from System.EventArgs.
        /// </summary>
        public event ModifyMarkEventHandler ModifyMark;

		#endregion events

		/// <summary>
		/// Gets or sets the annotator settings.
		/// </summary>
		public AnnotatorSettings Settings
		{
			get => settings;
			// Existing selectors keep the colors they read at construction; a new settings object
			// affects only actions created afterwards.
			set => settings = value;
		}

        internal IMarkEditor Editor { get; set; }

        /// <summary>
        /// Gets or sets the working mode of this Annotator.
        /// Could be <see cref="Mode"/>.Edit, <see cref="Mode"/>.Run, <see cref="Mode"/>.View. 
        /// </summary>
        public Mode Mode
        {
            get => this.mode;

            set
            {
                this.mode = value;
                // The old processor is stopped before it is replaced so no half-finished
                // interaction stays active.
                this.processor.Stop();
                switch (this.mode)
                {
                    case Mode.Edit:
                        this.processor = new EditProcessor(this);
                        break;
                    case Mode.Run:
                        this.processor = new RunProcessor(this);
                        // Run and View modes drop the selection and redraw annotations so no edit
                        // handles remain visible.
                        this.SelectMark(null, false);
                        this.pageView?.UpdateAnnotations(true);
                        break;
                    case Mode.View:
                        this.processor = new ViewProcessor(this);
                        this.SelectMark(null, false);
                        this.pageView?.UpdateAnnotations(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current mark type.
        /// </summary>
        public virtual ImGearARTMarkType Tool
        {
            get => this.tool;

            set => this.tool = value;
        }

		private PageView pageView;

		/// <summary>
		/// Gets or sets the pageview associated with this Annotator.
		/// </summary>
		public PageView PageView
		{
			get => this.pageView;
			set
			{
				// The old view is kept so its handlers can be detached before the new view's are
				// attached; assigning null only detaches.
				PageView oldView = this.pageView;
				this.pageView = value;

				SubscribeForEvents(oldView, this.pageView);
			}
		}

        /// <summary>
        /// True while a Shift key is held on the view; right-button events reset it.
        /// </summary>
        private bool isAggregateSelect = false;

        /// <summary>
        /// Gets value indicating aggregate mark selection mode.
        /// </summary>
        internal bool IsAggregateSelect { get => this.isAggregateSelect; }

        #region internal methods

        internal void HandlePreCreateMarkEvent(PreCreateMarkEventArgs args)
		{
			if (PreCreateMark != null)
				PreCreateMark(this, args);
		}

		internal void HandlePreDeleteMarkEvent(PreDeleteMarkEventArgs args)
		{
			if (PreDeleteMark != null)
				PreDeleteMark(this, args);
		}

		internal void FireModifyEvent(EventArgs args)
		{
			// Plain EventArgs are ignored; only ModifyMarkEventArgs reach ModifyMark handlers.
			if (args is ModifyMarkEventArgs && ModifyMark != null)
				ModifyMark(this, (ModifyMarkEventArgs)args);
		}

		/// <summary>
		/// A null mark clears all selection; otherwise the mark is added to the existing selection
		/// without clearing the others.
		/// </summary>
		internal void SelectMark(ImGearARTMark markToSelect, bool checkForMultipleSelection)
		{
			// With no view, display or page, nothing happens, including no change to the editor.
			if (PageView != null && PageView.Display != null && PageView.Display.ARTPage != null)
			{
				ImGearARTPage page = PageView.Display.ARTPage as ImGearARTPage;

				if (markToSelect == null)
					page.SelectMarks(false);
				else
					page.MarkSelect(markToSelect, true);

				if (markToSelect != null && checkForMultipleSelection)
				{
					int markCount = 0;
					foreach (ImGearARTMark m in page)
					{
						// if the mark is selected increase markCount
						if (page.MarkIsSelected(m))
							++markCount;
					}

					if (Editor != null)
					{
						// in case of multiple selection - nothing is selected!
						if (markCount > 1 || markCount == 0)
							Editor.Mark = null;
						else
							Editor.Mark = markToSelect;
					}
				}
				else
					if (Editor != null)
						Editor.Mark = markToSelect;


				// The editor is pointed at the current view on every selection so a PageView
				// change is picked up.
				if (Editor != null) Editor.PageView = PageView;
			}
		}
		#endregion internal methods

		#region private methods

		/// <summary>
		/// Handles the KeyDown event of the page view.
		/// </summary>
        private void Annotator_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
				this.isAggregateSelect = true;
		}

		/// <summary>
		/// Handles the KeyUp event of the page view.
		/// </summary>
        private void Annotator_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
				this.isAggregateSelect = false;
		}

		/// <summary>
		/// Handles the MouseLeftButtonDown event of the page view.
		/// </summary>
        private void Annotator_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            System.Windows.Point p = e.GetPosition(PageView);
            // The processor runs before subscribers hear the event, so handlers see the state
            // after the click was processed.
            this.MouseDown(p.X, p.Y, false);
            this.FireMouseButtonEvent(sender, e, this.MouseLeftButtonDown);
		}

		/// <summary>
		/// Handles the MouseLeftButtonUp event of the page view.
		/// </summary>
        private void Annotator_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            System.Windows.Point p = e.GetPosition(PageView);
            this.MouseUp(p.X, p.Y, false);
            this.FireMouseButtonEvent(sender, e, this.MouseLeftButtonUp);
		}

		/// <summary>
		/// Handles the MouseRightButtonDown event of the page view.
		/// </summary>
        private void Annotator_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            System.Windows.Point p = e.GetPosition(PageView);
            // Shift is ignored for right clicks so they never extend the selection.
            this.isAggregateSelect = false;
            this.MouseDown(p.X, p.Y, true);
            this.FireMouseButtonEvent(sender, e, this.MouseRightButtonDown);
		}

		/// <summary>
		/// Handles the MouseRightButtonUp event of the page view.
		/// </summary>
        private void Annotator_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            System.Windows.Point p = e.GetPosition(PageView);
            this.isAggregateSelect = false;
            this.MouseUp(p.X, p.Y, true);
            this.FireMouseButtonEvent(sender, e, this.MouseRightButtonUp);
		}

		/// <summary>
		/// Handles the MouseMove event of the page view.
		/// </summary>
        private void Annotator_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
            System.Windows.Point p = e.GetPosition(PageView);
            this.OnMouseMove(p.X, p.Y);
            this.FireMouseMoveEvent(sender, e);
		}

		/// <summary>
		/// Handlers are removed by delegate equality, so detaching works with newly created
		/// delegate instances.
		/// </summary>
		private void SubscribeForEvents(PageView oldView, PageView newView)
		{
			if(oldView != null)
			{
				oldView.KeyDown -= new System.Windows.Input.KeyEventHandler(this.Annotator_KeyDown);

				oldView.KeyUp -= new System.Windows.Input.KeyEventHandler(this.Annotator_KeyUp);

				oldView.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseLeftButtonDown);

				oldView.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseLeftButtonUp);

				oldView.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseRightButtonUp);

				oldView.MouseRightButtonDown -= new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseRightButtonDown);

				oldView.MouseMove -= new System.Windows.Input.MouseEventHandler(this.Annotator_MouseMove);
			}
			if (newView != null) 
			{
				newView.KeyDown += new System.Windows.Input.KeyEventHandler(this.Annotator_KeyDown);

				newView.KeyUp += new System.Windows.Input.KeyEventHandler(this.Annotator_KeyUp);

				newView.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseLeftButtonDown);

				newView.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseLeftButtonUp);

				newView.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseRightButtonUp);

				newView.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Annotator_MouseRightButtonDown);

				newView.MouseMove += new System.Windows.Input.MouseEventHandler(this.Annotator_MouseMove);

				newView.Focus();
			}
		}


		/// <summary>
		/// Hit testing runs only when someone subscribes; a negative result means no mark, and the
		/// args carry null.
		/// </summary>
		private void FireMouseButtonEvent(object sender, MouseButtonEventArgs e, ArtMouseButtonEventHandler handler)
		{
			if (handler != null)
			{
                System.Windows.Point p = e.GetPosition(PageView);
                int hitTestResult = processor.HitTest(p.X, p.Y);
				ImGearARTMark mark = null;
                if(hitTestResult >= 0)
                {
                    mark = processor.Page.MarkGet(hitTestResult);
                }

				handler(sender, new ArtMouseButtonEventArgs(mark, e));
			}
		}

		private void FireMouseMoveEvent(object sender, MouseEventArgs e)
		{
			if (MouseMove != null)
			{
                System.Windows.Point p = e.GetPosition(PageView);
                int hitTestResult = processor.HitTest(p.X, p.Y);
                ImGearARTMark mark = null;
                if (hitTestResult >= 0)
                {
                    mark = processor.Page.MarkGet(hitTestResult);
                }
				MouseMove(sender, new ArtMouseEventArgs(mark, e));
			}
		}

        /// <summary>
        /// This method will be called by the PageView if the user
        /// clicks the mouse on the PageView.
        /// It passes the given coordinates to the processor
        /// to let it do its work.
        /// </summary>
        /// <param name="pointX">X client coord</param>
        /// <param name="pointY">Y client coord</param>
        /// <param name="isRightButton">is the right mouse button pressed</param>
        private void MouseDown(double pointX, double pointY, bool isRightButton)
		{
            // activate and focus PageView if it has not happened earlier
            PageView.Focus();

			// Clicks are dropped silently until a page and display are present.
			if (processor == null) return;
			if (processor.PageView == null || processor.Page == null) return;
			if (processor.PageView.Display == null) return;

			// let the processor do the work
            processor.MouseDown(pointX, pointY, isRightButton);
		}

        /// <summary>
        /// This method will be called by the PageView if the user releases
        /// the mouse on the PageView.
        /// It passes the given coordinates to the processor
        /// to let it do its work.
        /// </summary>
        /// <param name="pointX">X client coord</param>
        /// <param name="pointY">Y client coord</param>
        /// <param name="isRightButton">is the right mouse button released</param>
        private void MouseUp(double pointX, double pointY, bool isRightButton)
		{
			if (processor == null) return;
			if (processor.PageView == null || processor.Page == null) return;
			if (processor.PageView.Display == null) return;

			// let the processor do the work
            processor.MouseUp(pointX, pointY, isRightButton);
		}

        /// <summary>
        /// This method will be called by the PageView if the user moves
        /// the mouse over the PageView.
        /// It passes the given coordinates to the processor
        /// to let it do its work.
        /// </summary>
        /// <param name="pointX">X client coord</param>
        /// <param name="pointY">Y client coord</param>
        private void OnMouseMove(double pointX, double pointY)
		{
			if (processor == null) return;
			if (processor.PageView == null || processor.Page == null) return;
			if (processor.PageView.Display == null) return;

			// let the processor do the work
            processor.MouseMove(pointX, pointY);
		}
		#endregion private methods
	}
}
