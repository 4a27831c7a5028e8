/*
 * Wraps an XML pin element, exposing its alignment and color as properties that write through to
 * the element. Each setter changes the element only when the value differs, then raises
 * PropertyChanged followed by ARTPropertyChanged with the old and new values. The color is
 * exchanged through A.F conversions in both directions, so each read returns a new color object.
 */
namespace ImageGear.ART
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.ComponentModel;

    using ImageGear.Core;
    using ImageGear.ART.XML;


    public class ImGearARTPin : INotifyPropertyChanged
    {
        /// <summary>
        /// The element the properties read and write; the internal constructor shares it with the
        /// caller.
        /// </summary>
        internal ImGearARTXMLpin pin;

        internal ImGearARTPin(ImGearARTXMLpin pin)
        {
            this.pin = pin;
        }
        public ImGearARTPin(IImGearRGBQuad color)
        {
            // Without an alignment argument the element gets alignment 0.
            this.pin = A.F.CreateXMLpin(0, color);
        }

        public ImGearARTPin(IImGearRGBQuad color, ImGearARTPinAlignment alignment)
        {
            this.pin = A.F.CreateXMLpin((int)alignment, color);
        }
        #region INotifyPropertyChanged Members

        PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        #endregion


        /// <summary>
        /// Carries old and new values, unlike PropertyChanged, which setters raise first.
        /// </summary>
        ARTPropertyChangedEventHandler artPropertyChanged;
        public event ARTPropertyChangedEventHandler ARTPropertyChanged
        {
            add { this.artPropertyChanged += value; }
            remove { this.artPropertyChanged -= value; }
        }

        protected void OnPropertyChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected void OnPropertyChanged(string name, object oldValue, object newValue)
        {
            if (artPropertyChanged != null)
                artPropertyChanged(this, new ImGearARTPropertyChangedEventArgs(name, oldValue, newValue));
        }
        /// <summary>
        /// Pin alignment. 
        /// </summary>
        /// <remarks>
        /// Element accessor - get Alignment.
        /// Element accessor - set Alignment.
        /// </remarks>
        public ImGearARTPinAlignment Alignment
        {
            get
            {
                return (ImGearARTPinAlignment)this.pin.Alignment;
            }

            set
            {
                // Assigning the current alignment raises no events; the old value is read before
                // the write so it can be reported.
                if (this.pin.Alignment != (int)value)
                {
                    ImGearARTPinAlignment oldValue = this.Alignment;
                    this.pin.Alignment = (int)value;
                    OnPropertyChanged("Alignment");
                    OnPropertyChanged("Alignment", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Pin color. 
        /// </summary>
        /// <remarks>
        /// Element accessor - get Color.
        /// Element accessor - set Color.
        /// </remarks>
        public IImGearRGBQuad Color
        {
            get
            {
                // A new color object is created on every read, so two reads are not the same
                // reference.
                return A.F.CreateColor(this.pin.Color);
            }

            set
            {
                // The value is converted first and compared by reference with the stored node;
                // oldValue is read before the node is replaced.
                ImGearARTXMLrgb newValue = A.F.CreateXMLrgb(value);
                if ((object)this.pin.Color != (object)newValue)
                {
                    IImGearRGBQuad oldValue = this.Color;
                    this.pin.Color = newValue;
                    OnPropertyChanged("Color");
                    OnPropertyChanged("Color", oldValue, value);
                }
            }
        }
    }
}
