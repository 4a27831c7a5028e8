using System;

namespace ImageGear.Vector
{
    /// <summary>Vector entity container, an array of entity structures.
    /// All methods, which take the integer index as one of their parameters, are checked for validity when the ImagGear library is compiled in debug mode.
    /// The check is executed against the table size.
    /// Thus, for example, passing the incorrect position to the AddEntity method would not cause an unhandled exception, but this behavior is not deterministic.
    /// see Also ImGearVectorLayer, ImGearVectorEntity, ImGearVectorEntityBlock, ImGearVectorEntityInsertion
    ///  classes.</summary>
    public class ImGearVectorEntityCont : ImGearVectorObject
    {
        /// <summary>ImGearVectorEntityCont native initialization.</summary>
        /// <param name="handle"> - The native IMGVENTITYCONT object.</param>
        internal ImGearVectorEntityCont(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Gets number of entities in the container.</summary>
        /// <returns>Returns the number of entities in container</returns>
        public int Count
        {
            get
            {
                int count = 0;
                int status = global::A.LPD.BF(A, ref count);
                return (count);
            }
        }

        /// <summary>Adds an entity to the container.</summary>
        /// <param name="entity"> - The new ImGearVectorEntity.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void AddEntity(ImGearVectorEntity entity)
        {
            // A null entity throws here; the container stores the native handle.
            int status = global::A.LPD.CF(A, entity.A);
            return;
        }

        /// <summary>Removes an entity from the container.</summary>
        /// <param name="index"> - The zero-based index of the entity to be removed.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void RemoveEntity(int index)
        {
            // Later entities may move down by one place, so indices held from earlier become
            // stale.
            global::A.LPD.DF(A, index);
            return;
        }

        /// <summary>Returns entity at the given index in the container.</summary>
        /// <param name="index"> - The zero-based index of the entity to be returned.</param>
        /// <returns>Returns entity specified by the index parameter.</returns>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public ImGearVectorEntity GetEntity(int index)
        {
            IntPtr entityHandle = System.IntPtr.Zero;
            int status = global::A.LPD.EF(A, index, ref entityHandle);
            // NativeResultConverter.A does the wrapping and may pick a subtype from the handle.
            return global::A.NativeResultConverter.A(entityHandle);
        }

        /// <summary>Gets the index of entity in the container.</summary>
        /// <param name="entity"> - The entity for which the index is returned.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public int GetEntityIndex(ImGearVectorEntity entity)
        {
            int index = -1;
            // A failed lookup leaves -1, which is not a valid index.
            global::A.LPD.FF(A, entity.A, ref index);
            return (index);
        }
    }
}
