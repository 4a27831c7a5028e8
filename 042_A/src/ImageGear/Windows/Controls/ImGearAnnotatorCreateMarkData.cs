/*
 * Data handed to a controller while a mark is created. IsDoubleClick is given to an internal
 * constructor and is read by the poly base's CanCreateMark; CustomData holds any object.
 */
namespace ImageGear.Windows.Controls
{
    // Information about the mark that is being created.
    public class ImGearAnnotatorCreateMarkData
    {
        private bool isDoubleClick;
        private object customData;

        internal ImGearAnnotatorCreateMarkData(bool isDoubleClick)
        {
            IsDoubleClick = isDoubleClick;
        }

        public bool IsDoubleClick
        {
            get { return isDoubleClick; }
            set { isDoubleClick = value; }
        }

        public object CustomData
        {
            get { return customData; }
            set { customData = value; }
        }
    }
}
