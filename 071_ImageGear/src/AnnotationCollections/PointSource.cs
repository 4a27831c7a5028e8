/*
 * Abstract base for sources reporting a DataFormat state and a read-only point collection; only
 * subclasses can construct it.
 */
using System.Collections.ObjectModel;
using ImageGear.Core;
using Palettes;


namespace AnnotationCollections
{
    internal abstract class PointSource
    {  
         public abstract DataFormat State();
         public abstract System.Collections.ObjectModel.ReadOnlyCollection <ImGearPoint> Points(); 

         protected PointSource()
         {
         }
    }
}
