namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Creates a method delegate that takes one parameter-type and returns a result-type.
    /// </summary>
    /// <typeparam name="TParam"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="p"></param>
    /// <returns></returns>
    public delegate TResult ImGearFunc<TParam, TResult>(TParam p);
}
