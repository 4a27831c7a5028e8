/*
 * Gathers three rectangles, a FlagSettings, a PairSettings, an edge theme and an enabled flag
 * behind IContainerItem. Initialize builds freshly emptied rectangles and new child settings;
 * until it runs, the getters return null. Bind runs Initialize and then copies every part from
 * another IContainerItem, passing the child settings to their own Bind. Only theme and enabled
 * changes are announced through this object's PropertyChanged.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using ImageGear.Core;
    using Resources;

    class FrameSettings : IContainerItem, IRenderTarget, INotifyPropertyChanged {

	    public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged (string propertyName) {
		    if( this.PropertyChanged != null )
			    this.PropertyChanged (this, new PropertyChangedEventArgs(propertyName));
	    }

	    private MutableRectangle primaryRect;
	    private MutableRectangle secondaryRect;
	    private MutableRectangle boundsRect;

	    private IAnnotationItem pair;
	    private EdgeSet theme;
	    private IMeasureItem flags;
	    private bool enabled;

	    public void Initialize() {
		    this.primaryRect = new MutableRectangle();
		    this.primaryRect.Empty();
		    this.secondaryRect = new MutableRectangle();
		    this.secondaryRect.Empty();
		    this.boundsRect = new MutableRectangle();
		    this.boundsRect.Empty();
		    // Each child is created and then given its defaults through its IRenderTarget
		    // Initialize.
		    this.flags = new FlagSettings();
		    ((IRenderTarget) this.flags).Initialize();
		    this.pair = new PairSettings();
		    ((IRenderTarget) this.pair).Initialize();
		    this.theme = EdgeSet.NoEdges;
		    this.enabled = true;
	    }

	    public void Bind (IRenderTarget source) {
		    IContainerItem other = ((IContainerItem) source);
		    // Initialize replaces the rectangles and child objects with new ones, so after Bind
		    // this instance holds fresh objects that are filled by copying from the source.
		    Initialize();
		    GetPrimaryRect().CopyFrom (other.GetPrimaryRect());
		    GetSecondaryRect().CopyFrom (other.GetSecondaryRect());
		    GetBoundsRect().CopyFrom (other.GetBoundsRect());
		    ((IRenderTarget) GetFlags()).Bind ((IRenderTarget) other.GetFlags());
		    ((IRenderTarget) GetPair()).Bind ((IRenderTarget) other.GetPair());
		    // Theme and enabled go through the setters after the defaults of NoEdges and true, so
		    // only values that differ raise events.
		    SetTheme (other.GetTheme());
		    SetEnabled (other.GetEnabled());
	    }

	    public IImGearRectangle GetPrimaryRect() { return primaryRect; }

	    public IImGearRectangle GetSecondaryRect() { return secondaryRect; }

	    public IImGearRectangle GetBoundsRect() { return boundsRect; }

	    public EdgeSet GetTheme() { return theme; }
	    public void SetTheme (EdgeSet value) {
		    if( theme != value ) {
			    theme = value;
			    OnPropertyChanged (ResourceStrings.ThemeName());
		    }
	    }

	    public IMeasureItem GetFlags() { return flags; }
	    public bool GetEnabled() { return enabled; }
	    public void SetEnabled (bool value) {
		    if( enabled != value ) {
			    enabled = value;
			    OnPropertyChanged (ResourceStrings.EnabledName());
		    }
	    }

	    public IAnnotationItem GetPair() { return pair; }

    }
}
