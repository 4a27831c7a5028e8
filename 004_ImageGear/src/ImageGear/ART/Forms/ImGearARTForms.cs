/*
 * Routes mouse input from a page view through a replaceable interaction manager, which also holds
 * the page view, the annotation page and several callbacks. Changing Mode to EDIT, RUN or VIEW
 * throws the current manager away and builds an EditMode, SelectMode or NullMode over the same
 * view and page. The toolbar, the hot-spot and button callbacks and the interaction area are
 * carried over to the new manager. Each mouse handler first passes the input to the manager, then
 * asks it for a mark index at the pointer and raises the matching public event with that mark.
 * Poly mark settings and templates are kept on this object, while a static registry maps mark type
 * names to controllers, filled by every constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using A;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Connects an annotation page to a page view and handles user interaction with its marks
    /// </summary>
    public sealed  class ImGearARTForms
    {

        /// <summary>
        /// Each change of Mode to EDIT, RUN or VIEW replaces this object, so don't cache references
        /// to it. Most properties below read or write through it, and their getters return defaults
        /// while it is null.
        /// </summary>
        private InteractionManager Manager = null;

        /// <summary>
        /// The constructors never assign this field, so it holds the enum's default value until
        /// Mode is set.
        /// </summary>
        private ImGearARTModes m_Mode;

        private ImGearARTToolBar m_ToolBar;
        
        public ImGearARTPropertyDialog PropertyDialog;

        /// <summary>
        /// These four settings are plain fields on this object rather than on the manager, so they
        /// survive mode changes without being copied.
        /// </summary>
        private bool m_IsPolyMarkAutoRollbackEnabled;

        private bool m_IsPolylineAutoCloseEnabled;

        private int m_PolyMarkPointRadiusThreshold;

        private double m_PolyMarkAutoRollbackThreshold;

        private ImGearARTMarkTemplates m_Templates;

        /// <summary>
        /// Exposed only internally through PolyMarkCurrentTemplateClosed; no constructor sets it,
        /// so it starts false.
        /// </summary>
        private bool polyMarkCurrentTemplateClosed;

        /// <summary>
        /// constructors
        /// </summary>
        /// <param name="pageView">PageView</param>
        public ImGearARTForms(ImGearPageView pageView)
        { 
            // Without a toolbar, the manager's K is never set here. The manager gets a new
            // ImGearARTPage instead of a caller's page.
            Manager = new EditMode(pageView, new ImGearARTPage(), this);
            Manager.V = InteractionArea;
            SetDefaultValuesForPolymarkAndPolyline();
            // Every constructor runs this. Registration skips type names that already have a
            // controller, so building several instances does not replace controllers registered
            // earlier.
            RegisterDefaultCustomMarkTypes();
            Templates = new ImGearARTMarkTemplates();
        }

        /// <summary>
        /// Constructor setting toolbar pattern
        /// </summary>
        /// <param name="pageView">PageView</param>
        /// <param name="mode">ToolBar mode</param>
        public ImGearARTForms(ImGearPageView pageView, ImGearARTToolBarModes mode)
        {
            // This runs before Manager exists, so the ToolBar setter hooks NotifySelect but skips
            // its owner and manager steps, because PageView is still null.
            ToolBar = new ImGearARTToolBar(mode);
            // That is why the owner is set here, straight from the page view's parent, when that
            // parent is a Form.
            if ((pageView.Parent as Form) != null) 
            {
                ToolBar.Owner = (Form)pageView.Parent;
            }
            Manager = new EditMode(pageView, new ImGearARTPage(), this);
            // Now that the manager exists, it is given the toolbar that the setter could not pass
            // on.
            Manager.K = ToolBar;
            Manager.V = InteractionArea;
            SetDefaultValuesForPolymarkAndPolyline();
            RegisterDefaultCustomMarkTypes();
            Templates = new ImGearARTMarkTemplates();
        }

        /// <summary>
        /// Constructor setting page and toolbar pattern
        /// </summary>
        /// <param name="pageView">PageView</param>
        /// <param name="page">annotation page</param>
        /// <param name="mode">ToolBar mode</param>
        public ImGearARTForms(ImGearPageView pageView, ImGearARTPage page, ImGearARTToolBarModes mode)
        {
            ToolBar = new ImGearARTToolBar(mode);
            if ((pageView.Parent as Form) != null) 
            {
                ToolBar.Owner = (Form)pageView.Parent;
            }
            // Same order of steps as the previous constructor, except the caller's page is used
            // instead of a new one.
            Manager = new EditMode(pageView, page, this);
            Manager.K = ToolBar;
            Manager.V = InteractionArea;

            SetDefaultValuesForPolymarkAndPolyline();

            RegisterDefaultCustomMarkTypes();
            Templates = new ImGearARTMarkTemplates();
        }

        /// <summary>
        /// Interaction mode getter/setter
        /// </summary>
        public ImGearARTModes Mode
        {
            get
            {
                return m_Mode;
            }
            set
            {
                m_Mode = value;
                // The old manager is captured before Manager is replaced, so that
                // CopyManagerSettings can still read its settings afterwards.
                InteractionManager originalManager = Manager;
                switch (m_Mode)
                {
                    case ImGearARTModes.EDIT:
                        // AB is called on the outgoing manager before the new manager is built
                        // over that manager's CB and U.
                        if (Manager != null)
                            Manager.AB();
                        // Only EditMode is given this object; the RUN and VIEW managers are built
                        // from the view and page alone.
                        Manager = new EditMode(Manager.CB, Manager.U, this);
                        CopyManagerSettings(originalManager);
                        if (Manager.CB != null)
                            Manager.CB.Update();
                        break;
                    case ImGearARTModes.RUN:
                        if (Manager != null)
                            Manager.AB();
                        Manager = new SelectMode(Manager.CB, Manager.U);
                        CopyManagerSettings(originalManager);
                        // Leaving for RUN clears the mark selection on the page, and VIEW does the
                        // same. EDIT keeps the existing selection.
                        Manager.U.SelectMarks(false);
                        if (Manager.CB != null)
                            Manager.CB.Update();
                        break;
                    case ImGearARTModes.VIEW:
                        if (Manager != null)
                            Manager.AB();
                        Manager = new NullMode(Manager.CB, Manager.U);
                        CopyManagerSettings(originalManager);
                        Manager.U.SelectMarks(false);
                        if(Manager.CB != null)
                            Manager.CB.Update();
                        break;
                    // Any other value is stored in m_Mode but leaves the current manager in place.
                    default: break;

                }
            }
        }

        /// <summary>
        /// tool bar getter/setter
        /// </summary>
        public ImGearARTToolBar ToolBar
        {
            get
            {
                return m_ToolBar;
            }
            set
            {
                m_ToolBar = value;
                if (m_ToolBar != null)
                {
                    // Any toolbar assigned here has its selections sent to NotificationSelect,
                    // which switches to EDIT mode.
                    m_ToolBar.NotifySelect = new ImGearARTToolBar.DelegateSelect(NotificationSelect);
                    if (PageView != null)
                    {
                        if (PageView.Parent as Form != null) 
                        {
                            m_ToolBar.Owner = (Form)PageView.Parent;
                        }
                    }
                    // During construction Manager is still null at this point, so the constructors
                    // pass the toolbar on themselves. Assigning a null toolbar stores it, but the
                    // manager keeps its previous K.
                    if (Manager != null)
                    {
                        Manager.K = ToolBar;
                    }
                }
            }
        }

        /// <summary>
        /// PageView getter/setter
        /// </summary>
        public ImGearPageView PageView
        {
            get
            {
                if (Manager == null) { return null; }
                return Manager.CB;
            }
            set
            {
                // No null check, so a manager must exist. The next mode change builds the new
                // manager over this view.
                Manager.CB = value;
            }
        }

        /// <summary>
        /// ImGearARTPage
        /// </summary>
        public ImGearARTPage Page
        {
            get
            {
                if (Manager == null) { return null; }
                return Manager.U;
            }
            set
            {
                // Writes through without a null check. The next mode change builds the new manager
                // over this page.
                Manager.U = value;
            }
        }

        /// <summary>
        /// aggregate selection
        /// </summary>
        public bool AggregateSelect
        {
            get
            {
                if (Manager == null) { return false; }
                // Stored on the manager, but CopyManagerSettings does not copy it, so it is not
                // carried over when Mode replaces the manager.
                return Manager.J;
            }
            set
            {
                Manager.J = value;
            }
        }

        /// <summary>
        /// InteractionArea getter/setter
        /// </summary>
        public ImGearARTInteractionArea InteractionArea
        {
            get
            {
                // Returns Device while there is no manager. CopyManagerSettings carries the value
                // across mode changes.
                if (Manager == null) {return ImGearARTInteractionArea.Device; }
                return Manager.V;
            }
            set
            {
                Manager.V = value;
            }
        }

        /// <summary>
        /// PolyMarkAutoRollbackEnabled getter/setter
        /// </summary>
        public bool IsPolyMarkAutoRollbackEnabled
        {
            get { return m_IsPolyMarkAutoRollbackEnabled; }
            set { m_IsPolyMarkAutoRollbackEnabled = value; }
        }

        /// <summary>
        /// PolylineAutoCloseEnabled getter/setter
        /// </summary>
        public bool IsPolylineAutoCloseEnabled
        {
            get { return m_IsPolylineAutoCloseEnabled; }
            set { m_IsPolylineAutoCloseEnabled = value; }
        }
      
        /// <summary>
        /// PolyMarkPointRadiusThreshold getter/setter
        /// </summary>
        public int PolyMarkPointRadiusThreshold
        {
            get { return m_PolyMarkPointRadiusThreshold; }
            set { m_PolyMarkPointRadiusThreshold = value; }
        }

        /// <summary>
        /// PolyMarkAutoRollbackThreshold getter/setter
        /// </summary>
        public double PolyMarkAutoRollbackThreshold
        {
            get { return m_PolyMarkAutoRollbackThreshold; }
            set { m_PolyMarkAutoRollbackThreshold = value; }
        }

        /// <summary>
        /// Templates getter/setter
        /// </summary>
        public ImGearARTMarkTemplates Templates
        {
            get
            {
                return m_Templates;
            }
            set
            {
                // No null check. Each constructor assigns a new ImGearARTMarkTemplates after the
                // poly defaults are set.
                m_Templates = value;
            }
        }

        /// <summary>
        /// PolyMarkCurrentTemplateClosed getter/setter
        /// </summary>
        internal bool PolyMarkCurrentTemplateClosed
        {
            get
            {
                return polyMarkCurrentTemplateClosed;
            }
            set
            {
                polyMarkCurrentTemplateClosed = value;
            }
        }

        /// <summary>
        /// HotSpotAction getter/setter
        /// </summary>
        public DelegateHotSpotAction HotSpotAction
        {
            get
            {
                if (Manager == null) { return null; }
                // Stored on the manager and copied to each new manager by CopyManagerSettings, so
                // a callback set once stays active across EDIT, RUN and VIEW. ButtonAction works
                // the same way.
                return Manager.H;
            }
            set
            {
                Manager.H = value;
            }
        }

        /// <summary>
        /// ButtonAction getter/setter
        /// </summary>
        public DelegateButtonAction ButtonAction
        {
            get
            {
                if (Manager == null) { return null; }
                return Manager.I;
            }
            set
            {
                Manager.I = value;
            }
        }

        /// <summary>
        /// Callback types for HotSpotAction and ButtonAction; each receives the mark concerned.
        /// </summary>
        public delegate void DelegateHotSpotAction(ImGearARTHotSpot mark);

        public delegate void DelegateButtonAction(ImGearARTButton mark);

        /// <summary>
        /// Handler types for the public events. The mouse arguments pair the mark under the
        /// pointer, or null, with the original mouse arguments.
        /// </summary>
        public delegate void ImGearARTFormsMouseEventHandler(Object sender, ImGearARTFormsMouseEventArgs e);

        public delegate void ImGearARTFormsMarkCreatingEventHandler(Object sender, ImGearARTFormsMarkCreatingEventArgs e);

        public delegate void ImGearARTFormsMarkCreatedEventHandler(Object sender, ImGearARTFormsMarkCreatedEventArgs e);

        /// <summary>
        /// The four button events are raised only after the manager has handled the matching input,
        /// and only for the left or right button.
        /// </summary>
        public event ImGearARTFormsMouseEventHandler MouseLeftButtonDown;

        public event ImGearARTFormsMouseEventHandler MouseLeftButtonUp;

        public event ImGearARTFormsMouseEventHandler MouseRightButtonDown;

        public event ImGearARTFormsMouseEventHandler MouseRightButtonUp;

        public event ImGearARTFormsMouseEventHandler MouseMoved;

        /// <summary>
        /// MarkCreating and MarkCreated are raised only through OnMarkCreating and OnMarkCreated,
        /// with this object as sender.
        /// </summary>
        public event ImGearARTFormsMarkCreatingEventHandler MarkCreating;

        public event ImGearARTFormsMarkCreatedEventHandler MarkCreated;

        /// <summary>
        /// Registration is first come, first served: if the static registry already holds a
        /// controller for the type name, the new controller is dropped.
        /// </summary>
        private static void RegisterCustomMarkType(string type, ImGearARTFormsMarkController controller)
        {
            if (ImGearARTFormsMarkController.GetCustomController(type) == null)
            {
                ImGearARTFormsMarkController.RegisterCustomController(type, controller);
            }
        }

        /// <summary>
        /// The type names are the strings EG.B returns for the given numbers, and each one is
        /// paired with a new built-in controller instance.
        /// </summary>
        private static void RegisterDefaultCustomMarkTypes()
        {
            RegisterCustomMarkType(EG.B(762), new ReferencedImageMarkController());
            RegisterCustomMarkType(EG.B(777), new ImageMarkController());
            RegisterCustomMarkType(EG.B(796), new CurveController());
            RegisterCustomMarkType(EG.B(813), new RulerMarkController());
            RegisterCustomMarkType(EG.B(822), new HollowRectangleMarkController());
            RegisterCustomMarkType(EG.B(833), new HollowEllipseMarkController());
            RegisterCustomMarkType(EG.B(844), new FilledEllipseController());
            RegisterCustomMarkType(EG.B(865), new FilledPolygonController());
            RegisterCustomMarkType(EG.B(884), new RedactionMarkController());
            RegisterCustomMarkType(EG.B(895), new HollowPolygonMarkController());
            RegisterCustomMarkType(EG.B(906), new PolygonMarkController());
            RegisterCustomMarkType(EG.B(921), new ProtractorMarkController());
            RegisterCustomMarkType(EG.B(948), new PolyRulerMarkController());
            RegisterCustomMarkType(EG.B(975), new LineMarkController());
            RegisterCustomMarkType(EG.B(1006), new HighlightMarkController());
            RegisterCustomMarkType(EG.B(1037), new HotSpotMarkController());
            RegisterCustomMarkType(EG.B(1060), new PointMarkController());
            RegisterCustomMarkType(EG.B(1079), new FilledRectangleController());
            RegisterCustomMarkType(EG.B(1092), new RectangleMarkController());
            RegisterCustomMarkType(EG.B(1119), new PolylineMarkController());
            RegisterCustomMarkType(EG.B(1146), new ButtonController());
            RegisterCustomMarkType(EG.B(1157), new EllipseMarkController());
            RegisterCustomMarkType(EG.B(1172), new EncryptionController());
            RegisterCustomMarkType(EG.B(1193), new FreeHandController());
            RegisterCustomMarkType(EG.B(1218), new EmbeddedImageMarkController());
            RegisterCustomMarkType(EG.B(1229), new AudioMarkController());
            RegisterCustomMarkType(EG.B(1256), new ArrowController());
            RegisterCustomMarkType(EG.B(1285), new TextMarkController());
            RegisterCustomMarkType(EG.B(1294), new CalloutMarkController());
            RegisterCustomMarkType(EG.B(1309), new NoteController());
            RegisterCustomMarkType(EG.B(1332), new TextFromFileMarkController());
            RegisterCustomMarkType(EG.B(1357), new TextStampMarkController());
            RegisterCustomMarkType(EG.B(1376), new TypedTextMarkController());
            RegisterCustomMarkType(EG.B(1395), new PinUpMarkController());
            RegisterCustomMarkType(EG.B(1414), new RichTextMarkController());
            RegisterCustomMarkType(EG.B(1431), new PopupTextMarkController());
        }

        /// <summary>
        /// The chosen mark type is ignored. Any toolbar selection rebuilds the manager as EditMode
        /// through the Mode setter, even when EDIT is already active.
        /// </summary>
        private void NotificationSelect(ImGearARTMarkType markType)
        {
            Mode = ImGearARTModes.EDIT;
        }

        /// <summary>
        /// private utils for constructor
        /// </summary>
        private void SetDefaultValuesForPolymarkAndPolyline()
        {
            // Each constructor calls this through the public properties before Templates is
            // assigned, so callers can override any value right after construction.
            PolyMarkAutoRollbackThreshold = 125.66370614359172; 
            PolyMarkPointRadiusThreshold = 50;
            IsPolylineAutoCloseEnabled = false;
            IsPolyMarkAutoRollbackEnabled = false;
        }

        /// <summary>
        /// private utils for mode setter
        /// </summary>
        /// <param name="originalManager">original manager</param>
        private void CopyManagerSettings(InteractionManager originalManager)
        {
            // K is taken from this object's ToolBar rather than from the old manager; with no
            // toolbar it receives null.
            Manager.K = ToolBar;
            Manager.H = originalManager.H;
            Manager.I = originalManager.I;
            Manager.V = originalManager.V;
        }

        /// <summary>
        /// fire mouse event
        /// </summary>
        /// <param name="sender">obj which delivers event</param>
        /// <param name="e">mouse args</param>
        /// <param name="eventHandler">event delegate</param>
        private void FireMouseEvent(Object sender, System.Windows.Forms.MouseEventArgs e, ImGearARTFormsMouseEventHandler eventHandler)
        {
            // A null handler means there are no subscribers, or the button was neither left nor
            // right. In that case no mark lookup is done.
            if (eventHandler != null)
            {
                System.Drawing.Point coord = new System.Drawing.Point(e.X, e.Y); 

                // A negative index is passed on as a null mark; any other index is looked up on
                // the page. For example, -1 gives null and 3 gives MarkGet(3).
                int markIndex = Manager.FB(coord.X, coord.Y);
                ImGearARTMark mark = null;
                if (markIndex >= 0)
                {
                    mark = Manager.U.MarkGet(markIndex);
                }
                eventHandler(sender, new ImGearARTFormsMouseEventArgs(mark, e));
            }
        }

        /// <summary>
        /// Same lookup as FireMouseEvent, but it always targets MouseMoved and runs only when
        /// MouseMoved has subscribers.
        /// </summary>
        private void FireMouseMovementEvent(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseMoved != null)
            {
               System.Drawing.Point coord = new System.Drawing.Point(e.X, e.Y);

               int markIndex = Manager.FB(coord.X, coord.Y);
               ImGearARTMark mark = null;
               if (markIndex >= 0)
               {
                   mark = Manager.U.MarkGet(markIndex);
               }
               MouseMoved(sender, new ImGearARTFormsMouseEventArgs(mark, e));
            }
         }

        /// <summary>
        /// Raise the creation events with this object as sender, passing the given arguments
        /// unchanged; with no subscribers they do nothing.
        /// </summary>
        internal void OnMarkCreating(ImGearARTFormsMarkCreatingEventArgs e)
        {
            if (MarkCreating != null)
            {
                MarkCreating(this, e);
            }
        }

        internal void OnMarkCreated(ImGearARTFormsMarkCreatedEventArgs e)
        {
            if (MarkCreated != null)
            {
                MarkCreated(this, e);
            }
        }

        /// <summary>
        /// mouse handlers to attach to the page view; they pass the input to the current mode
        /// </summary>
        public void MouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The input is dropped, and no public event fires, unless there is a manager whose CB
            // and U are both set and whose CB has a Display.
            if (Manager == null) { return; } 
            if (Manager.CB == null || Manager.U == null) { return; }
            if (Manager.CB.Display == null) { return; }
            // An ImGearARTAccessDeniedException from the manager is swallowed, so the public
            // button event below still fires. Any other exception propagates and skips that event.
            try
            {
                Manager.X(sender, e);
            }
            catch (ImGearARTAccessDeniedException exc)
            {
                //silence 
            }

            ImGearARTFormsMouseEventHandler mouseEventHandler = null;

            // Middle and extra buttons leave the handler null, so FireMouseEvent does nothing.
            switch (e.Button)
            {
                case MouseButtons.Left: mouseEventHandler = MouseLeftButtonDown;
                    break;
                case MouseButtons.Right: mouseEventHandler = MouseRightButtonDown;
                    break;
            }
            FireMouseEvent(sender, e, mouseEventHandler);
        }

        public void MouseUp(Object sender,  System.Windows.Forms.MouseEventArgs e)
        {
            if (Manager == null) { return; }
            if (Manager.CB == null || Manager.U == null) { return; }
            if (Manager.CB.Display == null) { return; }
            // Same guards and exception handling as MouseDown. The up events fire after the
            // manager's Y call.
            try
            {
                Manager.Y(sender, e);
            }
            catch (ImGearARTAccessDeniedException exc)
            {
                //silence 
            }

            ImGearARTFormsMouseEventHandler mouseEventHandler = null;

            switch (e.Button)
            {
                case MouseButtons.Left: mouseEventHandler = MouseLeftButtonUp;
                    break;
                case MouseButtons.Right: mouseEventHandler = MouseRightButtonUp;
                    break;
            }
            FireMouseEvent(sender, e, mouseEventHandler);
        }

        public void MouseMove(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (Manager == null) { return; }
            if (Manager.CB == null || Manager.U == null) { return; }
            if (Manager.CB.Display == null) { return; }
            // Unless the guards above return first, MouseMoved is raised after the manager's Z
            // call whatever the button state.
            try
            {
                Manager.Z(sender, e);
            }
            catch (ImGearARTAccessDeniedException exc)
            {
                //silence 
            }
            FireMouseMovementEvent(sender, e);
        }

    }
}
