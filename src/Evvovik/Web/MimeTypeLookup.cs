namespace Evvovik.Web
{
    /// <summary>
    /// Looks up MIME types.
    /// </summary>
    public class MimeTypeLookup : IMimeTypeLookup
    {
    }
}
