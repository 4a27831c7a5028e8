namespace ImageGear.ART
{
    /// <summary>
    /// Holds a mark on a page together with its id, the coordinates it is given in and whether it is selected.
    /// </summary>
    internal class ImGearARTEnvelop
    {
        internal ImGearARTEnvelop(ImGearARTMark mark, ImGearARTCoordinatesType coordinatesType, int id)
        {
            Mark = mark;
            CoordinatesType = coordinatesType;
            ID = id;
        }

        internal ImGearARTMark Mark { get; private set; }

        internal ImGearARTCoordinatesType CoordinatesType { get; set; }

        internal int ID { get; private set; }

        internal bool IsSelected { get; set; }
    }
}
