/*
 * Holds a ToolFlags orientation and an AnchorPoint for an IAnnotationItem and raises
 * PropertyChanged on real changes. FrameSettings owns one of these as its pair, and Bind copies
 * both values from another IAnnotationItem.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using Resources;

    class PairSettings : IAnnotationItem, IRenderTarget, INotifyPropertyChanged {

	    public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged (string propertyName) {
		    if( this.PropertyChanged != null )
			    this.PropertyChanged (this, new PropertyChangedEventArgs(propertyName));
	    }
	
	    private ToolFlags orientation;
	    private AnchorPoint anchor;

	    public ToolFlags GetOrientation() { return orientation; }
	    public void SetOrientation (ToolFlags value) {
		    if( orientation != value ) {
			    orientation = value;
			    OnPropertyChanged (ResourceStrings.OrientationName());
		    }
	    }

	    public AnchorPoint GetAnchor() { return anchor; }
	    public void SetAnchor (AnchorPoint value) {
		    if( anchor != value ) {
			    anchor = value;
			    OnPropertyChanged (ResourceStrings.AnchorName());
		    }
	    }

	    public void Initialize() {
		    orientation = ToolFlags.ToolA;
		    anchor = AnchorPoint.AnchorTop;
	    }
	
	    /// <summary>
	    /// After the silent reset to ToolA and AnchorTop, anchor is copied before orientation.
	    /// Events therefore arrive in that order, and only for values that differ from those
	    /// defaults.
	    /// </summary>
	    public void Bind (IRenderTarget source) {
		    IAnnotationItem other = ((IAnnotationItem) source);
		    Initialize();
		    SetAnchor (other.GetAnchor());
		    SetOrientation (other.GetOrientation());
	    }

    }
}
