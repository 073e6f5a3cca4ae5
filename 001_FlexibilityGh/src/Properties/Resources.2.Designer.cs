namespace Flexibility.Gh.Properties
{
    /// <summary>
    ///   A strongly-typed resource class.
    /// </summary>
    internal partial class Resources
    {
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
    }
}
