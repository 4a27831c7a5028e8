/*
 * Event arguments carrying one mark for a mouse-position event. The mark is set by the constructor
 * and can be replaced through the internal setter.
 */
using System;
using ImageGear.ART;

namespace A
{
	internal class MarkMousePosEventArgs : EventArgs
	{
        internal MarkMousePosEventArgs(ImGearARTMark mark)
        {
            Mark = mark;
        }
        private ImGearARTMark _mark;
        internal ImGearARTMark Mark 
        { 
            get 
            { 
                return _mark; 
            }
            set 
            { 
                _mark = value; 
            } 
        }
    }
}
