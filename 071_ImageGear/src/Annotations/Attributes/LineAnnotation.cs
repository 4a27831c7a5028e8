/*
 * Wraps an ImGearARTXMLline and exposes its width, style and color through two notification
 * channels: the standard PropertyChanged event with the property name, and a GroupChangedHandler
 * chain that also gets the old and new values. Handlers for the second channel are added and
 * removed with a lock-free compare-and-swap loop. Each setter acts only when the value differs,
 * raising PropertyChanged before the group handlers.
 */
using System;
using System.ComponentModel;
using System.Threading;
using ImageGear.Core;
using ImageGear.ART.XML;
using Resources;
using Palettes;
using AnnotationCollections;


namespace Annotations.Attributes
{
	internal class LineAnnotation : INotifyPropertyChanged
	{
        /// <summary>
        /// Internal, so code elsewhere in the assembly can read or replace the XML line directly,
        /// past both notifications.
        /// </summary>
        internal ImageGear.ART.XML.ImGearARTXMLline line;

        public event PropertyChangedEventHandler PropertyChanged;

        private GroupChangedHandler LineChangedEvent;
        /// <summary>
        /// Adds a handler without a lock: it combines the handler with the last-seen chain, and
        /// CompareExchange stores the result only if the field still holds that chain. If another
        /// thread changed the field meanwhile, the returned value differs, and the loop retries
        /// with it.
        /// </summary>
        public void AddChangeHandler( GroupChangedHandler value )
        {
            GroupChangedHandler lOldLineChanged =
                LineChangedEvent;
            GroupChangedHandler lCurrentLineChanged;
            do
            {
                lCurrentLineChanged = lOldLineChanged;
                GroupChangedHandler lNewLineChanged =
                    (GroupChangedHandler)Delegate.Combine(
                            lCurrentLineChanged, value );
                lOldLineChanged =
                    Interlocked.CompareExchange<GroupChangedHandler>( ref LineChangedEvent,
                    lNewLineChanged, lCurrentLineChanged );
            }
            while( !ReferenceEquals( lOldLineChanged, lCurrentLineChanged ) );
        }
        /// <summary>
        /// Mirror of AddChangeHandler using Delegate.Remove; removing a handler that is not in the
        /// chain leaves the chain unchanged.
        /// </summary>
        public void RemoveChangeHandler( GroupChangedHandler value )
        {
            GroupChangedHandler lOldLineChanged =
                LineChangedEvent;
            GroupChangedHandler lCurrentLineChanged;
            do
            {
                lCurrentLineChanged = lOldLineChanged;
                GroupChangedHandler lNewLineChanged =
                    (GroupChangedHandler)Delegate.Remove(
                            lCurrentLineChanged, value );
                lOldLineChanged =
                    Interlocked.CompareExchange<GroupChangedHandler>( ref LineChangedEvent,
                    lNewLineChanged, lCurrentLineChanged );
            }
            while( !ReferenceEquals( lOldLineChanged, lCurrentLineChanged ) );
        }

        protected void OnPropertyChanged( string propertyName )
        {
            if( PropertyChanged != null )
            {
                PropertyChanged(
                        this,
                        new PropertyChangedEventArgs( propertyName ) );
            }
        }
        /// <summary>
        /// Passes PropertyChangeArgs with the name and both values to the chain; nothing happens
        /// when no handler is registered.
        /// </summary>
        protected void OnChanged( string propertyName, object oldValue, object newValue )
        {
            if( LineChangedEvent != null )
            {
                LineChangedEvent(
                        this,
                        new PropertyChangeArgs( propertyName,
                                                oldValue, newValue ) );
            }
        }

        public int Width
        {
            get
            {
                return line.Width;
            }
            set
            {
                if( line.Width != value )
                {
                    int lOldValue = Width;
                    line.Width = value;
                    // Both channels report the same ResourceStrings name that ProtractorAnnotation
                    // uses for its LineWidth.
                    OnPropertyChanged( ResourceStrings.Ep() );
                    OnChanged( ResourceStrings.Ep(), lOldValue, value );
                }
            }
        }

        public PaperSize Style
        {
            get
            {
                return (PaperSize)( line.Style );
            }
            set
            {
                if( line.Style != (int)value )
                {
                    PaperSize lOldValue = Style;
                    line.Style = (int)value;
                    OnPropertyChanged( ResourceStrings.Rd() );
                    OnChanged( ResourceStrings.Rd(), lOldValue, value );
                }
            }
        }

        public IImGearRGBQuad Color
        {
            get
            {
                return ArtPageConverter.ToRgbQuad( line.Color );
            }
            set
            {
                // The color is converted first, so the comparison is made between XML rgb values.
                ImageGear.ART.XML.ImGearARTXMLrgb lNewValue =
                    ArtPageConverter.ToRgbXml( value );

                if( line.Color != lNewValue )
                {
                    IImGearRGBQuad lOldValue = Color;
                    line.Color = lNewValue;
                    OnPropertyChanged( ResourceStrings.IJ() );
                    OnChanged( ResourceStrings.IJ(), lOldValue, value );
                }
            }
        }



        /// <summary>
        /// Adopts the given XML line without running setters or raising notifications.
        /// </summary>
        internal LineAnnotation( ImageGear.ART.XML.ImGearARTXMLline mark )
        {
            line = mark;
        }

        /// <summary>
        /// Creates a new XML line with style 0 and the given width and color through
        /// CreateLineXmlWithStyle.
        /// </summary>
        public LineAnnotation( IImGearRGBQuad color, int width )
        {
            line = ArtPageConverter.CreateLineXmlWithStyle( width, 0, color );
        }

        /// <summary>
        /// Same as the two-argument constructor, but passes the integer value of style.
        /// </summary>
        public LineAnnotation( IImGearRGBQuad color, int width, PaperSize style )
        {
            line = ArtPageConverter.CreateLineXmlWithStyle( width, (int)( style ), color );
        }
    }
}
