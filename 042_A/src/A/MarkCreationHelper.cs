namespace A
{
    /// <summary>
    /// The creation helper a mark creation (CreateMarkOperation) holds; the operation calls nothing on it.
    /// </summary>
    internal class MarkCreationHelper
    {
    }
}
