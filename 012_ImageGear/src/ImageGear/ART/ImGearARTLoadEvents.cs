using System;

namespace ImageGear.ART
{
    /// <summary>
    /// Handlers called while a page of marks is loaded: as the page, its groups and marks are created, when a mark
    /// or an attribute is dropped, when secure object data is read and when a layer password is needed. A handler
    /// left null is not called.
    /// </summary>
    public class ImGearARTLoadEvents
    {
        public EventHandler<ImGearARTCreatingPageEventArgs> CreatingPage { get; set; }

        public EventHandler<ImGearARTCreatingGroupEventArgs> CreatingGroup { get; set; }

        public EventHandler<ImGearARTCreatingMarkEventArgs> CreatingMark { get; set; }

        public EventHandler<ImGearARTDroppedMarkEventArgs> DroppedMark { get; set; }

        public EventHandler<ImGearARTDroppedAttributeEventArgs> DroppedAttribute { get; set; }

        public EventHandler<ImGearARTCreateSecureObjectDataEventArgs> CreateSecureObjectData { get; set; }

        public EventHandler<ImGearARTGetNotateXpressLayerPasswordEventArgs> GetNotateXpressLayerPassword { get; set; }
    }
}
