/*
 * Bundles seven typed EventHandler delegates in a value-type set, which a holder class stores and
 * exposes through one property. It also defines several EventArgs payloads whose values are fixed
 * at construction. Because the set is a struct, reading Handlers yields a copy, so a caller
 * changing a handler must assign the changed set back through the setter. Each payload class fills
 * its fields once in its constructor through private setters, so receivers can only read them.
 */
using System;
using System.ComponentModel;
using ImageGear.Core;
using Annotations.Attributes;
using BitmapCodec;
namespace AnnotationCollections
{
    /// <summary>
    /// Value type: copying it copies all seven delegate references, and a default instance has
    /// every handler null, so callers must null-check before invoking.
    /// </summary>
    internal struct ViewerEventSet
    {
        EventHandler<AnnotationEventArgs> m_opened;

        EventHandler<PageNameEventArgs> m_closed;
    
        EventHandler<DocumentEventArgs> m_zoomed;

        EventHandler<PageEventArgs> m_rotated;

        EventHandler<ObjectChangeEventArgs> m_flipped;

        EventHandler<LabelEventArgs> m_panned;

        EventHandler<ObjectEventArgs> m_resized;


        /// <summary>
        /// The setter replaces the stored delegate rather than adding to it; to keep existing
        /// handlers, use += on a struct variable, which reads, combines and writes back.
        /// </summary>
        public EventHandler<AnnotationEventArgs> Opened
        {
            [Marker]
            get { return m_opened; }
            set { m_opened = value; }
        }

        public EventHandler<PageNameEventArgs> Closed
        {
            [Marker]
            get { return m_closed; }
            set { m_closed = value; }
        }

        public EventHandler<DocumentEventArgs> Zoomed
        {
            [Marker]
            get { return m_zoomed; }
            set { m_zoomed = value; }

        }

        public EventHandler<PageEventArgs> Rotated
        {
            [Marker]
            get { return m_rotated; }
            set { m_rotated = value; }
        }

        public EventHandler<ObjectChangeEventArgs> Flipped
        {
            [Marker]
            get { return m_flipped; }
            set { m_flipped = value; }
        }

        public EventHandler<LabelEventArgs> Panned
        {
            [Marker]
            get { return m_panned; }
            set { m_panned = value; }
        }

        public EventHandler<ObjectEventArgs> Resized
        {
            [Marker]
            get { return m_resized; }
            set { m_resized = value; }
        }

    }
  

    /// <summary>
    /// Adds a key and a value to the standard property-change argument, so a receiver gets both
    /// alongside the property name.
    /// </summary>
    internal class PropertyChangeArgs : PropertyChangedEventArgs
    {
        object m_key;
        object m_value;

        /// <summary>
        /// The property name goes to the base class; key and value are stored unchecked, so null is
        /// accepted.
        /// </summary>
        public PropertyChangeArgs(String propertyName, object key, object value)
            : base(propertyName)
        {
            Key = key;
            Value = value;
        }

        public object Key
        {
            get { return m_key; }
            private set { m_key = value; }
        }

        public object Value
        {
            get { return m_value; }
            private set { m_value = value; }
        }
    }

    

    /// <summary>
    /// Column and row are stored without range checks, so negative or out-of-grid values reach
    /// handlers as given.
    /// </summary>
    internal class GridPositionArgs : EventArgs
    {
         int m_column;
         int m_row;

        internal GridPositionArgs(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public int Column
        {
            get { return m_column; }
            private set { m_column = value; }
        }

        public int Row
        {
            get { return m_row; }
             private set {  m_row= value; }
        }
    }

    /// <summary>
    /// Both doubles are stored unchecked, so NaN or infinity pass through to handlers unchanged.
    /// </summary>
    internal class AngleScaleArgs : EventArgs
    {
         double m_angle;
         double m_scale;

        internal AngleScaleArgs(double angle, double scale)
        {
            Angle = angle;
            Scale = scale;
        }

         public double Angle
        {
            get { return m_angle; }
             private set {  m_angle= value;}
        }

         public double Scale
        {
            get { return m_scale; }
             private set {  m_scale= value; }
        }
    }

    internal class ViewerEventHolder
    {
        /// <summary>
        /// Held by value, so this holder owns its own copy of every handler reference.
        /// </summary>
        ViewerEventSet m_events;

        /// <summary>
        /// Leaves m_events at its default, so every handler starts as null.
        /// </summary>
        public ViewerEventHolder()
        {
        }

        /// <summary>
        /// The getter returns a copy, so the compiler rejects assigning a member directly on
        /// Handlers; read it into a local, change it, then set it back.
        /// </summary>
        public ViewerEventSet Handlers
        {
            get { return m_events; }
            set {m_events=value ;}
        }
    }

    /// <summary>
    /// Pairs a point with rotation values; both are stored as given and cannot be changed after
    /// construction.
    /// </summary>
    internal class PointRotationArgs : EventArgs
    {
         ImGearPoint m_position;
         ImGearRotationValues m_rotationValues;

        internal PointRotationArgs(ImGearPoint position, ImGearRotationValues value )
        {
            Point = position;
            Rotation = value;
        }

         public ImGearPoint Point
        {
             get { return m_position; }
            private set { m_position = value; }
        }

        public ImGearRotationValues Rotation
        {
             get { return  m_rotationValues;}
             private set {  m_rotationValues= value;}
        }
    }

    /// <summary>
    /// Pairs a point with a flip mode; both are fixed once the constructor has run.
    /// </summary>
    internal class PointFlipArgs : EventArgs
    {
         ImGearPoint m_position;
         ImGearFlipModes m_flipMode;

        internal PointFlipArgs(ImGearPoint position, ImGearFlipModes mode)
        {
            Point = position;
            FlipMode = mode;
        }

        public ImGearPoint Point
        {
             get { return m_position; }
             private set {  m_position= value; }
        }

        public ImGearFlipModes FlipMode
        {
             get { return m_flipMode; }
             private set {  m_flipMode= value; }
        }
    }

}
