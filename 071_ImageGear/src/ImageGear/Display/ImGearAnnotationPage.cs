/*
 * Base for annotation pages that notify listeners of property changes and draw their marks onto a
 * view. Subclasses call OnPropertyChanged when a property changes and supply both drawing methods.
 */
using System;
using System.ComponentModel;
using System.Threading;
using A;

namespace ImageGear.Display
{
//
// Summary:
//     Defines a page of annotations.
public abstract class ImGearAnnotationPage : INotifyPropertyChanged
{
    private PropertyChangedEventHandler m_propertyChanged = null;

    //
    // Summary:
    //     Occurs when a property value changes.
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            // Lock-free subscription: a combined delegate is built from a snapshot and published
            // with CompareExchange. It retries when another thread replaced the field in between,
            // so concurrent adds are not lost.
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref m_propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler current = m_propertyChanged;
            PropertyChangedEventHandler previous;
            do
            {
                previous = current;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref m_propertyChanged, removed, previous);
            }
            while (current != previous);
        }
    }

    //
    // Summary:
    //     Notifies clients that a property value has changed.
    //
    // Parameters:
    //   name:
    //     The name of the property that changed.
    protected void OnPropertyChanged(string name)
    {
        // With no subscribers nothing is raised and no event args are allocated.
        if (m_propertyChanged != null)
        {
            m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Both drawing methods are internal abstract, so only types in this assembly can derive from
    /// this public class.
    /// </summary>
    internal abstract void DrawMarks(IImGearScrollableView view, ImGearPageDisplay pageDisplay, MBB device, int left, int top, int right, int bottom, bool redraw, object state, int index);

    internal abstract void DrawMarksInRectangle(IImGearScrollableView view, ImGearPageDisplay pageDisplay, MBB device, MBB targetDevice, int x, int y, bool redraw, object state, int index, ImageGear.Core.IImGearRectangle rect);
}
}
