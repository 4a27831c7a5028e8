/*
 * Holds a visibility flag and an opacity for an IMeasureItem and raises PropertyChanged on each
 * real change. Initialize makes it visible with full opacity, and Bind copies both values from
 * another IMeasureItem.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using Resources;

    class FlagSettings : IMeasureItem, IRenderTarget, INotifyPropertyChanged {

	    public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged (string propertyName) {
		    if( this.PropertyChanged != null )
			    this.PropertyChanged (this, new PropertyChangedEventArgs(propertyName));
	    }
	
	    private bool visible;
	    private double opacity;

	    public bool GetVisible() { return visible; }
	    public void SetVisible (bool value) {
		    if( visible != value ) {
			    visible = value;
			    OnPropertyChanged (ResourceStrings.VisibleName());
		    }
	    }

	    public double GetOpacity() { return opacity; }
	    public void SetOpacity (double value) {
		    if( opacity != value ) {
			    opacity = value;
			    OnPropertyChanged (ResourceStrings.OpacityName());
		    }
	    }

	    public void Initialize() {
		    visible = true;
		    opacity = 1;
	    }

	    /// <summary>
	    /// Bind resets silently to visible with opacity 1, then copies opacity before visibility.
	    /// Only values that differ from those defaults raise events, so a hidden source with
	    /// opacity 1 raises just the visibility event.
	    /// </summary>
	    public void Bind (IRenderTarget source) {
		    IMeasureItem other = ((IMeasureItem) source);
		    Initialize();
		    SetOpacity (other.GetOpacity());
		    SetVisible (other.GetVisible());
	    }

    }
}
