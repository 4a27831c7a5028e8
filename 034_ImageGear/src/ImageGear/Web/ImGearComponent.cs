namespace ImageGear.Web
{
    /// <summary>
    /// One pooled image component: the request it is to run (<see cref="req"/>) and the renderer that runs it
    /// (011's <see cref="AccImageComponent"/>). Taken with <see cref="ImGearComponentPool.Get"/> and handed back
    /// with <see cref="RemoveThreadToken"/>.
    /// </summary>
    internal class ImGearComponent
    {
        private readonly AccImageComponent component;

        internal ImGearComponent(AccImageComponent component, int threadIdentity)
        {
            this.component = component;
            req = new ImageComponentData();
            req.ThreadIdentity = threadIdentity;
        }

        /// <summary>The request to run; after <see cref="ExecuteRequest"/> it carries the results.</summary>
        internal ImageComponentData req;

        /// <summary>Runs <see cref="req"/>; true when the component reports success (0).</summary>
        internal bool ExecuteRequest()
        {
            component.ImageDataRequest = req;
            return component.PerformTask() == 0;
        }

        /// <summary>Hands the component back to the pool; 0 when it was taken back.</summary>
        internal int RemoveThreadToken()
        {
            return ImGearComponentPool.Return(this) ? 0 : -1;
        }
    }
}
