namespace Evvovik.Web
{
    /// <summary>
    /// Looks up MIME types.
    /// </summary>
    public interface IMimeTypeLookup
    {
    }
}
